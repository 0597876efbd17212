/*
 * Draws a rectangular label styled as a push button: a gray fill, a one-pixel double bevel whose
 * light and dark edges swap when Pressed is set, an optional inner focus frame, and a centred
 * caption. The constructor only stores the geometry. LoadContent, which the base Initialize
 * triggers, must run before Update or Draw: it loads the textures and font, renders the caption
 * bitmap in asian mode (filling TextSize), and then calls PaintLabelAsButton to fix the final
 * corners, scale and text position. Update derives the eight edge colours from the pressed flag
 * each frame. Draw paints fill, bevel, frame and text inside one sprite batch.
 */
using System.IO;
using Microsoft.Xna.Framework;

using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using BasicPrimitiveRendering;



namespace garralor
{
    /// Creates a Pavonine-like Pushbutton within the game object <see cref="Game"/>. 
    /// The appearance depends on the pressed state and on the background flag. 
    public class LabelasButton : DrawableGameComponent
    {

        private SpriteBatch spriteBatch;
        private SpriteFont font;
        /// <summary>
        /// An empty path makes LoadContent fall back to the ButtonFont asset.
        /// </summary>
        private string pathtofont = "";
        #region Labelrahmen
        private BasicPrimitives Labelbtn;
        /// <summary>
        /// Four dotted lines forming the inner focus frame: top, left, bottom and right, each inset
        /// 3 pixels from the corners.
        /// </summary>
        private BasicPrimitives Labelfrm1;
        private BasicPrimitives Labelfrm2;
        private BasicPrimitives Labelfrm3;
        private BasicPrimitives Labelfrm4;
        /// <summary>
        /// Eight one-pixel bevel lines: R1/R2 are the outer and inner left edges, R3/R4 the outer
        /// and inner top edges, R5/R6 the inner and outer bottom edges, and R7/R8 the inner and
        /// outer right edges.
        /// </summary>
        private BasicPrimitives LabelbtnR1;
        private BasicPrimitives LabelbtnR2;
        private BasicPrimitives LabelbtnR3;
        private BasicPrimitives LabelbtnR4;
        private BasicPrimitives LabelbtnR5;
        private BasicPrimitives LabelbtnR6;
        private BasicPrimitives LabelbtnR7;
        private BasicPrimitives LabelbtnR8;
        #endregion
        private Vector2 _position;
        private bool bgcolor;
        /// <summary>
        /// Requested origin and size as passed to the constructor; PaintLabelAsButton may draw a
        /// larger box than size_x by size_y when the text does not fit.
        /// </summary>
        private int x_start, y_start;
        private float size_x, size_y;
        /// <summary>
        /// Margin kept on each side of the text; in sprite mode it is also the inset of the white
        /// focus rectangle.
        /// </summary>
        private float border;
        private string labeltext = "";

        private bool autosize;
        /// <summary>
        /// frame is the runtime focus toggle, showframe the constructor switch; the frame is drawn
        /// only when both are true.
        /// </summary>
        private bool frame;
        private bool showframe;
        private bool pressed;
        private bool isasian;
        private Rectangle labelrect;
        private GraphicsDevice graphicsdevice;

        /// <summary>
        /// Filled only by RenderText, so it holds the caption size only in asian mode.
        /// </summary>
        private System.Drawing.SizeF TextSize;

        private Texture2D texture;

        private Texture2D Hintergrundtexture;
        /// <summary>
        /// Recomputed from pressed on every Update, so their initial values never reach the screen
        /// after the first frame.
        /// </summary>
        private Color colorLabelbtnR1;
        private Color colorLabelbtnR2;
        private Color colorLabelbtnR3;
        private Color colorLabelbtnR4;
        private Color colorLabelbtnR5;
        private Color colorLabelbtnR6;
        private Color colorLabelbtnR7;
        private Color colorLabelbtnR8;
        /// <summary>
        /// Text scale; it stays 1 unless autosize is on.
        /// </summary>
        private float scale=1.0f;
        /// <summary>
        /// Final left, right, top and bottom coordinates (i1, i2, j1, j2), set in
        /// PaintLabelAsButton after any growth to fit the text.
        /// </summary>
        private int i1, i2, j1, j2;
        private bool bUseSprite;//true, dann ist rendern der Buttons ueber Sprite-Hintergrund, sonst ueber Basic-Primitives-Renderer

        /// Constructor of the LabelasButton Class.
        /// <see cref="game"/> the enclosing game object.
        /// <see cref="pathtofont"/> the path to the spritefont (optional).
        /// <see cref="x_start"/> the x-Coordinate of the upper left corner of the Button.
        /// <see cref="y_start"/> the y-Coordinate of the upper left corner of the Button.
        /// <see cref="size_x"/> the width of the Button.
        /// <see cref="size_y"/> the height of the Button.
        /// <see cref="border"/> the distance of the frame.
        /// <see cref="btntext"/>  the text shown on the Button.
        /// <see cref="isasian"/> if true, the text is rendered into a texture with a system font.
        /// <see cref="auto"/> if true, the text is scaled to fit the size of the Button.
        /// <see cref="showframe"/>  if true, it shows a frame.
        /// <see cref="bgcolor"/> if true, the background is drawn in a darker gray.
        public LabelasButton(Game game, string pathtofont, int ia, int ja, float ba, float ca, float r, string btntext, bool isasian = true, bool auto = false,bool showframe=true, bool bgcolor = false)
            : base(game)
        {
            this.pathtofont = pathtofont;
            this.x_start = ia;
            this.y_start = ja;
            this.size_x = ba;
            this.size_y = ca;
            this.border = r;
            this.labeltext = btntext;
            this.autosize = auto;
            this.showframe = showframe;
            this.bgcolor = bgcolor;
            this.isasian = isasian;
            graphicsdevice = game.GraphicsDevice;
            // Provisional bounds; PaintLabelAsButton replaces them with the possibly enlarged box.
            labelrect =new Rectangle(x_start,y_start,(int)size_x,(int)size_y);
            // The focus frame starts hidden until the Frame property turns it on.
            frame = false;
        }

        public Rectangle rect
        {
            get { return labelrect; }
        }
        /// Initializes the DrawableGameComponent-derived object.
        public override void Initialize()
        {
            base.Initialize();
            
        }

        protected override void LoadContent()
        {
            // Must come before PaintLabelAsButton, because RenderText fills TextSize, which that
            // method reads to size and centre the caption.
            if(isasian){texture=RenderText(labeltext);}
            Hintergrundtexture = Game.Content.Load<Texture2D>(@".\Hintergrundrect");
            spriteBatch = new SpriteBatch(Game.GraphicsDevice);

            if (pathtofont == "")
            {
                // Loaded even in asian mode, where the caption is drawn from the texture instead.
                font = Game.Content.Load<SpriteFont>(@".\ButtonFont");
            }
            else
            {
                font = Game.Content.Load<SpriteFont>(pathtofont);
            }
            // Passes pressed as it stands at load time, which only sets the primitives' initial
            // colours; Update overwrites them each frame.
            PaintLabelAsButton(x_start, y_start, size_x, size_y,border,labeltext, frame, autosize, pressed, bgcolor);
        }


        /// UnloadContent will be called once per game and is the place to unload all content.
        protected override void UnloadContent()
        {
        }

        /// Allows the game component to update itself.
        /// <see cref="gameTime"/> Provides a snapshot of timing values.
        public override void Update(GameTime gameTime)
        {
           
            // Unpressed gives white and light outer/inner top-left edges and mid-gray/black
            // inner/outer bottom-right edges, so the button looks raised; pressed swaps the two
            // sets, so it looks sunken.
            colorLabelbtnR1 = pressed ? new Color(157, 157, 161) : new Color(255, 255, 255);
            colorLabelbtnR2 = pressed ? new Color(0, 0, 0) : new Color(241, 239, 226);
            colorLabelbtnR3 = pressed ? new Color(157, 157, 161) : new Color(255, 255, 255);
            colorLabelbtnR4 = pressed ? new Color(0, 0, 0) : new Color(241, 239, 226);
            colorLabelbtnR5 = pressed ? new Color(255, 255, 255) : new Color(157, 157, 161);
            colorLabelbtnR6 = pressed ? new Color(241, 239, 226) : new Color(0, 0, 0);
            colorLabelbtnR7 = pressed ? new Color(255, 255, 255) : new Color(157, 157, 161);
            colorLabelbtnR8 = pressed ? new Color(241, 239, 226) : new Color(0, 0, 0);


            // The BasicPrimitives objects exist only in primitive mode, so they are recoloured
            // only there.
            if (!bUseSprite)
            {
                LabelbtnR1.Colour = colorLabelbtnR1;
                LabelbtnR2.Colour = colorLabelbtnR2;
                LabelbtnR3.Colour = colorLabelbtnR3;
                LabelbtnR4.Colour = colorLabelbtnR4;
                LabelbtnR5.Colour = colorLabelbtnR5;
                LabelbtnR6.Colour = colorLabelbtnR6;
                LabelbtnR7.Colour = colorLabelbtnR7;
                LabelbtnR8.Colour = colorLabelbtnR8;
            }

            base.Update(gameTime);
        }

        /// Renders this component.
        /// <see cref="gameTime"/> Provides a snapshot of timing values.
        public override void Draw(GameTime gameTime)
        {

            spriteBatch.Begin();
           
            // The fill is inset one pixel on each side, leaving the outer bevel pixels uncovered;
            // bgcolor selects the darker gray.
            spriteBatch.Draw(Hintergrundtexture, new Rectangle(i1 + 1, j1 + 1, i2 - i1 - 2, j2 - j1 - 2), bgcolor ? new Color(192, 192, 192) : new Color(224, 223, 227));

            if (bUseSprite)//verwendet Hintergrund-Sprites
            {
                // In sprite mode the focus frame is a white rectangle inset by border on every
                // side, drawn over the fill.
                if (frame && showframe)
                    spriteBatch.Draw(Hintergrundtexture, new Rectangle(i1 + (int)border, j1 + (int)border, i2 - i1 - 2 * (int)border, j2 - j1 - 2 * (int)border), Color.White);

                // Each bevel strip is the background texture stretched to a one-pixel-wide or
                // one-pixel-high rectangle and tinted with its edge colour, e.g. for i1=10, j1=20,
                // j2=50 this one covers x=10, y=20..48.
                spriteBatch.Draw(Hintergrundtexture, new Rectangle(i1, j1, 1, j2 - j1 - 1), colorLabelbtnR1);

                spriteBatch.Draw(Hintergrundtexture, new Rectangle(i1 + 1, j1, 1, j2 - j1 - 2), colorLabelbtnR2);

                spriteBatch.Draw(Hintergrundtexture, new Rectangle(i1, j1, i2 - i1, 1), colorLabelbtnR3);

                spriteBatch.Draw(Hintergrundtexture, new Rectangle(i1 + 1, j1 + 1, i2 - i1, 1), colorLabelbtnR4);

                spriteBatch.Draw(Hintergrundtexture, new Rectangle(i1 + 1, j1 + (j2 - j1) + 1, i2 - i1, 1), colorLabelbtnR5);

                spriteBatch.Draw(Hintergrundtexture, new Rectangle(i1, j1 + (j2 - j1), i2 - i1, 1), colorLabelbtnR6);

                spriteBatch.Draw(Hintergrundtexture, new Rectangle(i1 + (i2 - i1) - 1, j1 + 1, 1, j2 - j1 - 1), colorLabelbtnR7);

                spriteBatch.Draw(Hintergrundtexture, new Rectangle(i1 + (i2 - i1), j1, 1, j2 - j1), colorLabelbtnR8);
            }
            else
                RenderLabelbtn();//verwendet Primitive
            // The asian caption texture is drawn at its full bitmap size, so with scale 1 a bitmap
            // the size of the button starts at the text position.
            if (isasian)
            {
                spriteBatch.Draw(texture, _position, new Rectangle(0, 0, texture.Width, texture.Height), Color.White, 0.0f, Vector2.Zero, scale, SpriteEffects.None, 0);
            }
            else
            {
               spriteBatch.DrawString(font, labeltext, _position, Color.Black, 0.0f, Vector2.Zero, scale, SpriteEffects.None, 0);
            }
            spriteBatch.End();
          
                                   
            
            
        }


        /// <summary>
        /// Computes the final layout from the requested geometry and the measured text. It fixes
        /// the corners, the text scale and the centred text position, and in primitive mode builds
        /// every bevel and frame line object. The frame and pressed arguments are used only for the
        /// initial primitive colours, and setsize is the autosize flag.
        /// </summary>
        private void PaintLabelAsButton(int ia, int ja, float ba, float ca, float r, string btntext, bool frame, bool setsize, bool pressed, bool bgcolor)
        {
            #region Share
            labeltext = btntext;
            
            i1 = ia;
            j1 = ja;
            i2 = ia + ((int)ba);
            j2 = ja + ((int)ca);


            float t_x;
            float t_y;
            if (isasian)
            {
                t_x = TextSize.Width;
                t_y = TextSize.Height;
            }
            else
            {
                t_x = font.MeasureString(btntext).X;
                t_y = font.MeasureString(btntext).Y;
            }
            // Grows the box when the text plus a margin r on both sides does not fit, e.g. ba=100,
            // t_x=120, r=5 gives 100 < 130, so i2 = i1 + 130.
            if (i2 - i1 < t_x + 2 * r)
            {
                i2 = i1 + ((int)(t_x + 2 * r));
            }
            if (j2 - j1 < t_y + 2 * r)
            {
                j2 = j1 + ((int)(t_y + 2 * r));
            }
            // Scale ratios use the requested ba and ca, not the grown size: with ba=100, t_x=120,
            // r=5, ca=30, t_y=20 they are 100/130≈0.77 and 30/30=1, and autosize takes the
            // smaller, 0.77.
            float scalex = ba / (t_x + 2f * r);
            float scaley = ca / (t_y + 2f * r);
            scale = setsize ? (scalex < scaley ? scalex : scaley) : 1;

            labelrect = new Rectangle(i1,j1,i2-i1,j2-j1);
                // Centres the scaled text in the final box: with width 130, t_x=120 and scale
                // 0.77, the x offset is (130 − 92.3)/2 ≈ 18.8.
                _position = new Vector2(i1 + ((i2 - i1) - t_x * scale) / 2, j1 + ((j2 - j1) - t_y * scale) / 2);
            #endregion Share

                // In primitive mode all line objects are recreated here, so calling this again
                // discards the earlier ones.
                if (!bUseSprite)//verwendet Primitive
                {
                    Labelbtn = new BasicPrimitives(base.GraphicsDevice, spriteBatch);
                    Labelfrm1 = new BasicPrimitives(base.GraphicsDevice, spriteBatch);
                    Labelfrm2 = new BasicPrimitives(base.GraphicsDevice, spriteBatch);
                    Labelfrm3 = new BasicPrimitives(base.GraphicsDevice, spriteBatch);
                    Labelfrm4 = new BasicPrimitives(base.GraphicsDevice, spriteBatch);
                    LabelbtnR1 = new BasicPrimitives(base.GraphicsDevice, spriteBatch);
                    LabelbtnR2 = new BasicPrimitives(base.GraphicsDevice, spriteBatch);
                    LabelbtnR3 = new BasicPrimitives(base.GraphicsDevice, spriteBatch);
                    LabelbtnR4 = new BasicPrimitives(base.GraphicsDevice, spriteBatch);
                    LabelbtnR5 = new BasicPrimitives(base.GraphicsDevice, spriteBatch);
                    LabelbtnR6 = new BasicPrimitives(base.GraphicsDevice, spriteBatch);
                    LabelbtnR7 = new BasicPrimitives(base.GraphicsDevice, spriteBatch);
                    LabelbtnR8 = new BasicPrimitives(base.GraphicsDevice, spriteBatch);

                    // x=i1 y=j1  R1
                    LabelbtnR1.AddVector(new Vector2(i1, j1));
                    LabelbtnR1.AddVector(new Vector2(i1, j2 - 1));
                    LabelbtnR1.Colour = pressed ? new Color(157, 157, 161) : new Color(255, 255, 255);

                    // x=i1+1 y=j1  R2
                    LabelbtnR2.AddVector(new Vector2(i1 + 1, j1));
                    LabelbtnR2.AddVector(new Vector2(i1 + 1, j2 - 2));
                    LabelbtnR2.Colour = pressed ? new Color(0, 0, 0) : new Color(241, 239, 226);

                    // x=i1 y=j1  R3
                    LabelbtnR3.AddVector(new Vector2(i1, j1));
                    LabelbtnR3.AddVector(new Vector2(i2, j1));
                    LabelbtnR3.Colour = pressed ? new Color(157, 157, 161) : new Color(255, 255, 255);

                    // x=i1+1 y=j1+1  R4
                    LabelbtnR4.AddVector(new Vector2(i1 + 1, j1 + 1));
                    LabelbtnR4.AddVector(new Vector2(i2, j1 + 1));
                    LabelbtnR4.Colour = pressed ? new Color(0, 0, 0) : new Color(241, 239, 226);

                    // x=i1+1 y=j2-1  R5
                    LabelbtnR5.AddVector(new Vector2(i1 + 1, j2 - 1));
                    LabelbtnR5.AddVector(new Vector2(i2, j2 - 1));
                    LabelbtnR5.Colour = pressed ? new Color(255, 255, 255) : new Color(157, 157, 161) ;

                    // x=i1 y=j2  R6
                    LabelbtnR6.AddVector(new Vector2(i1, j2));
                    LabelbtnR6.AddVector(new Vector2(i2, j2));
                    LabelbtnR6.Colour = pressed ? new Color(241, 239, 226) : new Color(0, 0, 0);
                    
                    // x=i2-1 y=j1+1  R7
                    LabelbtnR7.AddVector(new Vector2(i2 - 1, j1 + 1));
                    LabelbtnR7.AddVector(new Vector2(i2 - 1, j2 - 1));
                    LabelbtnR7.Colour = pressed ? new Color(255, 255, 255) : new Color(157, 157, 161) ;

                    // x=i2 y=j1  R8
                    LabelbtnR8.AddVector(new Vector2(i2, j1));
                    LabelbtnR8.AddVector(new Vector2(i2, j2));
                    LabelbtnR8.Colour = pressed ? new Color(241, 239, 226) : new Color(0, 0, 0);
                    

                    // Frame1 oberer Rand
                    Labelfrm1.CreateLine(new Vector2(i1 + 3, j1 + 3), new Vector2(i2 - 3, j1 + 3));
                    // Each dotted setting gets half of the requested width (ba) or height (ca),
                    // not of the grown box.
                    Labelfrm1.SetDottedLines(ba / 2f);
                    // Frame2 linker Rand
                    Labelfrm2.CreateLine(new Vector2(i1 + 3, j1 + 3), new Vector2(i1 + 3, j2 - 3));
                    Labelfrm2.SetDottedLines(ca / 2f);
                    // Frame3 unterer Rand
                    Labelfrm3.CreateLine(new Vector2(i1 + 3, j2 - 3), new Vector2(i2 - 3, j2 - 3));
                    Labelfrm3.SetDottedLines(ba / 2f);
                    // Frame4 rechter Rand
                    Labelfrm4.CreateLine(new Vector2(i2 - 3, j1 + 3), new Vector2(i2 - 3, j2 - 3));
                    Labelfrm4.SetDottedLines(ca / 2f);

                    Labelfrm1.Colour = Color.Black;
                    Labelfrm2.Colour = Color.Black;
                    Labelfrm3.Colour = Color.Black;
                    Labelfrm4.Colour = Color.Black;


                }
        }

        #region Button Code

       
      /// <summary>
      /// Draws the eight bevel lines, then the dotted frame when enabled; Draw calls it between the
      /// sprite batch's Begin and End.
      /// </summary>
      private void RenderLabelbtn()
        {
            LabelbtnR1.RenderOutline();
            LabelbtnR2.RenderOutline();
            LabelbtnR3.RenderOutline();
            LabelbtnR4.RenderOutline();
            LabelbtnR5.RenderOutline();
            LabelbtnR6.RenderOutline();
            LabelbtnR7.RenderOutline();
            LabelbtnR8.RenderOutline();

            // gepunkteter Frame innen
            if (frame && showframe)
            {
                // The inner frame is drawn after the bevel, only while Frame is true and the
                // constructor allowed a frame.
                Labelfrm1.RenderOutline();
                Labelfrm2.RenderOutline();
                Labelfrm3.RenderOutline();
                Labelfrm4.RenderOutline();
            }
        }
        #endregion Button Code

    

        private Texture2D RenderText(string Text)
        {
            // Renders the caption with System.Drawing into a bitmap the size of the requested
            // button, encodes it as PNG in memory and loads that as a texture, so glyphs the
            // sprite font lacks can still be shown.
            MemoryStream TempStream = new MemoryStream(256);

            System.Drawing.Font MyFont = new System.Drawing.Font("Arial Unicode MS", 14, System.Drawing.FontStyle.Regular);

            // Text wider or taller than size_x by size_y is cut off at the bitmap edge, since the
            // bitmap is not enlarged.
            System.Drawing.Bitmap Dummybitmap = new System.Drawing.Bitmap((int)size_x, (int)size_y);
            System.Drawing.Graphics DummyGfxCalcSize = System.Drawing.Graphics.FromImage(Dummybitmap);

            DummyGfxCalcSize.DrawString(Text, MyFont, System.Drawing.Brushes.Black, 0, 0, System.Drawing.StringFormat.GenericTypographic);
            // The measured size, not the bitmap size, is what PaintLabelAsButton uses for fitting
            // and centring.
            TextSize = DummyGfxCalcSize.MeasureString(Text, MyFont);

            Dummybitmap.Save(TempStream, System.Drawing.Imaging.ImageFormat.Png);
            // Save leaves the stream at its end, so it must be rewound before Texture2D.FromStream
            // reads it.
            TempStream.Position = 0;

            Texture2D ret = Texture2D.FromStream(graphicsdevice, TempStream);
            // The texture has been created from the PNG bytes by now, so the GDI objects and the
            // stream can be released.
            Dummybitmap.Dispose();
            DummyGfxCalcSize.Dispose();
            MyFont.Dispose();
            TempStream.Dispose();

            return ret;
        }
        /// <summary>
        /// Toggles the focus frame at runtime; it takes effect on the next Draw without any
        /// relayout.
        /// </summary>
        public bool Frame { get { return frame; }  set { frame = value; } }
        /// <summary>
        /// Write-only; the new state shows in the edge colours from the next Update on.
        /// </summary>
        public bool Pressed { set { pressed = value; } }
    }

    }
