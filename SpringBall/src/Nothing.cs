/*
 * Removes the game's components and unloads its content manager.
 */
using Microsoft.Xna.Framework;

namespace SpringBall
{
    class Nothing
    {
        public void Unload(Ball ball)
        {
            ball.Components.Clear();
            ball.Content.Unload();
        }

        public void Dispose()
        { }
    }
}
