/*
 * Joins the command-line arguments back into one space-separated string and runs the Lauf game
 * with it. Any exception, including the one for no arguments, ends up in a Windows message box,
 * with the arrow cursor restored first so the box can be clicked.
 */
namespace XNAlauf
{
    using System;
    using System.Runtime.InteropServices;
    using System.Text;
    using Microsoft.Xna.Framework.Input;

    internal static class Program
    {
        [DllImport("user32.dll", CharSet=CharSet.Auto)]
        public static extern uint MessageBox(IntPtr hWnd, String text, String caption, uint type);

        private static void Main(string[] args)
        {
           
            try
            {
                if (args.Length == 0)
                    throw new Exception("no parameters found.");

                // Example: arguments "a" and "b c" give args[0] = "a" + " b c" = "a b c", the one
                // string Lauf's constructor takes.
                for (int a=1 ; a<args.Length ; a++)
                    args[0] += (" " + args[a]);

                // Lauf's constructor reads code page 850, which .NET offers only through this
                // provider.
                Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

                using (Lauf game = new Lauf(args[0]))
                {
                    game.Run();

                }
            }
            catch (Exception e)
            {
                Mouse.SetCursor(MouseCursor.Arrow);   
                MessageBox((IntPtr)0, e.ToString(), "An Error Occured!", 0x01);
            }   
        }
    }
}
