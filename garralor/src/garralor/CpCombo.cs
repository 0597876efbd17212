/*
 * Implements a drop-down list as an XNA drawable game component: a square arrow button at the
 * given origin with a text box to its left, and, when opened, a column of entries stacked above
 * the text box. The constructor stores geometry and the entry array. LoadContent loads the font,
 * sizes the text box and entry rectangles from the measured text, and builds the outline
 * primitives. Update polls the mouse each frame to open, close and select, and Draw paints from
 * the state Update left. Update sets colours on the primitives, so LoadContent must have run
 * before it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using BasicPrimitiveRendering;
using Triangulator;

namespace garralor
{
	/// <summary>
	/// This is a game component that implements IUpdateable.
	/// </summary>
	public class CpCombo : Microsoft.Xna.Framework.DrawableGameComponent
	{
		
		// internal variables
		private SpriteBatch spriteBatch;
		private SpriteFont font;
		private string pathtofont;
		private int x_start;
		private int y_start;
		private float size;
		private float txtsize;
		private float thickness;
		/// <summary>
		/// Chooses between drawing the frames as one-pixel texture strips in Draw and drawing them
		/// as BasicPrimitives outlines; it starts false and this class never assigns it, so
		/// PaintCombo and RenderCombo do the drawing.
		/// </summary>
		private bool bUseSprite = false;
		private MouseState mouseState;
		private int mouse_x;
		private int mouse_y;
		private bool istouch;
		private Rectangle comborect;
		/// <summary>
		/// One hit and draw rectangle per entry, filled in LoadContent; entry i sits txtcount - i
		/// rows above the button's top edge.
		/// </summary>
		private Rectangle[] combotxtrect;
		/// <summary>
		/// Replaced by the constructor's array, which is kept by reference, so later changes to the
		/// caller's array change the displayed entries.
		/// </summary>
		private string[] combotext = new string[20];
		private Texture2D Hintergrundtexture;
		private Color colorComboR1, colorComboR2, colorComboR3, colorComboR4, colorComboR5,
			colorComboR6, colorComboR7, colorComboR8;
		private Color colorCombotxtR1, colorCombotxtR2, colorCombotxtR3, colorCombotxtR4, colorCombotxtR5,
			colorCombotxtR6, colorCombotxtR7, colorCombotxtR8;
		private bool clicked, pressed;
		/// <summary>
		/// i1, j1, i2 and j2 are scratch corners for PaintCombo, first for the button and then for
		/// the text box. last is the entry index that Update falls back to as the selection.
		/// </summary>
		private int i1, i2, j1, j2, last;
		private float scale;
		private int txtcount;
		private int txtheight;
		private int textlength;
		/// <summary>
		/// Index of the entry under the mouse while the list is open, or -1; Draw highlights it.
		/// </summary>
		private int combomouseover;
		/// <summary>
		/// Selection saved when the list opens and restored when the text box is clicked while the
		/// list is open.
		/// </summary>
		private int cursor;
		/// <summary>
		/// Index of the selected entry, or -1 for none; exposed as Cursor and read by Text and
		/// Draw.
		/// </summary>
		private int combomouseclicked;

		// primitives
		private BasicPrimitives Combo;
		private BasicPrimitives ComboR1;
		private BasicPrimitives ComboR2;
		private BasicPrimitives ComboR3;
		private BasicPrimitives ComboR4;
		private BasicPrimitives ComboR5;
		private BasicPrimitives ComboR6;
		private BasicPrimitives ComboR7;
		private BasicPrimitives ComboR8;
		private BasicPrimitives ComboP1;
		private BasicPrimitives ComboP2;
		private BasicPrimitives Combotxt;
		private BasicPrimitives CombotxtR1;
		private BasicPrimitives CombotxtR2;
		private BasicPrimitives CombotxtR3;
		private BasicPrimitives CombotxtR4;
		private BasicPrimitives CombotxtR5;
		private BasicPrimitives CombotxtR6;
		private BasicPrimitives CombotxtR7;
		private BasicPrimitives CombotxtR8;

		// properties

		public int Cursor
		{
			get{	return combomouseclicked;	}
			set{ combomouseclicked = value; }
		}
		/// <summary>
		/// Empty string when nothing is selected.
		/// </summary>
		public string Text
		{
			get {	if(combomouseclicked>-1)
					 return combotext[combomouseclicked];
					else return "";	}
		}
		public Rectangle rect
		{
			get { return comborect; }
		}
		public bool Pressed
		{
			// Lets outside code open (true) or close (false) the list, or see whether it is open.
			// Update also changes this every frame.
			get { return pressed; }
			set { pressed = value; }
		}
		

		/// <summary>
		/// ia and ja are the button's top-left corner, ba its side length and bb the minimum text
		/// box width; LoadContent may widen the text box to fit the longest entry.
		/// </summary>
		public CpCombo(Game game, string pathtofont, string[] Text, int ia, int ja, float ba, float bb, float thickness=2, bool istouch=false)
			: base(game)
		{
			// set locals
			this.pathtofont = pathtofont;
			x_start = ia;
			y_start = ja;
			size = ba;
			txtsize = bb;
			this.thickness = thickness;
			this.istouch = istouch;
			comborect = new Rectangle(x_start, y_start, (int)size, (int)size);
			txtcount = Text.GetLength(0);
			combotxtrect = new Rectangle[txtcount];
			// Scales text with the display height, taking 480 pixels as half size: a
			// 960-pixel-high display gives 1.0 and a 480-pixel one gives 0.5.
			scale = 0.5f * base.Game.GraphicsDevice.DisplayMode.Height / 480;
			pressed = false;
			textlength = 0;
			combotext = Text;
			combomouseclicked = -1;
			
		}

		/// <summary>
		/// Allows the game component to perform any initialization it needs to before starting
		/// to run.  This is where it can query for any required services and load content.
		/// </summary>
		public override void Initialize()
		{
			last = Cursor;
			base.Initialize();
		}

		protected override void LoadContent()
		{
			spriteBatch = new SpriteBatch(base.Game.GraphicsDevice);
			Hintergrundtexture = base.Game.Content.Load<Texture2D>(@".\Hintergrundrect");
			// An empty font path falls back to the ButtonFont asset.
			if (pathtofont == "")
				font = base.Game.Content.Load<SpriteFont>(@".\ButtonFont");
			else
				font = base.Game.Content.Load<SpriteFont>(pathtofont); 
			

			// calculate max length of Text, length of one line
			for (int i = 0; i < txtcount; i++)
			{
				// Keeps the widest scaled entry plus frame padding. Example: a 100-pixel-wide
				// entry, thickness 2 and scale 0.5 give 52, so a text box narrower than 52 is
				// widened to it.
				if ((font.MeasureString(combotext[i]).X + 2 * thickness) * scale > textlength)
					textlength = (int)(scale * (font.MeasureString(combotext[i]).X + (int)(2*thickness)+1));
			}
			if (txtsize < textlength)
				txtsize = textlength;
			// Row height of one entry; LineSpacing 30 at scale 0.5 gives 16.
			txtheight = (int)(scale * font.LineSpacing + 1);

			// calculate combobutton rects
			for (int i = 0; i < txtcount; i++ )
			{
				// Entries stack upward from the button's top. With three entries, txtheight 20 and
				// y_start 100, the rows start at 41, 61 and 81, and the last one reaches y 100.
				// Each row spans the text box's X range, not the button's.
				combotxtrect[i] = new Rectangle(x_start + 1 - (int)txtsize-(int)thickness,
					y_start - txtheight*(txtcount - i)+1, (int)txtsize - 2, txtheight);
					
			}

			// primitive painting
			if (!bUseSprite)
				PaintCombo(x_start, y_start, size, txtsize, thickness);
		}

		protected override void UnloadContent()
		{
		}


		/// <summary>
		/// Allows the game component to update itself.
		/// </summary>
		/// <param name="gameTime">Provides a snapshot of timing values.</param>
		public override void Update(GameTime gameTime)
		{
			// set color of the colorframes
			colorComboR1 = new Color(0xff, 0xff, 0xff);
			colorComboR2 = new Color(0xf1, 0xef, 0xe2);
			colorComboR3 = new Color(0xff, 0xff, 0xff);
			colorComboR4 = new Color(0xf1, 0xef, 0xe2);
			colorComboR5 = new Color(0x9d, 0x9d, 0xa1);
			colorComboR6 = new Color(0x00, 0x00, 0x00);
			colorComboR7 = new Color(0x9d, 0x9d, 0xa1);
			colorComboR8 = new Color(0x00, 0x00, 0x00);
			colorCombotxtR1 = new Color(0x9d, 0x9d, 0xa1);
			colorCombotxtR2 = new Color(0x00, 0x00, 0x00);
			colorCombotxtR3 = new Color(0x9d, 0x9d, 0xa1);
			colorCombotxtR4 = new Color(0x00, 0x00, 0x00);
			colorCombotxtR5 = new Color(0xff, 0xff, 0xff);
			colorCombotxtR6 = new Color(0xf1, 0xef, 0xe2);
			colorCombotxtR7 = new Color(0xff, 0xff, 0xff);
			colorCombotxtR8 = new Color(0xf1, 0xef, 0xe2);
			// While the list is open, the button's light and dark edges swap so it looks pushed
			// in. The colours are rebuilt from the released set every frame, so pressed alone
			// decides them.
			if (pressed)
			{
				colorComboR1 = new Color(0x9d, 0x9d, 0xa1);
				colorComboR2 = new Color(0x00, 0x00, 0x00);
				colorComboR3 = new Color(0x9d, 0x9d, 0xa1);
				colorComboR4 = new Color(0x00, 0x00, 0x00);
				colorComboR5 = new Color(0xff, 0xff, 0xff);
				colorComboR6 = new Color(0xf1, 0xef, 0xe2);
				colorComboR7 = new Color(0xff, 0xff, 0xff);
				colorComboR8 = new Color(0xf1, 0xef, 0xe2);
			}
			// Needs the primitives that PaintCombo built in LoadContent.
			if (!bUseSprite)
			{
				ComboR1.Colour = colorComboR1;
				ComboR2.Colour = colorComboR2;
				ComboR3.Colour = colorComboR3;
				ComboR4.Colour = colorComboR4;
				ComboR5.Colour = colorComboR5;
				ComboR6.Colour = colorComboR6;
				ComboR7.Colour = colorComboR7;
				ComboR8.Colour = colorComboR8;
				CombotxtR1.Colour = colorCombotxtR1;
				CombotxtR2.Colour = colorCombotxtR2;
				CombotxtR3.Colour = colorCombotxtR3;
				CombotxtR4.Colour = colorCombotxtR4;
				CombotxtR5.Colour = colorCombotxtR5;
				CombotxtR6.Colour = colorCombotxtR6;
				CombotxtR7.Colour = colorCombotxtR7;
				CombotxtR8.Colour = colorCombotxtR8;
			}

			// get mouse position
			mouseState = Mouse.GetState();
			mouse_x = mouseState.X;
			mouse_y = mouseState.Y;

			// mouse clicking; a hidden combo takes no clicks
			if (Visible && ((mouseState.LeftButton == ButtonState.Pressed) || (istouch)))
				clicked = true;
			else clicked = false;

			// clicked follows the mouse button being held, not a new press, and with istouch it is
			// true on every frame the combo is visible. Clicking the arrow button while the list
			// is closed opens it, saves the selection in cursor and clears it to -1. The !pressed
			// test means a held button fires this only once per opening.
			if (comborect.Contains(new Point(mouse_x, mouse_y)) && (clicked) && (!pressed))
			{
				cursor = combomouseclicked;
				pressed = true;
				combomouseclicked = -1;
			}
			// A click on the text box while the list is open closes it and restores the saved
			// selection.
			if (new Rectangle(x_start + 1 - (int)txtsize - (int)thickness, y_start + 1, (int)txtsize - 2, (int)size - 2).Contains(new Point(mouse_x, mouse_y)) && (pressed) && (clicked))
			{
				pressed = false;
				combomouseclicked = cursor;
			}


			// Each entry that isn't hovered in the open list sets the selection back to last, so
			// with at least one entry, the -1 set on opening and the cursor restored on closing
			// are replaced by last within the same frame. A click on a hovered entry selects it,
			// records it in last and closes the list, and later entries then copy that same value
			// from last.
			combomouseover = -1;
			for (int i = 0; i < txtcount; i++)
			{
				if (combotxtrect[i].Contains(new Point(mouse_x, mouse_y)) && (pressed))
				{
					combomouseover = i;
					if (clicked || istouch)
					{
						combomouseclicked = i;
						last = i;
						pressed = false;
					}
				}
				else combomouseclicked = last;

			}


			base.Update(gameTime);
		}

		/// <summary>
		/// Allows the game component to draw itself.
		/// </summary>
		/// <param name="gameTime">Provides a snapshot of timing values.</param>
		public override void Draw(GameTime gameTime)
		{
			// normal combo
			spriteBatch.Begin();
			// The background fills for the button and the text box are drawn first, so the frames
			// and text drawn afterwards sit on top.
			spriteBatch.Draw(Hintergrundtexture, 
				new Rectangle(x_start + 1, y_start + 1, (int)size - 2, (int)size - 2),
				new Color(0xe0, 0xdf, 0xe3));
			spriteBatch.Draw(Hintergrundtexture, 
				new Rectangle(x_start + 1 - (int)txtsize-(int)thickness, y_start + 1, (int)txtsize - 2, (int)size - 2),
				new Color(0xe0, 0xdf, 0xe3));


			//pressed combo
			if (pressed)
			{
				// Open list: each row gets a background, WhiteSmoke for the hovered entry, and its
				// text at the row's top-left, scaled like the rest.
				for (int i = 0; i < txtcount; i++)
				{
					spriteBatch.Draw(Hintergrundtexture,
						combotxtrect[i],
						(combomouseover == i ? Color.WhiteSmoke : new Color(0xe0, 0xdf, 0xe3)));
					spriteBatch.DrawString(font, combotext[i],
						new Vector2(x_start - (int)txtsize, y_start - txtheight * (txtcount - i)),
						Color.Black, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
				}
			}

			// draw combotext
			if (combomouseclicked != -1)
				spriteBatch.DrawString(font, combotext[combomouseclicked],
					new Vector2(x_start + 3 - (int)txtsize - (int)thickness, y_start + 1),
					Color.Black, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
			

			// 3D Design
			if (bUseSprite)
			{
				// Sprite path: two texture strips rotated by pi/4 and 3pi/4 radians from a point a
				// third of the way down the button form the arrow. Eight one-pixel strips per box
				// then draw a double bevelled frame in the colours Update chose.
				float z;
				z = size / 3;
				spriteBatch.Draw(Hintergrundtexture,
					new Vector2(x_start + 2 + size / 2, y_start + 1 + z),
					new Rectangle(0, 0, (int)(z - thickness / 2), (int)thickness), Color.Black, 0.7854f, Vector2.Zero, 1, SpriteEffects.None, 1);
				spriteBatch.Draw(Hintergrundtexture,
					new Vector2(x_start + 2 + size / 2, y_start + 1 + z),
					new Rectangle(0, 0, (int)(z + thickness / 2), (int)thickness), Color.Black, 2.3562f, Vector2.Zero, 1, SpriteEffects.None, 1);
				spriteBatch.Draw(Hintergrundtexture,
					new Rectangle(x_start, y_start, 1, (int)size - 1),
					colorComboR1);
				spriteBatch.Draw(Hintergrundtexture,
					new Rectangle(x_start + 1, y_start, 1, (int)size - 2),
					colorComboR2);
				spriteBatch.Draw(Hintergrundtexture,
					new Rectangle(x_start, y_start, (int)size, 1),
					colorComboR3);
				spriteBatch.Draw(Hintergrundtexture,
					new Rectangle(x_start + 1, y_start + 1, (int)size, 1),
					colorComboR4);
				spriteBatch.Draw(Hintergrundtexture,
					new Rectangle(x_start + 1, y_start + (int)size - 1, (int)size, 1),
					colorComboR5);
				spriteBatch.Draw(Hintergrundtexture,
					new Rectangle(x_start, y_start + (int)size, (int)size + 1, 1),
					colorComboR6);
				spriteBatch.Draw(Hintergrundtexture,
					new Rectangle(x_start + (int)size - 1, y_start + 1, 1, (int)size - 1),
					colorComboR7);
				spriteBatch.Draw(Hintergrundtexture,
					new Rectangle(x_start + (int)size, y_start, 1, (int)size),
					colorComboR8);

				spriteBatch.Draw(Hintergrundtexture,
					new Rectangle((int)(x_start - txtsize - thickness), y_start, 1, (int)size - 1),
					colorCombotxtR1);
				spriteBatch.Draw(Hintergrundtexture,
					new Rectangle((int)(x_start - txtsize - thickness + 1), y_start, 1, (int)size - 2),
					colorCombotxtR2);
				spriteBatch.Draw(Hintergrundtexture,
					new Rectangle((int)(x_start - txtsize - thickness), y_start, (int)txtsize, 1),
					colorCombotxtR3);
				spriteBatch.Draw(Hintergrundtexture,
					new Rectangle((int)(x_start - txtsize - thickness) + 1, y_start + 1, (int)txtsize, 1),
					colorCombotxtR4);
				spriteBatch.Draw(Hintergrundtexture,
					new Rectangle((int)(x_start - txtsize - thickness) + 1, y_start + (int)size - 1, (int)txtsize, 1),
					colorCombotxtR5);
				spriteBatch.Draw(Hintergrundtexture,
					new Rectangle((int)(x_start - txtsize - thickness), y_start + (int)size, (int)txtsize + 1, 1),
					colorCombotxtR6);
				spriteBatch.Draw(Hintergrundtexture,
					new Rectangle((int)(x_start - thickness) - 1, y_start + 1, 1, (int)size - 1),
					colorCombotxtR7);
				spriteBatch.Draw(Hintergrundtexture,
					new Rectangle((int)(x_start - thickness), y_start, 1, (int)size),
					colorCombotxtR8);
			}
			else
				RenderCombo();

			spriteBatch.End();

		}


		/// <summary>
		/// Creates every primitive the primitive path needs, so Update and RenderCombo depend on it
		/// having run from LoadContent. For each box it lays out a filled background square and
		/// eight one-pixel lines, an outer and an inner edge on the left, top, bottom and right,
		/// giving a double bevel.
		/// </summary>
		private void PaintCombo(int ia, int ja, float ba, float bb, float thickness)
		{
			Combo		= new BasicPrimitives(base.GraphicsDevice, spriteBatch);
			ComboR1		= new BasicPrimitives(base.GraphicsDevice, spriteBatch);
			ComboR2		= new BasicPrimitives(base.GraphicsDevice, spriteBatch);
			ComboR3		= new BasicPrimitives(base.GraphicsDevice, spriteBatch);
			ComboR4		= new BasicPrimitives(base.GraphicsDevice, spriteBatch);
			ComboR5		= new BasicPrimitives(base.GraphicsDevice, spriteBatch);
			ComboR6		= new BasicPrimitives(base.GraphicsDevice, spriteBatch);
			ComboR7		= new BasicPrimitives(base.GraphicsDevice, spriteBatch);
			ComboR8		= new BasicPrimitives(base.GraphicsDevice, spriteBatch);
			ComboP1		= new BasicPrimitives(base.GraphicsDevice, spriteBatch);
			ComboP2		= new BasicPrimitives(base.GraphicsDevice, spriteBatch);
			// Button corners: i1, j1 is the top-left and i2, j2 the bottom-right, one side length
			// ba away.
			i1 = ia;
			j1 = ja;
			i2 = ia + (int)ba;
			j2 = ja + (int)ba;
			

			// Combobackground
			Combo.CreateSquare(new Vector2(i1, j1), new Vector2(i2, j2));
			Combo.Depth = 1;
			Combo.CalculateFillInShape(Triangulator.WindingOrder.CounterClockwise);
			Combo.Colour = new Color(0xe0, 0xdf, 0xe3);
			// Comboframes1
			ComboR1.AddVector(new Vector2(i1, j1));
			ComboR1.AddVector(new Vector2(i1, j2 - 1));
			// These first colours depend on pressed at load time; Update overwrites them every
			// frame.
			ComboR1.Colour = (pressed ? new Color(0x9d, 0x9d, 0xa1) : new Color(0xff, 0xff, 0xff));
			ComboR2.AddVector(new Vector2(i1 + 1, j1));
			ComboR2.AddVector(new Vector2(i1 + 1, j2 - 2));
			ComboR2.Colour = (pressed ? new Color(0x00, 0x00, 0x00) : new Color(0xf1, 0xef, 0xe2));
			ComboR3.AddVector(new Vector2(i1, j1));
			ComboR3.AddVector(new Vector2(i2, j1));
			ComboR3.Colour = (pressed ? new Color(0x9d, 0x9d, 0xa1) : new Color(0xff, 0xff, 0xff));
			ComboR4.AddVector(new Vector2(i1 + 1, j1 + 1));
			ComboR4.AddVector(new Vector2(i2, j1 + 1));
			ComboR4.Colour = (pressed ? new Color(0x00, 0x00, 0x00) : new Color(0xf1, 0xef, 0xe2));
			ComboR5.AddVector(new Vector2(i1 + 1, j2 - 1));
			ComboR5.AddVector(new Vector2(i2, j2 - 1));
			ComboR5.Colour = (pressed ? new Color(0xff, 0xff, 0xff) : new Color(0x9d, 0x9d, 0xa1));
			ComboR6.AddVector(new Vector2(i1, j2));
			ComboR6.AddVector(new Vector2(i2 + 1, j2));
			ComboR6.Colour = (pressed ? new Color(0xf1, 0xef, 0xe2) : new Color(0x00, 0x00, 0x00));
			ComboR7.AddVector(new Vector2(i2 - 1, j1 + 1));
			ComboR7.AddVector(new Vector2(i2 - 1, j2 - 1));
			ComboR7.Colour = (pressed ? new Color(0xff, 0xff, 0xff) : new Color(0x9d, 0x9d, 0xa1));
			ComboR8.AddVector(new Vector2(i2, j1));
			ComboR8.AddVector(new Vector2(i2, j2));
			ComboR8.Colour = (pressed ? new Color(0xf1, 0xef, 0xe2) : new Color(0x00, 0x00, 0x00));
			// Comboframes2
			ComboP1.CreateLine(new Vector2(i1 + ba / 2 - 1, j1 + 3 * thickness), new Vector2(i1 - 1 + 3 * thickness, j1 + ba / 2));
			ComboP1.Thickness = thickness;
			ComboP1.Colour = Color.Black;
			ComboP2.CreateLine(new Vector2(i1 + ba / 2 - 1, j1 + 3 * thickness), new Vector2(i2 - 1 - 3 * thickness, j1 + ba / 2));
			ComboP2.Thickness = thickness;
			ComboP2.Colour = Color.Black;
			
			// button text
			Combotxt = new BasicPrimitives(base.GraphicsDevice, spriteBatch);
			CombotxtR1 = new BasicPrimitives(base.GraphicsDevice, spriteBatch);
			CombotxtR2 = new BasicPrimitives(base.GraphicsDevice, spriteBatch);
			CombotxtR3 = new BasicPrimitives(base.GraphicsDevice, spriteBatch);
			CombotxtR4 = new BasicPrimitives(base.GraphicsDevice, spriteBatch);
			CombotxtR5 = new BasicPrimitives(base.GraphicsDevice, spriteBatch);
			CombotxtR6 = new BasicPrimitives(base.GraphicsDevice, spriteBatch);
			CombotxtR7 = new BasicPrimitives(base.GraphicsDevice, spriteBatch);
			CombotxtR8 = new BasicPrimitives(base.GraphicsDevice, spriteBatch);
			// Reuses the corner fields for the text box, which is bb wide and ends thickness
			// pixels left of the button; the button's corners are not read again after this.
			i1 = ia - (int)bb - (int)thickness;
			j1 = ja;
			i2 = ia - (int)thickness;
			j2 = ja + (int)ba;
			// Comboframes1
			Combotxt.CreateSquare(new Vector2(i1, j1), new Vector2(i2, j2));
			Combotxt.Depth = 1;
			Combotxt.CalculateFillInShape(Triangulator.WindingOrder.CounterClockwise);
			Combotxt.Colour = new Color(0xe0, 0xdf, 0xe3);
			CombotxtR1.AddVector(new Vector2(i1, j1));
			CombotxtR1.AddVector(new Vector2(i1, j2 - 1));
			// The text box frame is dark on the top and left and light on the bottom and right, a
			// sunken look that Update keeps by setting the same colours each frame.
			CombotxtR1.Colour = new Color(0x9d, 0x9d, 0xa1);
			CombotxtR2.AddVector(new Vector2(i1 + 1, j1));
			CombotxtR2.AddVector(new Vector2(i1 + 1, j2 - 2));
			CombotxtR2.Colour = new Color(0x00, 0x00, 0x00);
			CombotxtR3.AddVector(new Vector2(i1, j1));
			CombotxtR3.AddVector(new Vector2(i2, j1));
			CombotxtR3.Colour = new Color(0x9d, 0x9d, 0xa1);
			CombotxtR4.AddVector(new Vector2(i1 + 1, j1 + 1));
			CombotxtR4.AddVector(new Vector2(i2, j1 + 1));
			CombotxtR4.Colour = new Color(0x00, 0x00, 0x00);
			CombotxtR5.AddVector(new Vector2(i1 + 1, j2 - 1));
			CombotxtR5.AddVector(new Vector2(i2, j2 - 1));
			CombotxtR5.Colour = new Color(0xff, 0xff, 0xff);
			CombotxtR6.AddVector(new Vector2(i1, j2));
			CombotxtR6.AddVector(new Vector2(i2 + 1, j2));
			CombotxtR6.Colour = new Color(0xf1, 0xef, 0xe2);
			CombotxtR7.AddVector(new Vector2(i2 - 1, j1 + 1));
			CombotxtR7.AddVector(new Vector2(i2 - 1, j2 - 1));
			CombotxtR7.Colour = new Color(0xff, 0xff, 0xff);
			CombotxtR8.AddVector(new Vector2(i2, j1));
			CombotxtR8.AddVector(new Vector2(i2, j2));
			CombotxtR8.Colour = new Color(0xf1, 0xef, 0xe2);
		}

		/// <summary>
		/// Draws the edge lines and arrow strokes with one RenderOutline call each. The filled
		/// squares Combo and Combotxt are not rendered here; Draw paints those areas with the
		/// texture.
		/// </summary>
		private void RenderCombo()
		{
			ComboR1.RenderOutline();
			ComboR2.RenderOutline();
			ComboR3.RenderOutline();
			ComboR4.RenderOutline();
			ComboR5.RenderOutline();
			ComboR6.RenderOutline();
			ComboR7.RenderOutline();
			ComboR8.RenderOutline();
			ComboP1.RenderOutline();
			ComboP2.RenderOutline();
			CombotxtR1.RenderOutline();
			CombotxtR2.RenderOutline();
			CombotxtR3.RenderOutline();
			CombotxtR4.RenderOutline();
			CombotxtR5.RenderOutline();
			CombotxtR6.RenderOutline();
			CombotxtR7.RenderOutline();
			CombotxtR8.RenderOutline();
		}
	}
}
