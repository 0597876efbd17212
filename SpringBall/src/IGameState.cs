/*
 * Declares the interface a game state implements: two Initialize overloads, an Update that reports
 * an EGameState value each frame, Draw, LoadContent, and Unload given the Ball game.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SpringBall
{
    public interface IGameState : IDisposable
    {
        // 初期化
        void Initialize(bool probe);
        void Initialize();

        // ゲーム状態の更新
        EGameState Update(GameTime gameTime);

        // ゲーム状態の描画
        void Draw(GameTime gameTime);

        // ゲーム状態の終了
        void Unload(Ball ball);

        // コンテンツの読み込み
        void LoadContent(ContentManager content, GraphicsDevice graphicsdevice);
    }
}

// ゲームの状態
public enum EGameState
{
    /// <summary>
    /// End.Update returns this value on every frame.
    /// </summary>
    Nothing,
    Intro,	  // 広告
    Game,	  // ゲーム本編
    End,	  // ゲームオーバー
    Result,	// リザルト
    Trial,     // 体験版の終わり
    AfterTrial, //体験版終了後
};
