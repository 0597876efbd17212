/*
 * Writes the outcome of a run to a comma-separated results file. A caller fills the write-only
 * properties and then calls Initialize(bool), which writes the file at once, so every value must
 * be set before that call. The flag picks one of two layouts. The full record is a "g" line, an
 * "e" line with the cancel count, and a line with the interval strings. The short record is a "c"
 * line followed by the same interval line. Update reports Result until the write has finished and
 * Nothing after it, while drawing and content loading do nothing.
 */
using System.Globalization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.IO;
using System.Text;

namespace Akkord
{
    class Result : IGameState
    {
        #region Variablen
        // Strings
        string strFilename;
        string strKkv;
        string strAdp;
        string strEW; // right items per interval, comma separated
        string strEWT; // wrong items per interval, comma separated

        // Sonstige
        float aw;
        float awh1;
        float awh2;
        double ts;
        double tk;
        float z1;
        float z2;
        float z3;
        float z4;
        int nr;
        int fe;
        int feh1;
        int help;
        int n;
        int nn;
        int ncancel;
        int vty;
        int iss;
        int kabot;
        int kused;
        int kfb;
        int kart;
        int kgw;
        int kadap;

        long v1;
        long v2;
        long v3;
        long v4;

        /// <summary>
        /// True selects UTF-16 (Encoding.Unicode), which StreamWriter starts with a byte-order
        /// mark. False selects ASCII, where any non-ASCII character in strKkv or the interval
        /// strings is written as '?'.
        /// </summary>
        bool bUnicode;
        bool bProbe;
        /// <summary>
        /// Set only as the last step of either writer, so it stays false if opening or writing the
        /// file throws. Update reads it to leave this state.
        /// </summary>
        bool geschrieben;
        /// <summary>
        /// Holds the flag passed to Initialize(bool).
        /// </summary>
        bool abgebrochen;
        #endregion
        #region public Felder
        /// <summary>
        /// Path of the output file. An existing file at that path is overwritten, not appended to.
        /// </summary>
        public string StrFilename
        {
            set { strFilename = value; }
        }
        public bool IsUnicode
        {
            set { bUnicode = value; }
        }
        public string StrKkv
        {
            set { strKkv = value; }
        }
        public string StrAdp
        {
            set { strAdp = value; }
        }
        public string StrEW
        {
            set { strEW = value; }
        }
        public string StrEWT
        {
            set { strEWT = value; }
        }
        public float Aw
        {
            set { aw = value; }
        }
        public float Awh1
        {
            set { awh1 = value; }
        }
        public float Awh2
        {
            set { awh2 = value; }
        }
        public double Ts
        {
            set { ts = value; }
        }
        public double Tk
        {
            set { tk = value; }
        }
        public int Help
        {
            set { help = value; }
        }
        public int Nr
        {
            set { nr = value; }
        }
        public int Fe
        {
            set { fe = value; }
        }
        public int Feh1
        {
            set { feh1 = value; }
        }
        public float Z1
        {
            set { z1 = value; }
        }
        public float Z2
        {
            set { z2 = value; }
        }
        public float Z3
        {
            set { z3 = value; }
        }
        public float Z4
        {
            set { z4 = value; }
        }
        public long V1
        {
            set { v1 = value; }
        }
        public long V2
        {
            set { v2 = value; }
        }
        public long V3
        {
            set { v3 = value; }
        }
        public long V4
        {
            set { v4 = value; }
        }
        public int N
        {
            set { n = value; }
        }
        public int Ncancel
        {
            set { ncancel = value; }
        }
        public int Vty
        {
            set { vty = value; }
        }
        public int Iss
        {
            set { iss = value; }
        }
        public bool BProbe
        {
            set { bProbe = value; }
        }
        public int Kabot
        {
            set { kabot = value; }
        }
        public int Kused
        {
            set { kused = value; }
        }
        public int Kfb
        {
            set { kfb = value; }
        }
        public int Kart
        {
            set { kart = value; }
        }
        public int Kgw
        {
            set { kgw = value; }
        }
        public int Kadap
        {
            set { kadap = value; }
        }
        public int NN
        {
            set { nn = value; }
        }
        #endregion

        garralor.CommonFunctions cf = new garralor.CommonFunctions();

        public Result()
        {}

        /// <summary>
        /// Does nothing, so the results file is written only through the bool overload.
        /// </summary>
        public void Initialize()
        {}

        /// <summary>
        /// Does the whole job of this state: it resets the mouse cursor, then writes the file
        /// synchronously on the calling thread. If abbruch is true it writes the short cancel
        /// record, otherwise the full record.
        /// </summary>
        public void Initialize(bool abbruch)
        {
            Mouse.SetCursor(MouseCursor.Arrow);
            abgebrochen = abbruch;
            if (abgebrochen)
                WriteRdatCancel();
            else
                WriteRdatOK();
        }
        /// <summary>
        /// Returns Result, keeping this state active, until a writer has set geschrieben. From then
        /// on it returns Nothing.
        /// </summary>
        public EGameState Update(GameTime gameTime)
        {
            if (geschrieben) return EGameState.Nothing;
            return EGameState.Result;
        }
        public void Draw(GameTime gameTime)
        {}

        /// <summary>
        /// Empties the game's whole Components collection.
        /// </summary>
        public void Unload(Akkord akkord)
        {
            akkord.Components.Clear();
        }

        public void Dispose()
        {}

        public void LoadContent(ContentManager content, GraphicsDevice graphicsdevice)
        {}
        /// <summary>
        /// Fields are positional, so reordering or inserting one shifts every later column for
        /// whatever reads the file. Floats and doubles use "f6" with the invariant culture, so aw =
        /// 0.5 is written as 0.500000 with a dot in any locale. Integers and longs use "d", so nr =
        /// 12 gives 12.
        /// </summary>
        private void WriteRdatOK()
        {
            Encoding enc;
            if (bUnicode) enc = Encoding.Unicode; else enc = Encoding.ASCII;
            TextWriter writer = new StreamWriter(strFilename, false, enc);
            NumberFormatInfo formatInfo = CultureInfo.InvariantCulture.NumberFormat;
            writer.Write("\"{0}\",", "g");
            writer.Write(aw.ToString("f6", formatInfo) + ",");
            writer.Write(awh1.ToString("f6", formatInfo) + ",");
            writer.Write(awh2.ToString("f6", formatInfo) + ",");
            writer.Write(ts.ToString("f6", formatInfo) + ",");
            writer.Write(tk.ToString("f6", formatInfo) + ",");
            writer.Write(nr.ToString("d", formatInfo) + ",");
            writer.Write(fe.ToString("d", formatInfo) + ",");
            writer.Write(feh1.ToString("d", formatInfo) + ",");
            writer.Write(help.ToString("d", formatInfo) + ",");
            writer.Write(v1.ToString("d", formatInfo) + ",");
            writer.Write(v2.ToString("d", formatInfo) + ",");
            writer.Write(v3.ToString("d", formatInfo) + ",");
            writer.Write(z1.ToString("f6", formatInfo) + ",");
            writer.Write(z2.ToString("f6", formatInfo) + ",");
            writer.Write(z3.ToString("f6", formatInfo) + ",");
            writer.Write(n.ToString("d", formatInfo) + ",");
            writer.Write(vty.ToString("d", formatInfo) + ",");
            // strKkv is written between double quotes exactly as stored, and a null value gives an
            // empty quoted field.
            writer.Write("\"" + strKkv + "\"" + ",");
            writer.Write(iss.ToString("d", formatInfo) + ",");
            // A fixed empty quoted field holds the column between iss and kabot in place.
            writer.Write("\"\"" + ",");
            writer.Write(kabot.ToString("d", formatInfo) + ",");
            writer.Write(kused.ToString("d", formatInfo) + ",");
            writer.Write(kfb.ToString("d", formatInfo) + ",");
            writer.Write(kart.ToString("d", formatInfo) + ",");
            writer.Write(kgw.ToString("d", formatInfo) + ",");
            writer.Write(kadap.ToString("d", formatInfo) + ",");
            // v4 and z4 come last, after the k values rather than next to v1–v3 and z1–z3. The
            // line holds 29 fields with no trailing comma.
            writer.Write(v4.ToString("d", formatInfo) + ",");
            writer.Write(z4.ToString("f6", formatInfo));
            writer.WriteLine("");
            // The second line holds the label e and the cancel count, so ncancel = 2 gives "e",2.
            writer.Write("\"{0}\",{1:d}", "e", ncancel);
            writer.WriteLine("");
            // Both interval strings go out unquoted and with no separator between them. Any
            // delimiters must already be inside the strings.
            writer.Write(strEW);
            writer.Write(strEWT);
            writer.WriteLine("");
            writer.Flush();
            // Close releases the file handle, and geschrieben is set only after that succeeds.
            writer.Close();
            geschrieben = true;
        }
        /// <summary>
        /// Writes the short record for a cancelled run: a "c" line with ncancel, vty, quoted
        /// strKkv, kart, kabot and kused. That line has seven fields, with kart ahead of kabot,
        /// unlike the full record. The same interval line as in WriteRdatOK follows, and numbers
        /// use the same invariant "d" formatting.
        /// </summary>
        private void WriteRdatCancel()
        {
            Encoding enc;
            if (bUnicode) enc = Encoding.Unicode; else enc = Encoding.ASCII;
            TextWriter writer = new StreamWriter(strFilename, false, enc);
            NumberFormatInfo formatInfo = CultureInfo.InvariantCulture.NumberFormat;
            writer.Write("\"{0}\",", "c");
            writer.Write(ncancel.ToString("d",formatInfo) + ",");
            writer.Write(vty.ToString("d", formatInfo) + ",");
            writer.Write("\"" + strKkv + "\"" + ",");
            writer.Write(kart.ToString("d", formatInfo) + ",");
            writer.Write(kabot.ToString("d", formatInfo) + ",");
            writer.Write(kused.ToString("d", formatInfo));
            writer.WriteLine("");
            writer.Write(strEW);
            writer.Write(strEWT);
            writer.WriteLine("");
            writer.Flush();
            writer.Close();
            geschrieben = true;
        }
    }
}
