/*
 * Declares delegate signatures for character, key and mouse input events, plus enums for a single
 * mouse button and for a combinable set of mouse buttons and modifier keys.
 */
using System;

namespace EventInput
{
	public delegate void CharEnteredHandler(object sender, CharacterEventArgs e);
	public delegate void KeyEventHandler(object sender, KeyEventArgs e);

	#region MouseButton enum

	public enum MouseButton
	{
		None = 0,
		Left = 1,
		Right = 2,
		Middle = 3,
		X1 = 4,
		X2 = 5
	}

	#endregion
	#region MouseEventHandler

	/// <summary>
	/// Each value is a distinct power of two, so values combine with bitwise OR; for example
	/// LButton | Shift gives 5.
	/// </summary>
	[Flags]
	public enum MouseKeys : int
	{
		LButton = 1,
        RButton = 2,
        Shift = 4,
        Control = 8,
        MButton = 16,
        XButton1 = 32,
        XButton2 = 64
	};

	public delegate void MouseEventHandler(object sender, MouseEventArgs e);

	#endregion
}
