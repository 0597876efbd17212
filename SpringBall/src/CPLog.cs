namespace SpringBall
{
    /// <summary>
    /// The process's one log; Program.Main switches its debug text on in a Debug build.
    /// </summary>
    class CPLog
    {
        static CPLog log = new CPLog();
        bool debugText;

        public static CPLog get()
        {
            return log;
        }

        public void enableDebugText(bool enable)
        {
            debugText = enable;
        }
    }
}
