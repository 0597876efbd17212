// プログラムのエントリポイント
using System;
using System.Runtime.InteropServices;

namespace SpringBall
{
#if WINDOWS
    static class Program
    {
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern UInt32 MessageBox(IntPtr hWnd, String text, String caption, UInt32 type);

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
#if DEBUG
            CPLog.get().enableDebugText(true);
#endif

            try
            {
                if (args.Length <= 0)
                {
                    throw new Exception("no parameters found.");
                }

                //コマンドライン引数を足しあわす(' '区切りの文字列を作る)
                for (int i = 1; i < args.Length; i++)
                {
                    args[0] += " " + args[i];

                }


                System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
                using (Ball game = new Ball(args[0]))
                {
                    game.Run();
                }



            }
            catch (Exception ex)
            {

                MessageBox(new IntPtr(0),
                            ex.ToString(),
                            "An Error Occured!", 0);

            }
        }

    }
#endif
}
