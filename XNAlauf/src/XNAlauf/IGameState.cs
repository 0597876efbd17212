/*
 * Defines the game-state values and the interface each screen implements. Update returns an
 * EGameState, Draw renders, and the Initialize overloads, LoadContent, Unload and Dispose handle
 * setup and teardown of the screen.
 */
using System;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;

public enum EGameState
{
    Nothing,
    Intro,
    Game,
    End,
    Result,
    Trial,
    AfterTrial
}

namespace XNAlauf
{
    public interface IGameState : IDisposable
    {
        void Initialize( bool probe );
        void Initialize();
        EGameState Update(GameTime gameTime);
        void Draw(GameTime gameTime);
        void Unload(Lauf lauf);
        void LoadContent(ContentManager content, GraphicsDevice graphicsdevice);
    }
}
