/*
 * A final game state that loads nothing, draws nothing and returns EGameState.Nothing from every
 * Update call; its only real work is in Unload, which tears down the Ball game's registered
 * components and loaded content.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SpringBall
{
    class End : IGameState
    {
        #region IGameState メンバ

        public void Initialize()
        {
        }

        public void Initialize(bool probe)
        {
        }

        public EGameState Update(GameTime gameTime)
        {

            return EGameState.Nothing;
        }

        public void Draw(GameTime gameTime)
        {

        }

        public void Unload(Ball ball)
        {
            // ゲーム終了
            ball.Components.Clear();

            // Components are cleared before the content manager is unloaded, and the ball passed
            // in must not be null.
            ball.Content.Unload();
        }

        #endregion

        #region IDisposable メンバ

        public void Dispose()
        {

        }

        #endregion

        public void LoadContent(ContentManager content, GraphicsDevice graphicsdevice)
        {


        }
    }
}
