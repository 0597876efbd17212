using System;
using Microsoft.Xna.Framework;

namespace EventInput
{
	public class CharacterEventArgs : EventArgs
	{
		public CharacterEventArgs(char character)
		{
			Character = character;
		}

		public char Character { get; private set; }
	}

	public class KeyEventArgs : EventArgs
	{
	}

	public class MouseEventArgs : EventArgs
	{
	}

	/// <summary>
	/// Passes on every character typed into the game window, Backspace (8) included. The window's
	/// TextInput event delivers them already translated by the system's keyboard layout, so
	/// keyboardLayout needs no handling here.
	/// </summary>
	public static class InputSystem
	{
		public static event CharEnteredHandler CharEntered;

		public static void Initialize(GameWindow window, string keyboardLayout)
		{
			// Taken off first, so a second Initialize on the same window passes each character
			// only once.
			window.TextInput -= TextInput;
			window.TextInput += TextInput;
		}

		static void TextInput(object sender, TextInputEventArgs e)
		{
			if (CharEntered != null)
				CharEntered(null, new CharacterEventArgs(e.Character));
		}
	}
}
