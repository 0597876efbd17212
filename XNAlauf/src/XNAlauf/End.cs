using System;
using Microsoft.Xna.Framework;

namespace XNAlauf
{
    /// <summary>
    /// The state after the last item. It shows nothing of its own and leads straight on to
    /// Result, which writes the result file and ends the program.
    /// </summary>
    class End
    {
        public End(GraphicsDeviceManager graphics)
        {
        }

        public void Initialize(Lauf lauf)
        {
        }

        public EGameState Update(GameTime gameTime)
        {
            return EGameState.Result;
        }

        public void Draw(GameTime gameTime)
        {
        }

        public void Unload(Lauf lauf)
        {
        }
    }
}
