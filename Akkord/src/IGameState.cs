/*
 * Declares the state codes a screen's Update returns and the IGameState contract each screen
 * implements for setup, per-frame update, drawing, content loading and unloading. It also declares
 * a two-value Klappe enum.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

public enum EGameState
{
    Nothing,
    Intro,
    Game,
    End,
    Result,
    Trial,
    AfterTrial
};

namespace Akkord
{
    #region IGameState
    public interface IGameState : IDisposable
    {
        void Initialize(bool probe);
        void Initialize();
        /// <summary>
        /// Returns the state to switch to next. Result, for example, returns Nothing once its file
        /// is written.
        /// </summary>
        EGameState Update(GameTime gameTime);
        // Interface implementieren, wenn es gezeichnet wird
        void Draw(GameTime gameTime);

        void Unload(Akkord akkord);

        void LoadContent(ContentManager Content, GraphicsDevice graphicsdevice);

    }
    #endregion
    #region Klappen und Lais
    public enum Klappe
    {
        offen = 0,
        geschlossen = 1
    };
    #endregion

}
