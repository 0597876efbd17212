using System;
using Microsoft.Xna.Framework;

namespace XNAlauf
{
    /// <summary>
    /// The state after a practice. XNAlauf has no practice round of its own, so no state leads
    /// here; if one does, the Game follows at once.
    /// </summary>
    class AfterTrial
    {
        public AfterTrial(GraphicsDeviceManager graphics)
        {
        }

        public void Initialize(Lauf lauf)
        {
        }

        public EGameState Update(GameTime gameTime)
        {
            return EGameState.Game;
        }

        public void Draw(GameTime gameTime)
        {
        }

        public void Unload(Lauf lauf)
        {
        }
    }
}
