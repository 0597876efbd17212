/*
 * Models one item travelling along a conveyor belt past a trapdoor centred at iMid, in either
 * travel direction. The owner sets the scale, resolution and layout properties, calls Initialize
 * to place the item off screen, then aktivieren with the current belt value. Each frame, Update
 * moves the item by the belt value ff and Draw renders it. When the item is over the trapdoor
 * while the shared Game.Klappenstatus is open, it latches into a fall, closes the flap, shrinks
 * and goes inactive. Along the way Update feeds the shared Game counters for produced, dropped and
 * kept items, and for the wrong case of each.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Runtime.InteropServices;

namespace Akkord
{
    class Product
    {
        Texture2D producttex;

        int variante;
        int producttype;

        Vector2 position;
        float xpos;
        float ypos;
        /// <summary>
        /// Belt value captured by aktivieren; Update subtracts it from ff, so x starts at 0 (or at
        /// resolution.X going backward) from activation on.
        /// </summary>
        float ff0;
        float rotation;
        float xscal;
        float yscal;
        /// <summary>
        /// Draw scale factor. It starts at 1 and drops 0.05 per frame once a falling item is below
        /// the belt, so the item vanishes in about 20 frames.
        /// </summary>
        float schrumpf = 1;

        bool active;
        /// <summary>
        /// Game time in milliseconds when the current fall began, set on the first falling frame;
        /// the fall formula measures elapsed time from it.
        /// </summary>
        long fallstartzeit;

        public float XScale { set { xscal = value; } }
        public float YScale { set { yscal = value; } }

        Vector2 resolution;
        public Vector2 Resolution { set { resolution = value; } }

        Vector2 origin;
        /// <summary>
        /// Item footprint in unscaled units. Only X is used, as the item width in the trapdoor zone
        /// math; X/2 = 16 is the width of each edge zone.
        /// </summary>
        Vector2 produktGroesse;

        /// <summary>
        /// Which fall the item is in: left edge, right edge or straight through the middle. Once a
        /// flag is set, its branch runs every frame regardless of position, so the fall continues
        /// even after the flap closes.
        /// </summary>
        bool aussortiert, aussortiert_rechts, aussortiert_links;
        /// <summary>
        /// Guards the one-time drop count and pivot change when a falling item first sinks below
        /// the belt.
        /// </summary>
        bool origin_gesetzt;
        /// <summary>
        /// With aufBand, ensures each item is counted at most once as produced and once as kept on
        /// the belt.
        /// </summary>
        bool produziert;
        bool aufBand;

        /// <summary>
        /// Layout in unscaled units: trapdoor centre and width, belt top and roller height. Update
        /// multiplies these by xscal or yscal.
        /// </summary>
        public int iMid { get; set; }
        public int GroesseFalltuer { get; set; }
        public int y_Fliessband { get; set; }
        public int y_Rollen { get; set; }

        public bool BForward { get; set; }
        public bool Visible { get; set; }

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern uint MessageBox(IntPtr hWnd, String text, String caption, uint type);

        public Product(Texture2D productTexture, int variante, int productType, bool bForward = true)
        {
            producttex = productTexture;
            produktGroesse = new Vector2(32, 16);
            this.variante = variante;
            this.producttype = productType;
            rotation = 0;
            // Pivot in source pixels at the horizontal centre of the bottom edge of the 64x32
            // frame, so (xpos, ypos) marks the item's base.
            origin = new Vector2(32, 32);
            aussortiert = false;
            aussortiert_rechts = false;
            aussortiert_links = false;
            BForward = bForward;
            Visible = false;
        }

        public void Initialize()
        {
            // Requires y_Fliessband, both scales and resolution to be set first. Places the item 5
            // units above the belt and half a frame width beyond the edge it enters from; for
            // example, xscal 2 gives x = -64 going forward.
            ypos = (y_Fliessband - 5) * yscal;
            if (BForward)
            {
                xpos = (int)(-32 * xscal);
            }
            else
            {
                xpos = resolution.X + 32 * xscal;
            }

        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // The sheet is a grid of 64x32 frames: producttype picks the column and variante the
            // row, so type 2, variante 1 reads (128, 32, 64, 32). Scaling is uniform by
            // xscal*schrumpf, and yscal is not applied here.
            spriteBatch.Draw(producttex, new Vector2(xpos, ypos), new Rectangle(producttype * 64, variante*32, 64, 32), Color.White, rotation, origin, xscal*schrumpf, SpriteEffects.None, 1);
        }

        public void Update(GameTime gameTime, float ff)
        {
            if (BForward)
            {
                if (active)
                {
                    Visible = true;
                    // Updates run only until the item has passed the right screen edge by one item
                    // width.
                    if (xpos < resolution.X + xscal * produktGroesse.X)
                    {
                        // Counts the item as produced once x passes the point one item width
                        // before the trapdoor's left edge; iMid 400 and width 100 give 318, times
                        // xscal.
                        if (xpos > xscal * (iMid - this.GroesseFalltuer / 2f - produktGroesse.X) && !produziert)
                        {
                            Game.Stueck_produziert++;
                            produziert = true;
                        }

                        // Zones across the trapdoor for iMid 400 and width 100 are: left edge
                        // 350–366, middle 366–434, right edge 434–450, all times xscal. && binds
                        // tighter than ||, so the position and open-flap test is ORed with the
                        // latched flag. xpos here is last frame's value, because it stops tracking
                        // the belt once a fall branch is taken.
                        if (xpos > xscal * (iMid - this.GroesseFalltuer / 2f) && xpos < xscal * (iMid - this.GroesseFalltuer / 2f + produktGroesse.X / 2) && Game.Klappenstatus == Klappe.offen || aussortiert_links) //Aussortieren links
                        {
                            if (!aussortiert_links)
                            {
                                // Recorded only on the first falling frame, before the flag is
                                // set.
                                fallstartzeit = (long)gameTime.TotalGameTime.TotalMilliseconds;
                            }
                            aussortiert_links = true;
                            // Closes the shared flap once the item is between half a roller height
                            // and two roller heights below the belt top, so later items pass over
                            // it.
                            if (ypos > yscal * (y_Fliessband + y_Rollen / 2f) && ypos < yscal * (y_Fliessband + 2 * y_Rollen))
                            {
                                Game.Klappenstatus = Klappe.geschlossen;
                            }
                            // Scaled free fall: y = belt + 9.81/2 * (8t)^2 with t in seconds, so
                            // time runs eight times fast. For t = 250 ms, 8t = 2 and the drop is
                            // 19.62 units, times yscal.
                            ypos = (float)(y_Fliessband * yscal + (yscal * 9.81f / 2f * Math.Pow(8 * (gameTime.TotalGameTime.TotalMilliseconds - fallstartzeit) / 1000, 2)));
                            // Tips toward a quarter turn (1.5708 rad) by 0.03 per frame, about 53
                            // frames, moving x 0.5 left on each step.
                            if (rotation < 1.5708)
                            {
                                xpos -= 0.5f;
                                rotation += 0.03f;
                            }
                            // Shrinking starts once the item is 65 units below the belt.
                            if(ypos > yscal * (y_Fliessband + 65) && schrumpf > 0)
                            {
                                schrumpf -= 0.05f;
                                if (!origin_gesetzt)
                                {
                                    // Counts the drop once, then moves the pivot to row 15 of the
                                    // frame and shifts x by 15 scaled units to offset the pivot
                                    // change.
                                    aussortieren();
                                    origin = new Vector2(32, 15);
                                    xpos += xscal * 15;
                                    origin_gesetzt = true;
                                }
                            }
                            // Below y 327, scaled, the fall ends: the shared aussort_aktiv flag
                            // clears and the item goes inactive, so the next Update hides it.
                            if(ypos > yscal * 327)
                            {
                                Game.aussort_aktiv = false;
                                active = false;
                            }

                        }
                        else if (xpos > xscal * (iMid + this.GroesseFalltuer / 2f - produktGroesse.X / 2) && xpos < xscal * (iMid + this.GroesseFalltuer / 2f) && Game.Klappenstatus == Klappe.offen || aussortiert_rechts) //Aussortieren rechts
                        {
                            // Right edge mirrors the left case: the item tips the other way and x
                            // shifts left by 15 on the pivot change.
                            if (!aussortiert_rechts)
                            {
                                fallstartzeit = (long)gameTime.TotalGameTime.TotalMilliseconds;
                            }
                            aussortiert_rechts = true;
                            if (ypos > yscal * (y_Fliessband + y_Rollen / 2f) && ypos < yscal * (y_Fliessband + 2 * y_Rollen))
                            {
                                Game.Klappenstatus = Klappe.geschlossen;
                            }
                            ypos = (float)(y_Fliessband * yscal + (yscal * 9.81f / 2f * Math.Pow(8 * (gameTime.TotalGameTime.TotalMilliseconds - fallstartzeit) / 1000, 2)));
                            if (rotation > -1.5708)
                            {
                                xpos -= 0.5f;
                                rotation -= 0.03f;
                            }
                            if (ypos > yscal * (y_Fliessband + 65) && schrumpf > 0)
                            {
                                schrumpf -= 0.05f;
                                if (!origin_gesetzt)
                                {
                                    aussortieren();
                                    origin = new Vector2(32, 15);
                                    xpos -= xscal * 15;
                                    origin_gesetzt = true;
                                }
                            }
                            if (ypos > yscal * 327)
                            {
                                Game.aussort_aktiv = false;
                                active = false;
                            }
                        }
                        else if (xpos >= xscal * (iMid - this.GroesseFalltuer / 2f + produktGroesse.X / 2) && xpos <= xscal * (iMid + this.GroesseFalltuer / 2f - produktGroesse.X / 2) && Game.Klappenstatus == Klappe.offen || aussortiert) //normal unten durch
                        {
                            // Middle: the item falls straight down with no rotation, and the pivot
                            // stays at the bottom centre.
                            if (!aussortiert)
                            {
                                fallstartzeit = (long)gameTime.TotalGameTime.TotalMilliseconds;
                            }
                            aussortiert = true;
                            if (ypos > yscal * (y_Fliessband + y_Rollen / 2f) && ypos < yscal * (y_Fliessband + 2 * y_Rollen))
                            {
                                Game.Klappenstatus = Klappe.geschlossen;
                            }
                            ypos = (float)(y_Fliessband * yscal + (yscal * 9.81f / 2f * Math.Pow(8 * (gameTime.TotalGameTime.TotalMilliseconds - fallstartzeit) / 1000, 2)));
                            if (ypos > yscal * (y_Fliessband + 65) && schrumpf > 0)
                            {
                                schrumpf -= 0.05f;
                                if (!origin_gesetzt)
                                {
                                    aussortieren();
                                    origin = new Vector2(32, 32);
                                    ypos -= xscal * 0;
                                    origin_gesetzt = true;
                                }
                            }
                            if (ypos > yscal * 327)
                            {
                                Game.aussort_aktiv = false;
                                active = false;
                            }
                        }
                        else
                        {
                            // On the belt, x follows the belt travel since activation.
                            xpos = ff - ff0;
                            // Once fully past the trapdoor's right side, the item is counted once
                            // as kept, and any type other than 0 is also counted as wrongly kept.
                            if(xpos > xscal * (iMid + this.GroesseFalltuer / 2f + produktGroesse.X) && !aufBand)
                            {
                                Game.Stueck_auf_Band_belassen++;
                                if (producttype != 0)
                                {
                                    Game.Stueck_falsch_auf_Band_belassen++;
                                }
                                aufBand = true;
                            }
                        }
                    }
                }
                else
                {
                    // Inactive items are hidden and not moved.
                    Visible = false;
                }
            }
            else
            {
                if (active)
                {
                    Visible = true;
                    // Backward travel mirrors the forward logic: updates run while x is right of
                    // minus one item width. The right edge is reached first, so it is tested
                    // first.
                    if (xpos > -1 * produktGroesse.X * xscal)
                    {
                        // Produced once x comes within one item width of the trapdoor's right
                        // edge; iMid 400 and width 100 give 482, times xscal.
                        if (xpos < xscal * (iMid + this.GroesseFalltuer / 2f + produktGroesse.X) && !produziert)
                        {
                            Game.Stueck_produziert++;
                            produziert = true;
                        }
                        // Same latching as forward: the flag ORed after the && chain keeps the
                        // item in this branch once its fall has started.
                        if (xpos < xscal * (iMid + this.GroesseFalltuer / 2f) && xpos > xscal * (iMid + this.GroesseFalltuer / 2f - produktGroesse.X / 2) && Game.Klappenstatus == Klappe.offen || aussortiert_rechts) //Aussortieren rechts
                        {
                            if (!aussortiert_rechts)
                            {
                                fallstartzeit = (long)gameTime.TotalGameTime.TotalMilliseconds;
                            }
                            aussortiert_rechts = true;
                            if (ypos > yscal * (y_Fliessband + y_Rollen / 2f) && ypos < yscal * (y_Fliessband + 2 * y_Rollen))
                            {
                                Game.Klappenstatus = Klappe.geschlossen;
                            }
                            ypos = (float)(y_Fliessband * yscal + (yscal * 9.81f / 2f * Math.Pow(8 * (gameTime.TotalGameTime.TotalMilliseconds - fallstartzeit) / 1000, 2)));
                            if (rotation > -1.5708)
                            {
                                xpos -= 0.5f;
                                rotation -= 0.03f;
                            }
                            if (ypos > yscal * (y_Fliessband + 65) && schrumpf > 0)
                            {
                                schrumpf -= 0.05f;
                                if (!origin_gesetzt)
                                {
                                    aussortieren();
                                    origin = new Vector2(32, 15);
                                    xpos -= xscal*15;
                                    origin_gesetzt = true;
                                }
                            }
                            if (ypos > yscal * 327)
                            {
                                Game.aussort_aktiv = false;
                                active = false;
                            }

                        }
                        else if (xpos < xscal * (iMid - this.GroesseFalltuer / 2f + produktGroesse.X / 2) && xpos > xscal * (iMid - this.GroesseFalltuer / 2f) && Game.Klappenstatus == Klappe.offen || aussortiert_links) //Aussortieren links
                        {
                            // Left edge going backward: the item tips toward +1.5708 rad, and x
                            // shifts right by 15 on the pivot change.
                            if (!aussortiert_links)
                            {
                                fallstartzeit = (long)gameTime.TotalGameTime.TotalMilliseconds;
                            }
                            aussortiert_links = true;
                            if (ypos > yscal * (y_Fliessband + y_Rollen/2f) && ypos < yscal * (y_Fliessband + 2 * y_Rollen))
                            {
                                Game.Klappenstatus = Klappe.geschlossen;
                            }
                            ypos = (float)(y_Fliessband * yscal + (yscal * 9.81f / 2f * Math.Pow(8 * (gameTime.TotalGameTime.TotalMilliseconds - fallstartzeit) / 1000, 2)));
                            if (rotation < 1.5708)
                            {
                                xpos -= 0.5f;
                                rotation += 0.03f;
                            }
                            if (ypos > yscal * (y_Fliessband + 65) && schrumpf > 0)
                            {
                                schrumpf -= 0.05f;
                                if (!origin_gesetzt)
                                {
                                    aussortieren();
                                    origin = new Vector2(32, 15);
                                    xpos += xscal * 15;
                                    origin_gesetzt = true;
                                }
                            }
                            if (ypos > yscal * 327)
                            {
                                Game.aussort_aktiv = false;
                                active = false;
                            }
                        }
                        else if (xpos <= xscal * (iMid + this.GroesseFalltuer / 2f - produktGroesse.X / 2) && xpos >= xscal * (iMid - this.GroesseFalltuer / 2f + produktGroesse.X / 2) && Game.Klappenstatus == Klappe.offen || aussortiert) //normal unten durch
                        {
                            // Middle zone going backward: a straight fall with the bottom-centre
                            // pivot, as in the forward case.
                            if (!aussortiert)
                            {
                                fallstartzeit = (long)gameTime.TotalGameTime.TotalMilliseconds;
                            }
                            aussortiert = true;
                            if (ypos > yscal * (y_Fliessband + y_Rollen / 2f) && ypos < yscal * (y_Fliessband + 2 * y_Rollen))
                            {
                                Game.Klappenstatus = Klappe.geschlossen;
                            }
                            ypos = (float)(y_Fliessband * yscal + (yscal * 9.81f / 2f * Math.Pow(8 * (gameTime.TotalGameTime.TotalMilliseconds - fallstartzeit) / 1000, 2)));
                            if (ypos > yscal * (y_Fliessband + 65) && schrumpf > 0)
                            {
                                schrumpf -= 0.05f;
                                if (!origin_gesetzt)
                                {
                                    aussortieren();
                                    origin = new Vector2(32, 32);
                                    ypos -= xscal * 0;
                                    origin_gesetzt = true;
                                }
                            }
                            if (ypos > yscal * 327)
                            {
                                Game.aussort_aktiv = false;
                                active = false;
                            }
                        }
                        else
                        {
                            // x runs leftward from the right screen edge by the belt travel since
                            // activation.
                            xpos = resolution.X - (ff - ff0);
                            // Counted once as kept after the item fully passes the trapdoor's left
                            // side.
                            if(xpos < xscal * (iMid - this.GroesseFalltuer / 2f - produktGroesse.X) && !aufBand)
                            {
                                Game.Stueck_auf_Band_belassen++;
                                if (producttype != 0)
                                {
                                    Game.Stueck_falsch_auf_Band_belassen++;
                                }
                                aufBand = true;
                            }
                        }
                    }
                }
                else
                {
                    Visible = false;
                }
            }
        }

        void aussortieren()
        {
            // Counts a drop. Type 0 is counted as wrongly dropped, matching the kept rule where
            // any other type is counted as wrongly kept.
            Game.Stueck_ausortiert++;
            if(producttype == 0)
            {
                Game.Stueck_falsch_aussortiert++;
            }
        }

        void aufBandBelassen()
        {
            Game.Stueck_auf_Band_belassen++;
            if(producttype != 0)
            {
                Game.Stueck_falsch_auf_Band_belassen++;
            }
        }

        public bool aktivieren(float ff0)
        {
            // Stores the current belt value so Update measures this item's travel from activation,
            // and marks the item active.
            this.ff0 = ff0;
            if (active = true)
            {
                return true;
            }
            return false;
        }
    }
}
