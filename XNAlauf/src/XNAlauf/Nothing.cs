/*
 * Empty game state: its unload only removes every component from the Lauf game and unloads that
 * game's content.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XNAlauf{
    class Nothing{
        public void Unload(Lauf lauf) {
            lauf.Components.Clear();
            lauf.Content.Unload();
        }

        public void Dispose() {
        }
    }
}
