/*
 * Implements the game-state interface as a screen that does nothing. Every lifecycle method is
 * empty, so it loads no content, draws nothing, keeps no state, and reports EGameState.Nothing on
 * each update.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace XNAlauf
{
    class Intro : IGameState, IDisposable
    {
        /// <summary>
        /// The graphics argument is accepted but not stored or used.
        /// </summary>
        public Intro(GraphicsDeviceManager graphics)
        {

        }

        public void Initialize()
        {
        }
        public void Initialize(bool probe)
        {
        }

        public EGameState Update(GameTime gameTime)
        {
            // Returns the same value on every frame, whatever the elapsed game time.
            return EGameState.Nothing;
        }

        public void Draw(GameTime gameTime)
        {

        }

        public void LoadContent(ContentManager content, GraphicsDevice graphicsdevice)
        {

        }

        public void Unload(Lauf lauf)
        {

        }
        public void Dispose()
        {
        }

    }
}
