/*
 * Draws a single-line text box as an XNA game component. The box has a filled background, a
 * bevelled border two lines thick and the current text with a blinking cursor glyph. Initialize
 * sets the text and the corner coordinates. LoadContent, run by the base Initialize, then loads
 * the font, derives a text scale from the box height and builds the border lines through
 * PaintEditField. Each Update recolours the border from the pressed flag and decides whether
 * another character still fits, exposed as addCharacter; Draw then paints everything. With isasian
 * set, the text is rasterised through System.Drawing into a texture that is rebuilt whenever it
 * differs from the text last drawn; otherwise a SpriteFont draws it directly.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using BasicPrimitiveRendering;

using System.Drawing;
using System.IO;
using Color = Microsoft.Xna.Framework.Color;
using Rectangle = Microsoft.Xna.Framework.Rectangle;

namespace garralor
{
    public class EditField : Microsoft.Xna.Framework.DrawableGameComponent
	{
	    #region Fields
        SpriteBatch spriteBatch;
        Microsoft.Xna.Framework.Graphics.SpriteFont font;
		Microsoft.Xna.Framework.Graphics.Texture2D HintergrundTexture;
		/// <summary>
		/// Top-left point for the text, set by PaintEditField to the left edge shifted right by
		/// scale times border.
		/// </summary>
		Microsoft.Xna.Framework.Vector2 _position; 
		int x_start, y_start;
		float size_x, size_y, border;
		
	    /// <summary>
	    /// pressed only selects the border colours; isasian chooses the System.Drawing texture path
	    /// over the SpriteFont path.
	    /// </summary>
	    private bool pressed, isasian;
		public string text {get; set;}
	    /// <summary>
	    /// oldtext holds the text last drawn as a texture; starting as a space makes it differ from
	    /// the initial cursor-only text, so the first Update builds a texture.
	    /// </summary>
	    private string pathtofont = "", oldtext=" ";
	    private float scale = 1.0f;
	    Rectangle rect;
	    GraphicsDevice graphicsdevice;
	    /// <summary>
	    /// Size of the last string measured by RenderText with the System.Drawing font; it stays
	    /// zero until the first texture is built.
	    /// </summary>
	    SizeF TextSize;
	    Texture2D texture;
	    Color colorLabelbtnR1, colorLabelbtnR2, colorLabelbtnR3, colorLabelbtnR4;
	    Color colorLabelbtnR5, colorLabelbtnR6, colorLabelbtnR7, colorLabelbtnR8;
	    /// <summary>
	    /// Glyph kept at the end of the text and blinked in Draw; the constructor sets it by
	    /// parsing a hexadecimal string.
	    /// </summary>
	    char cursor ;
	    string cursortext;
	    bool typingallowed;
	    /// <summary>
	    /// Corners of the box: i1,j1 top-left and i2,j2 bottom-right, which PaintEditField may push
	    /// outward to fit the text.
	    /// </summary>
	    int i1, i2, j1, j2;
	    bool bgcolor, bUseSprite;
		#endregion
		
		#region Primitives
		/// <summary>
		/// One line per border edge: R1/R2 outer and inner left, R3/R4 outer and inner top, R5/R6
		/// inner and outer bottom, R7/R8 inner and outer right.
		/// </summary>
		BasicPrimitives Labelbtn, LabelbtnR1, LabelbtnR2, LabelbtnR3, LabelbtnR4, LabelbtnR5, LabelbtnR6, LabelbtnR7, LabelbtnR8;
		#endregion
		
		
		#region Initializations
		/// <summary>
		/// Creates an EditField object
		/// </summary>
	    /// <param name="game">this</param>
		/// <param name="pathtofont">path name of font with which to display the text as string. if empty, default font.</param>
		/// <param name="ia">x position of upper left corner in pixel</param>
		/// <param name="ja">y position of upper left corner in pixel</param>
		/// <param name="ba">x size</param>
		/// <param name="ca">y size</param>
		/// <param name="r">thickness of surrounding border</param>
		/// <param name="isasian">sets if Asian font (default=true)</param>
        public EditField(Game game, string pathtofont, int ia, int ja, float ba, float ca, float r, bool isasian = true)
           : base(game)
        {
            this.pathtofont = pathtofont;
		    this.x_start = ia;
		    this.y_start = ja;
		    this.size_x = ba;
		    this.size_y = ca;
		    this.border = r;
		    this.isasian = isasian;
			
			this.graphicsdevice = game.GraphicsDevice;
			   
			// rect starts at the requested size; PaintEditField replaces it if the box grows.
			this.rect = new Rectangle(x_start, y_start, (int)size_x, (int)size_y);
		    // Convert.ToInt32 with base 16 accepts the 0x prefix, so the string is read as a
		    // hexadecimal code and turned into a single char.
		    cursor = Convert.ToChar(Convert.ToInt32("0xF00B", 16));
        }
		
		/// <summary>
		/// Write-only; the new value takes effect on the next Update, which recolours the border.
		/// </summary>
		public bool Pressed
		{
		    set{
		      pressed = value;
		    }
		}
		public Rectangle Rect
		{
		    get { return rect; }
		}
		/// <summary>
		/// True while one more character still fits inside the box, as decided by the last Update.
		/// </summary>
		public bool addCharacter
		{
		    get { return typingallowed; }
		}

        public override void Initialize()
        {
		   // Text begins as just the cursor glyph, so an empty box still shows where typing
		   // starts.
		   text = cursor.ToString();
		   typingallowed = true;
          i1 = x_start; j1 = y_start; i2 = x_start + (int) size_x; j2 = y_start + (int) size_y;
          // The base Initialize triggers LoadContent, which reads text and the corner fields
          // through PaintEditField, so they must be set before this call.
          base.Initialize();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(Game.GraphicsDevice);
		    HintergrundTexture = this.Game.Content.Load<Texture2D>(".\\Hintergrundrect");
		    if((pathtofont) == ""){ font = this.Game.Content.Load<SpriteFont>(".\\ButtonFont"); } else { font = this.Game.Content.Load<SpriteFont>(pathtofont); }
		    // Scale fits one font line into the height left after the top and bottom border:
		    // size_y 40, border 4 and LineSpacing 16 give (40 - 8) / 16 = 2.
		    scale = (size_y - 2 * border) / font.LineSpacing;
			
		    // Must run after scale is known, since it sizes the box from the scaled text and
		    // creates the border primitives that Update and Draw use.
		    PaintEditField(x_start, y_start, size_x, size_y, border, text);
        }

        protected override void UnloadContent()
        {
		}
		#endregion

        #region Updates 
        public override void Update(GameTime gameTime)
        {
		    // Unpressed, the left and top lines get the light colours and the bottom and right
		    // lines the dark ones; pressed inverts this, so the box looks sunken.
		    colorLabelbtnR1 = !pressed ? new Color(255, 255, 255) : new Color(157, 157, 161);
		    colorLabelbtnR2 = !pressed ? new Color(241,239,226) : new Color(0, 0, 0);
		    colorLabelbtnR3 = !pressed ? new Color(255, 255, 255) : new Color(157, 157, 161);
		    colorLabelbtnR4 = !pressed ? new Color(241,239,226) : new Color(0, 0, 0);
		    colorLabelbtnR5 = !pressed ? new Color(157, 157, 161) : new Color(255, 255, 255);
		    colorLabelbtnR6 = !pressed ? new Color(0, 0, 0) : new Color(241,239,226);
		    colorLabelbtnR7 = !pressed ? new Color(157, 157, 161) : new Color(255, 255, 255);
		    colorLabelbtnR8 = !pressed ? new Color(0, 0, 0) : new Color(241,239,226);
			
		   
		    if(!bUseSprite)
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
		   if(isasian) {
		    // In this mode the cursor glyph is part of text itself, so it is stripped when the box
		    // is full and appended again once typing is allowed.
		    if(!typingallowed) { text = text.TrimEnd(cursor); }
			else if(!text.EndsWith(cursor.ToString()))
			{
			    text += cursor;
			}
		   // Rebuilding only when text differs from what Draw last showed keeps RenderText off
		   // most frames; the old texture is disposed before it is replaced.
		   if(oldtext != text)
		   {
		     if(texture != null) texture.Dispose();
		     texture = RenderText(text);
		   }
		     // TextSize is scaled like the drawn texture and compared with the width less a scaled
		     // border on each side.
		     if( (scale * TextSize.Width) < (size_x - 2 * scale * border))
		     {
		       typingallowed = true;
		     }
		     else
		     {
		       typingallowed = false;
		     }
		       
		   }
		   else
		   {
		     // Measures the text plus one cursor glyph: scale 2, border 4 and size_x 200 give a
		     // limit of 184, so a string measuring 90 (180 scaled) still allows typing and one
		     // measuring 92 (184) does not.
		     if( scale * font.MeasureString(text + cursor.ToString()).X < (size_x - 2 * scale * border))
		     {
		       typingallowed = true;
		     }
		     else
		     {
		       typingallowed = false;
		     }
		   }
		base.Update(gameTime);
		}
		#endregion


 
        #region Draws
        public override void Draw(GameTime gameTime)
        {
		   // The cursor blinks in 400 ms phases: at 1000 ms, 1000/400 truncates to 2, which is
		   // even, so a space is drawn; at 1300 ms the phase is 3 and the glyph shows. A full box
		   // shows no cursor.
		   if(!typingallowed)
		   {
		     cursortext = "";
		   }
		   else if((int)(gameTime.TotalGameTime.TotalMilliseconds/400) % 2 == 0)
		   {
		     cursortext = " ";
		   }
		   else
		   {
		     cursortext = cursor + "";
		   }
            spriteBatch.Begin();
		   // The background fills the current corner box, which may be larger than the requested
		   // size.
		   spriteBatch.Draw(HintergrundTexture,new Rectangle(i1,j1,i2-i1,j2-j1),
		  bgcolor ? new Color(192,192,192) : new Color(224, 223, 227));
		  
		   // The sprite path draws each border line as a one-pixel-wide rectangle stretched from
		   // the background texture, tinted with the colours set in Update.
		   if(bUseSprite)
		   {
		     int c=1;
		     spriteBatch.Draw(HintergrundTexture,new Rectangle(i1,j1,1,j2-j1-c), colorLabelbtnR1);
		     spriteBatch.Draw(HintergrundTexture,new Rectangle(i1+c,j1,1,j2-j1-2*c), colorLabelbtnR2);
		     spriteBatch.Draw(HintergrundTexture,new Rectangle(i1,j1,i2-i1,1), colorLabelbtnR3);
		     spriteBatch.Draw(HintergrundTexture,new Rectangle(i1+c,j2+c,i2-i1,1), colorLabelbtnR4);
		     spriteBatch.Draw(HintergrundTexture,new Rectangle(i1+c,j1+(j2-j1)-c,i2-i1,1), colorLabelbtnR5);
		     spriteBatch.Draw(HintergrundTexture,new Rectangle(i1,j1+(j2-j1),i2-i1,1), colorLabelbtnR6);
		     spriteBatch.Draw(HintergrundTexture,new Rectangle(i1+(i2-i1)-c,j1-c,1,j2-j1-c),colorLabelbtnR7);
		     spriteBatch.Draw(HintergrundTexture,new Rectangle(i1+(i2-i1),j1,1,j2-j1), colorLabelbtnR8);
		   }
		   else
		   {
		     RenderLabelbtn();
		   }
		if(isasian) {
		if(text != "") {
		  // Only the top-left size_x by size_y part of the texture is used, scaled by the same
		  // factor as the SpriteFont text and moved down by one scaled border.
		  spriteBatch.Draw(texture, new Vector2(_position.X, _position.Y+scale * border), new Rectangle(0,0,(int) size_x, (int) size_y), 
		  Color.White, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
		  // Recording the drawn text here lets the next Update tell whether the texture is stale.
		  oldtext = text;
		  }
		 else spriteBatch.DrawString(font, cursortext, new Vector2(_position.X, _position.Y), Color.Black, 0, Vector2.Zero, 
		  scale, SpriteEffects.None, 0);
		  }
		  else spriteBatch.DrawString(font, text+cursortext, _position, Color.Black, 0, Vector2.Zero, 
		                                                                       scale, SpriteEffects.None, 0);
        
		
			spriteBatch.End();
        }
		#endregion
		
		
		#region Paint Functions
		private void PaintEditField(int ia, int ja, float ba, float ca, float r, string rendertext)
		{
		   float textsizex, textsizey;
		   if(isasian)
		   {
		     // When called from LoadContent, TextSize is still zero in this mode, so the box is
		     // not grown for the texture text.
		     textsizex = scale * TextSize.Width;
		     textsizey = scale * TextSize.Height;
		   }
		   else
		   { 
		     textsizex = scale * font.MeasureString(text).X;
		     textsizey = scale * font.MeasureString(text).Y;
		   }
		   // Grow the box if the scaled text plus a border on both sides would overflow: i1 10, i2
		   // 150, text 180 wide and r 4 give i2 = 10 + 188 = 198.
		   if(i2-i1  < textsizex + 2*r) i2 = i1 + (int) (textsizex + 2*r);
		   if(j2-j1  < textsizey + 2*r) j2 = j1 + (int) (textsizey + 2*r);
		   rect = new Rectangle(i1, j1, i2 - i1, j2 - j1);
		   // Text starts one scaled border to the right of the left edge, at the top of the box.
		   _position = new Vector2(i1 + scale*border, j1);
		   
		   // c is the one-pixel inset of the inner border lines from the outer ones.
		   int c = 1;
		     if(!bUseSprite)
		     {
		       Labelbtn = new BasicPrimitives(GraphicsDevice, spriteBatch);
		       LabelbtnR1 = new BasicPrimitives(GraphicsDevice, spriteBatch);
		       LabelbtnR2 = new BasicPrimitives(GraphicsDevice, spriteBatch);
		       LabelbtnR3 = new BasicPrimitives(GraphicsDevice, spriteBatch);
		       LabelbtnR4 = new BasicPrimitives(GraphicsDevice, spriteBatch);
		       LabelbtnR5 = new BasicPrimitives(GraphicsDevice, spriteBatch);
		       LabelbtnR6 = new BasicPrimitives(GraphicsDevice, spriteBatch);
		       LabelbtnR7 = new BasicPrimitives(GraphicsDevice, spriteBatch);
		       LabelbtnR8 = new BasicPrimitives(GraphicsDevice, spriteBatch);
		       LabelbtnR1.AddVector(new Vector2(i1,j1));
		       LabelbtnR1.AddVector(new Vector2(i1,j2-c));
		       LabelbtnR1.Colour = !pressed ? new Color(255, 255, 255) : new Color(157, 157, 161);
		       LabelbtnR2.AddVector(new Vector2(i1+c,j1));
		       LabelbtnR2.AddVector(new Vector2(i1+c,j2-2*c));
		       LabelbtnR2.Colour = !pressed ? new Color(241,239,226) : new Color(0, 0, 0);
		       LabelbtnR3.AddVector(new Vector2(i1,j1));
		       LabelbtnR3.AddVector(new Vector2(i2,j1));
		       LabelbtnR3.Colour = !pressed ? new Color(255, 255, 255) : new Color(157, 157, 161);
		       LabelbtnR4.AddVector(new Vector2(i1+c,j1+c));
		       LabelbtnR4.AddVector(new Vector2(i2,j1+c));
		       LabelbtnR4.Colour = !pressed ? new Color(241,239,226) : new Color(0, 0, 0);
		       LabelbtnR5.AddVector(new Vector2(i1+c,j2-c));
		       LabelbtnR5.AddVector(new Vector2(i2,j2-c));
		       LabelbtnR5.Colour = !pressed ? new Color(157, 157, 161) : new Color(255, 255, 255);
		       LabelbtnR6.AddVector(new Vector2(i1,j2));
		       LabelbtnR6.AddVector(new Vector2(i2,j2));
		       LabelbtnR6.Colour = !pressed ? new Color(0, 0, 0) : new Color(241,239,226);
		       LabelbtnR7.AddVector(new Vector2(i2-c,j1+c));
		       LabelbtnR7.AddVector(new Vector2(i2-c,j2-c));
		       LabelbtnR7.Colour = !pressed ? new Color(157, 157, 161) : new Color(255, 255, 255);
		       LabelbtnR8.AddVector(new Vector2(i2,j1));
		       LabelbtnR8.AddVector(new Vector2(i2,j2));
		       LabelbtnR8.Colour = !pressed ? new Color(0, 0, 0) : new Color(241,239,226);
		     }
		}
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
		}
		#endregion
		
		
   
		#region Texture from string
	    /// <summary>
	    /// Rasterises the string with a fixed 14-point System.Drawing font into a bitmap of the box
	    /// size, so text past it is clipped. It stores the measured size in TextSize and turns the
	    /// bitmap into a texture by encoding it as PNG in memory.
	    /// </summary>
	    Texture2D RenderText(string Text){
			MemoryStream str1 = new MemoryStream(256);
            
            Font Font1 = new System.Drawing.Font("Arial Unicode MS",14,FontStyle.Regular);
            Bitmap bit1 = new Bitmap((int) size_x, (int) size_y);
            Graphics Graph1 = Graphics.FromImage(bit1);
            Graph1.DrawString(Text,Font1,Brushes.Black,0,0,StringFormat.GenericTypographic);
            TextSize = Graph1.MeasureString(Text, Font1);

            bit1.Save(str1, System.Drawing.Imaging.ImageFormat.Png);
            // Saving leaves the stream at its end; rewinding lets Texture2D.FromStream read the
            // PNG from the start.
            str1.Position = 0;
            Texture2D result = Texture2D.FromStream(this.graphicsdevice, str1);
			// The GDI objects and the stream are released here; the returned texture belongs to
			// the caller, which disposes it in Update before replacing it.
			bit1.Dispose();
			Graph1.Dispose();
			Font1.Dispose();
			str1.Dispose();
            return result;
        }
		#endregion
	}

}
