/*
 * Releases an Akkord game's loaded content and clears its component list on unload; Dispose does
 * nothing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Akkord
{
    class Nothing
    {
        public void Unload(Akkord akkord)
        {
            // Hier Content und Komponenten freigeben.
            akkord.Components.Clear();
            akkord.Content.Unload();
        }

        public void Dispose()
        {
        }
    }
}
