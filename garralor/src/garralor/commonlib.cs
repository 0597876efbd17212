/*
 * Helpers and loaders for fixed-layout text files: CVOR settings, PRB texts, GXX, charset,
 * palettes, INSTRU instructions and licence files, plus a fixed-position command line and small
 * number, scaling and key-matching utilities. Each loader class reads its file from its
 * constructor and then exposes the parsed values as properties. CVOR, PRB, GXX, Charset, PAL64 and
 * Instruction show any read error in a Win32 message box and then throw a plain Exception("Exit").
 * CheckCustomer instead wraps the original exception text in the message it throws. All file
 * formats are positional, so the order of the ReadLine calls defines each format.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using System.Runtime.InteropServices;
using System.Globalization;
using Microsoft.Xna.Framework.Input;
using System.Security.Cryptography;

namespace garralor
{
    /// <summary>
    /// Stateless utilities, each independent of the others; MessageBox is the user32 P/Invoke,
    /// declared again in several classes below.
    /// </summary>
    public class CommonFunctions
    {
        #region Win32Api
        #region MESSAGEBOX

        /* Usage: MessageBox(new IntPtr(0), "This is Title", "This is message",  0); */

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern uint MessageBox(IntPtr hWnd, String text, String caption, uint type);

        #endregion MESSAGEBOX
        #endregion Win32Api

        /// <summary>
        /// Reads lines until one starts with exactly nstars '*' characters followed by a different
        /// character, or until a line equals the nstars stars, and leaves the reader just after it.
        /// Example with nstars 3: "***A" stops and returns true, "****x" is passed over, "***"
        /// stops through the loop condition. Returns false once the stream ends before such a line.
        /// </summary>
        public bool Lweg(StreamReader file, int nstars)
        { string str = "";
            string star = "*";
            string allstars = "";
            for (int i = 0; i < nstars; i++) { allstars += star; }
            do
            { if (!file.EndOfStream)
                { str = file.ReadLine(); }
                else { return false; }
                // A line shorter than nstars+1 cannot hold the stars plus a following character,
                // so it is tested only by the loop condition.
                if (str.Length < (nstars + 1))
                { }
                else
                { if (str.StartsWith(allstars) && (str.Substring(nstars, 1) != star)) { break; }
                }
            } while (str != allstars);
            return true;
        }

        /// <summary>
        /// A leading 'B' or 'b' marks binary. The loop stops at i &gt; 0, so the prefix itself is
        /// never read. Example "B101": len 4, i=3 gives 2^0 = 1, i=2 is '0', i=1 gives 2^2 = 4, so
        /// the result is 5. A non-binary character shows a message box and adds nothing, and the
        /// loop goes on. Any other text goes to Convert.ToInt64.
        /// </summary>
        public long fntonum(string strZ)
        { long mwert = 0;
           strZ = strZ.Trim();
            if (strZ.StartsWith("B") || strZ.StartsWith("b"))
            {   long wert;
                int len = strZ.Length;
                for (int i = len - 1; i > 0; --i)
                { if (strZ.Substring(i, 1) == "1")
                    { wert = (long)Math.Pow(2, len - i - 1);
                        mwert += wert; }
                    else 
                    { if (strZ.Substring(i, 1) != "0")
                      { MessageBox(new IntPtr(0), "illegal character in binary number", "error", 0); }
                    }
                }
                return mwert;
            }
            else
            { return Convert.ToInt64(strZ); }
        }

        /// <summary>
        /// Tests one bit by masking. Example: xy 5, xbit 2 gives mask 4, 5 &amp; 4 = 4, which is
        /// non-zero, so the result is true.
        /// </summary>
        public bool fnisbit(int xy, int xbit)
        { int a = 1; a <<= xbit; int xB;
            xB = xy & a;
            if (Convert.ToBoolean(xB))
            { return true; }
            return false;
        }
        /// <summary>
        /// Maps a coordinate given for the reference resolution onto the actual one. Example: 100
        /// with xRes 1920 and refres.X 640 gives 300.
        /// </summary>
        public float xScaleFloat(float wert, int xRes, Vector2 refres)
        { return (wert * xRes / refres.X); }

        public float yScaleFloat(float wert, int yRes, Vector2 refres)
        { return (wert * yRes / refres.Y); }

        /// <summary>
        /// Same as xScaleFloat but rounds to int with halves away from zero. Example: wert 1, xRes
        /// 3, refres.X 2 gives 1.5, which rounds to 2.
        /// </summary>
        public int xScal(int wert, int xRes, Vector2 refres)
        { return (int)Math.Round((float)wert * xRes / refres.X, MidpointRounding.AwayFromZero); }

        public int yScal(int wert, int yRes, Vector2 refres)
        { return (int)Math.Round((float)wert * yRes / refres.Y, MidpointRounding.AwayFromZero); }

        /// <summary>
        /// Matching ignores case. The default "us" gives 858. Codes not listed here, an empty
        /// string included, fall through to 437.
        /// </summary>
        public int getCodepage(string language = "us")
        { if (language.ToUpper() == "US") { return 858; }
            if (language.ToUpper() == "DE") { return 858; }
            if (language.ToUpper() == "NL") { return 858; }
            if (language.ToUpper() == "FR") { return 863; }
            if (language.ToUpper() == "IT") { return 858; }
            if (language.ToUpper() == "ES") { return 860; }
            if (language.ToUpper() == "PT") { return 860; }
            if (language.ToUpper() == "NO") { return 865; }
            if (language.ToUpper() == "RU") { return 866; }
            if (language.ToUpper() == "GR") { return 869; }
            if (language.ToUpper() == "IR") { return 862; }
            if (language.ToUpper() == "PL") { return 852; }
            return 437;
        }

        /// <summary>
        /// Compares the lowercased first character of the button text with the lowercased Keys
        /// name. Digits match both the top-row key ("d1") and the keypad key ("numpad1"). An empty
        /// ButtonText makes Substring(0, 1) throw.
        /// </summary>
        public bool CheckButtonText(string ButtonText, Microsoft.Xna.Framework.Input.Keys gedrueckteTaste)
        { string gTastelow = gedrueckteTaste.ToString().ToLower();
          string ButtonTextlow = ButtonText.Substring(0, 1).ToLower();
            if (ButtonTextlow == gTastelow) { return true; }
            if (("d" + ButtonTextlow == gTastelow) || ("numpad" + ButtonTextlow == gTastelow)) { return true; }
            // ü, ä and ö are matched to the OEM keys that produce them on a German layout.
            if ((ButtonTextlow == "ü" && gTastelow == "oemsemicolon") ||
                (ButtonTextlow == "ä" && gTastelow == "oemquotes") ||
                (ButtonTextlow == "ö" && gTastelow == "oemtilde")) { return true; }
            return false;
        }
    }

    /// <summary>
    /// Parses a command line string by fixed character positions: 0-4 file part, 5-6 k, 7-8 ksc,
    /// 9-10 maus, 11-13 nn, 14-15 nprob, and 16 onward the process text. Each property parses on
    /// every read, and a string too short for a field makes Substring throw.
    /// </summary>
    public class Commandline
    {
        string cmdline; string process;
        public Commandline(string commandlinetext)
        { cmdline = commandlinetext; }

        public string strProzess
        { get {
                // The process field is overwritten on every get, so repeated reads never add a
                // second pair of quotes.
                process = cmdline.Substring(16);
                if (process.Contains(' ')) { process = "\"" + process + "\""; }
                return process;
                } }

        public string strEdatei
        { get { return cmdline.Substring(0, 5); } }

        /// <summary>
        /// Numeric fields are parsed with the invariant culture and throw a FormatException if they
        /// hold no integer.
        /// </summary>
        public int k
        { get { return Convert.ToInt32(cmdline.Substring(5, 2), CultureInfo.InvariantCulture); } }

        public int ksc
        { get { return Convert.ToInt32(cmdline.Substring(7, 2), CultureInfo.InvariantCulture); } }

        public int maus
        { get { return Convert.ToInt32(cmdline.Substring(9, 2), CultureInfo.InvariantCulture); } }

        public int nn
        { get { return Convert.ToInt32(cmdline.Substring(11, 3), CultureInfo.InvariantCulture); } }

        public int nprob
        { get { return Convert.ToInt32(cmdline.Substring(14, 2), CultureInfo.InvariantCulture); } }
    }

    /// <summary>
    /// Settings read from the file named "CVOR" in the given directory. Every value is fixed by its
    /// line and field position.
    /// </summary>
    public class CVOR
    {
        string path; string strFilename;
        public string[] csaPath
        { get { return csapath; } }

        #region Win32Api

        #region MESSAGEBOX

        /* Usage: MessageBox(new IntPtr(0), "This is Title", "This is message",  0); */

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern uint MessageBox(IntPtr hWnd, String text, String caption, uint type);

        #endregion MESSAGEBOX

        #endregion Win32Api

        public int xRes { get; set; }
        public int yRes { get; set; }
        public int khar { get; set; }
        public int iMchoiTimerInterval { get; set; }
        public int tavs { get; set; }
        public int kmod { get; set; }
        public int kout { get; set; }
        public int nBitPPixelDX { get; set; }
        public int kva { get; set; }
        public int kfmod { get; set; }
        public double t1 { get; set; }
        public int vscan { get; set; }
        public int vtast { get; set; }
        /// <summary>
        /// The same array is also returned by csaPath, so changes through either are shared.
        /// </summary>
        public string[] csapath = new string[16];
        public string strGXXTriple { get; set; }
        public string strWavPfadUser { get; set; }

        public CVOR(string PathToCVOR)
        { path = PathToCVOR; strFilename = path + "CVOR";
            // Any failure, including a missing file, a short line or an unparsable number, ends in
            // Exception("Exit"), and the original message appears only in the message box.
            try
            { ReadCVOR(strFilename); }
            catch (Exception e)
            {
                MessageBox(new IntPtr(0), e.Message, "An error occured", 0);
                throw new Exception("Exit"); }
        }

        public void ReadCVOR(string filename)
        { string line; string[] words;
            using (System.IO.StreamReader file = new System.IO.StreamReader(filename))
            {
                line = file.ReadLine();
                words = line.Split(',');
                xRes = Convert.ToInt32(words[0], CultureInfo.InvariantCulture);
                yRes = Convert.ToInt32(words[1], CultureInfo.InvariantCulture);
                khar = Convert.ToInt32(words[2], CultureInfo.InvariantCulture);
                iMchoiTimerInterval = Convert.ToInt32(words[3], CultureInfo.InvariantCulture);
                tavs = Convert.ToInt32(words[4], CultureInfo.InvariantCulture);
                kmod = Convert.ToInt32(words[5], CultureInfo.InvariantCulture);
                kout = Convert.ToInt32(words[6], CultureInfo.InvariantCulture);
                nBitPPixelDX = Convert.ToInt32(words[7], CultureInfo.InvariantCulture);
                kva = Convert.ToInt32(words[8], CultureInfo.InvariantCulture);
                kfmod = Convert.ToInt32(words[9], CultureInfo.InvariantCulture);
                line = file.ReadLine(); line = file.ReadLine();
                t1 = Convert.ToDouble(line, CultureInfo.InvariantCulture);
                line = file.ReadLine(); line = file.ReadLine();line = file.ReadLine();
                words = line.Split(',');
                vscan = Convert.ToInt32(words[0], CultureInfo.InvariantCulture);
                vtast = Convert.ToInt32(words[1], CultureInfo.InvariantCulture);
                line = file.ReadLine(); line = file.ReadLine(); line = file.ReadLine();
                int iRepCount;
                for (iRepCount = 0; iRepCount <= 15; iRepCount++)
                { line = file.ReadLine();
                    csapath.SetValue(line, iRepCount);
                }
                line = file.ReadLine(); line = file.ReadLine();
                words = line.Split(',');
                strGXXTriple = words[0];
                line = file.ReadLine(); line = file.ReadLine();
                strWavPfadUser = line;
            }
        }
    }

    /// <summary>
    /// User-visible texts read by line position from the PRB file in the given directory.
    /// </summary>
    public class PRB
    {
        #region Win32Api

        #region MESSAGEBOX

        /* Usage: MessageBox(new IntPtr(0), "This is Title", "This is message",  0); */

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern uint MessageBox(IntPtr hWnd, String text, String caption, uint type);

        #endregion MESSAGEBOX

        #endregion Win32Api

        #region Properties
        public string strPrb { get; set; }
        public string strPrbw { get; set; }
        public string strJa { get; set; }
        public string strNein { get; set; }
        public string strPrbe { get; set; }
        public string strRichtig { get; set; }
        public string strFalsch { get; set; }
        public string strWelvar { get; set; }
        public string strBW { get; set; }
        public string strWeiter { get; set; }
        public string strZurueck { get; set; }
        public string strWeiterCaption { get; set; }
        public string strWeiterKeys { get; set; }
        public string strInstruct { get; set; }
        public string strInochmal { get; set; }
        public string strStarteUeb { get; set; }
        public string strLerndemo { get; set; }
        public string strAbfrage { get; set; }
        public string strOK { get; set; }
        public string strEnter { get; set; }
        public string strWiederholung { get; set; }
        public string strPunkt { get; set; }
        #endregion Properties

        string path; string strFilename;

        public PRB(string PathToPRB, int codepage = -1)
        { path = PathToPRB;
            // The default codepage -1 selects "PRB.txt" read as UTF-16 (Encoding.Unicode). Any
            // other value selects the file "PRB" read in that codepage.
            if (codepage == -1) { strFilename = path + "PRB.txt"; }
            else { strFilename = path + "PRB"; }
            try
            { ReadPRB(strFilename, codepage); }
            catch (Exception e)
            { MessageBox(new IntPtr(0), e.Message, "An error occured", 0);
                throw new Exception("Exit"); }
        }

        /// <summary>
        /// Texts are taken by absolute line position. Lines 1-7 are direct, then line 25, line 30,
        /// lines 71-74, and lines 76-84. The rest are skipped, so inserting a line shifts every
        /// later field.
        /// </summary>
        public void ReadPRB(string filename, int codepage)
        { Encoding enc;
            if (codepage == -1) { enc = Encoding.Unicode; }
            else { enc = Encoding.GetEncoding(codepage); }
            using (System.IO.StreamReader file = new System.IO.StreamReader(filename, enc))
            {   strPrb           = file.ReadLine();
                strPrbw = file.ReadLine();
                strJa = file.ReadLine();
                strNein = file.ReadLine();
                strPrbe = file.ReadLine();
                strRichtig = file.ReadLine();
                strFalsch = file.ReadLine();
                string line;
                int iRepCount;
                for (iRepCount=1;iRepCount<=17;iRepCount++) { line = file.ReadLine(); }
                strWelvar = file.ReadLine().Trim('"');
                for (iRepCount = 1; iRepCount <= 4; iRepCount++) { line = file.ReadLine(); }
                strBW = file.ReadLine().Trim('"');
                for (iRepCount = 1; iRepCount <= 40; iRepCount++) { line = file.ReadLine(); }
                strWeiter           = file.ReadLine().Trim('"');
                strZurueck          = file.ReadLine().Trim('"');
                strWeiterCaption    = file.ReadLine().Trim('"');
                strWeiterKeys       = file.ReadLine().Trim('"');
                line                = file.ReadLine();
                strInstruct         = file.ReadLine().Trim('"');
                strInochmal         = file.ReadLine().Trim('"');
                strStarteUeb        = file.ReadLine().Trim('"');
                // The last six lines come in a different order in the two formats: the UTF-16 file
                // puts OK, Enter and Wiederholung before Lerndemo and Abfrage, and the codepage
                // file puts Lerndemo and Abfrage first.
                if (codepage == -1) {
                    strOK               = file.ReadLine().Trim('"');
                    strEnter            = file.ReadLine().Trim('"');
                    // Only the first character is kept, uppercased. An empty line makes Substring
                    // throw.
                    strWiederholung     = file.ReadLine().Trim('"').ToUpper().Substring(0, 1);
                    strLerndemo         = file.ReadLine().Trim('"');
                    strAbfrage          = file.ReadLine().Trim('"');
                    strPunkt            = file.ReadLine().Trim('"').ToUpper().Substring(0, 1);
                } else {
                    strLerndemo         = file.ReadLine().Trim('"');
                    strAbfrage          = file.ReadLine().Trim('"');
                    strOK               = file.ReadLine().Trim('"');
                    strEnter            = file.ReadLine().Trim('"');
                    strWiederholung     = file.ReadLine().Trim('"').ToUpper().Substring(0, 1);
                    strPunkt            = file.ReadLine().Trim('"').ToUpper().Substring(0, 1);
                }
            }
        }
    }

    /// <summary>
    /// Reads one value, StrVkz, from the third line of the given file path. Unlike the other
    /// loaders, the full path is passed in.
    /// </summary>
    public class GXX
    {
        #region Win32Api

        #region MESSAGEBOX

        /* Usage: MessageBox(new IntPtr(0), "This is Title", "This is message",  0); */

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern uint MessageBox(IntPtr hWnd, String text, String caption, uint type);

        #endregion MESSAGEBOX

        #endregion Win32Api

        /// <summary>
        /// Spaces and single or double quotes are removed from both ends of the value.
        /// </summary>
        private char[] charsToTrim = { ' ', '"', '\'' };
        string path; string filename;
        string strLine;
        public string StrVkz { get { return strVkz; } }
        string strVkz;

        public GXX(string PathToGXX)
        { 
            try
            { ReadGXX(PathToGXX); }
            catch (Exception e)
            {  MessageBox(new IntPtr(0), e.Message, "An error occured", 0);
                throw new Exception("Exit"); }
        }

        /// <summary>
        /// The true argument lets StreamReader pick the encoding from a byte order mark.
        /// </summary>
        public void ReadGXX(string filename)
        {   using (System.IO.StreamReader file = new System.IO.StreamReader(filename,true))
            { int iRepCount;
                // Only the third line is kept. With fewer than three lines strLine ends null and
                // the Trim call throws, which the constructor turns into Exception("Exit").
                for (iRepCount = 0; iRepCount < 3; iRepCount++)
                { strLine = file.ReadLine(); }
                strVkz = strLine.Trim(charsToTrim);
            }
        }
    }

    /// <summary>
    /// Character set number and main font for one language, looked up in the file "charset" in the
    /// given directory.
    /// </summary>
    public class Charset
    {
        #region Win32Api
        #region MESSAGEBOX
        /* Usage: MessageBox(new IntPtr(0), "This is Title", "This is message",  0); */
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern uint MessageBox(IntPtr hWnd, String text, String caption, uint type);
        #endregion MESSAGEBOX
        #endregion Win32Api

        string path; string strFilename;
        string strLine; string strLang; string[] split;
        public int _charset { get; set; }
        public string strMainFont { get; set; }
        private char[] charsToTrim = { ' ', '"', '\'' };

        public Charset(string PathToCharset, string lang)
        {
            // Set before reading, so "Arial" remains and _charset stays 0 when no line matches
            // lang.
            strMainFont = "Arial";
            path = PathToCharset; strFilename = path + "charset";
            try
            { ReadCharset(strFilename, lang); }
            catch (Exception e)
            { MessageBox(new IntPtr(0), e.Message, "An error occured", 0);
                throw new Exception("Exit"); }
        }

        /// <summary>
        /// Reads every line, and the last matching line wins. The language is compared against the
        /// uppercased first field, so lang must already be uppercase to match. A matching line
        /// needs three comma fields or the read throws.
        /// </summary>
        public void ReadCharset(string filename, string lang)
        {   using (System.IO.StreamReader file = new System.IO.StreamReader(filename))
            { do
                { strLine = file.ReadLine();
                    // Every line, even a non-matching one, is split. An empty file makes ReadLine
                    // return null, so this line throws.
                    split = strLine.Split(',');
                    strLang = split[0];
                    if (strLang.ToUpper() == lang)
                    { _charset = Convert.ToInt32(split[1]);
                        strMainFont = split[2].Trim(charsToTrim);
                    }
                } while (!file.EndOfStream);
           }
        }
    }

    /// <summary>
    /// Colour table of 64 Vector3 entries read as comma-separated triples, one per line.
    /// </summary>
    public class PAL64
    {
        #region Win32Api 
        #region MESSAGEBOX
        /* Usage: MessageBox(new IntPtr(0), "This is Title", "This is message",  0); */
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern uint MessageBox(IntPtr hWnd, String text, String caption, uint type);
        #endregion MESSAGEBOX
        #endregion Win32Api

        string path; string strFilename;
        Vector3[] pal = new Vector3[64];
        public Vector3[] Pal64 { get { return pal; } }
        /// <summary>
        /// Pal64 and Pal16 return the same 64-entry array.
        /// </summary>
        public Vector3[] Pal16 { get { return pal; } }

        public PAL64(string PathToPAL64, string PALfile)
        { path = PathToPAL64; strFilename = path + PALfile;
            // Clears all entries first, so slots a file does not fill stay at zero.
            for (int i = 0; i < 64; i++) { pal.SetValue(Vector3.Zero, i); }
            // The file name suffix picks the reader: "64" reads 64 lines and "16" reads 16. Any
            // other suffix leaves the palette all zero without an error.
            try
            { if (PALfile.EndsWith("64")) { ReadPAL64(strFilename); }
                else if (PALfile.EndsWith("16")) { ReadPAL16(strFilename); }
            }
            catch (Exception e)
            { MessageBox(new IntPtr(0), e.Message, "An error occured", 0);
                throw new Exception("Exit"); }

        }
        /// <summary>
        /// Components are parsed with the invariant culture and stored as given, with no scaling. A
        /// missing line or field throws.
        /// </summary>
        public void ReadPAL64(string filename)
        { string line; string[] words;
            using (System.IO.StreamReader file = new System.IO.StreamReader(filename))
            { for (int i = 0; i < 64; i++)
                { line = file.ReadLine();
                    words = line.Split(',');
                    pal[i].X = (float)Convert.ToDouble(words[0], CultureInfo.InvariantCulture);
                    pal[i].Y = (float)Convert.ToDouble(words[1], CultureInfo.InvariantCulture);
                    pal[i].Z = (float)Convert.ToDouble(words[2], CultureInfo.InvariantCulture);
}
            }
        }
        /// <summary>
        /// Fills only entries 0-15, and entries 16-63 keep the zero set in the constructor.
        /// </summary>
        public void ReadPAL16(string filename)
        {
            string line; string[] words;
            using (System.IO.StreamReader file = new System.IO.StreamReader(filename))
            {
                for (int i = 0; i < 16; i++)
                {
                    line = file.ReadLine();
                    words = line.Split(',');
                    pal[i].X = (float)Convert.ToDouble(words[0], CultureInfo.InvariantCulture);
                    pal[i].Y = (float)Convert.ToDouble(words[1], CultureInfo.InvariantCulture);
                    pal[i].Z = (float)Convert.ToDouble(words[2], CultureInfo.InvariantCulture);
                }
            }
        }
    }

    /// <summary>
    /// Instruction screen text from the file "INSTRU" in the given directory.
    /// </summary>
    public class Instruction
    {
        #region Win32Api

        #region MESSAGEBOX

        /* Usage: MessageBox(new IntPtr(0), "This is Title", "This is message",  0); */

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern uint MessageBox(IntPtr hWnd, String text, String caption, uint type);

        #endregion MESSAGEBOX

        #endregion Win32Api

        public string InstruText { get; set; }
        public string Ueberschrift { get; set; }
        public string Trennlinie { get; set; }

        string strFilename;

        /// <summary>
        /// The default codepage -1 reads with StreamReader's default encoding. Any other value
        /// forces that codepage.
        /// </summary>
        public Instruction(string PathToInstruction, int codepage = -1)
        { strFilename = PathToInstruction + "INSTRU";
            try
            { if (codepage == -1)
                { ReadInstruction(strFilename); }
                else
                { ReadInstruction(strFilename, codepage); }
            }
            catch (Exception e)
            {
                MessageBox(new IntPtr(0), e.Message, "An error occured", 0);
                throw new Exception("Exit"); }
        }

        /// <summary>
        /// The first line is skipped, the next two become the heading and separator, and everything
        /// after them becomes InstruText, line breaks included.
        /// </summary>
        public void ReadInstruction(string filename)
        { using (System.IO.StreamReader file = new System.IO.StreamReader(filename))
            {   file.ReadLine(); //version
                Ueberschrift = file.ReadLine();
                Trennlinie = file.ReadLine();
                InstruText = file.ReadToEnd();
            }
        }

        /// <summary>
        /// Same layout as the one-argument overload, decoded with the given codepage.
        /// </summary>
        public void ReadInstruction(string filename, int codepage)
        {   using (System.IO.StreamReader file = new System.IO.StreamReader(filename, Encoding.GetEncoding(codepage)))
            {   file.ReadLine(); //version
                Ueberschrift = file.ReadLine();
                Trennlinie = file.ReadLine();
                InstruText = file.ReadToEnd();
            }
        }
    }

    /// <summary>
    /// Licence check with two file formats. Each constructor runs one check and stores its summary
    /// string in Licence, and the check sets ValidLicence.
    /// </summary>
    public class CheckCustomer
    {
        #region Win32Api

        #region MESSAGEBOX

        /* Usage: MessageBox(new IntPtr(0), "This is Title", "This is message",  0); */

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern uint MessageBox(IntPtr hWnd, String text, String caption, uint type);

        #endregion MESSAGEBOX

        #region oembuf

        /* Usage: OemToCharA(lpszDst, (StringBuilder)); */

        [DllImport("user32.dll")]
        static extern bool OemToCharA(char[] lpszSrc, [Out] StringBuilder lpszDst);

        #endregion oembuf

        #region chartooem

        /* Usage: CharToOem(lpszSrc, (StringBuilder)); */

        [DllImport("user32.dll")]
        static extern bool CharToOem(string lpszSrc, [Out] StringBuilder lpszDst);

        #endregion chartooem

        #region cogcr

        /// <summary>
        /// Takes an ANSI-marshalled StringBuilder. Both checks pass sBuffer to it and read the code
        /// back from the same buffer.
        /// </summary>
        [DllImport("cogcr32.dll", CharSet = CharSet.Ansi)]
        public static extern void COGCR(StringBuilder lpstr);

        #endregion cogcr

        #endregion Win32Api

        private string[] strpart;
        public string strCustomer { get; set; }
        public string strCode { get; set; }
        string strGarralorNo;
        string strLicence; public string Licence { get { return strLicence; } }
        bool validLicence = true; public bool ValidLicence { get { return validLicence; } }
        /// <summary>
        /// Shared by both checks. Each constructor appends to it once, so it holds only that call's
        /// code.
        /// </summary>
        StringBuilder sBuffer = new StringBuilder(255);

        /// <summary>
        /// Any error becomes an Exception whose message includes the full text of the original, and
        /// no message box is shown.
        /// </summary>
        public CheckCustomer(string pathToNN, string pathTo8N)
        {
            try { strLicence = CheckCustomerFiles(pathToNN, pathTo8N); }
            catch (Exception e)
            { throw new Exception("NN / 8N error: " + e); }
        }

        public CheckCustomer(string pathToCKON)
        {
            try { strLicence = CheckCustomerANSI(pathToCKON); }
            catch (Exception e)
            { throw new Exception("CKON error: " + e); }
        }

        /// <summary>
        /// Reads a single-file licence in the system default ANSI encoding and returns
        /// "&lt;customer&gt; Lic. valid|invalid CNo:&lt;first 8 chars&gt;".
        /// </summary>
        string CheckCustomerANSI(string pathToCKON) //ANSI version
        {
            string line; string s;
            string tcustomer;
            // Open the text file using a stream reader.
            using (StreamReader sr = new StreamReader(pathToCKON,Encoding.Default))
            {
                for (int i = 0; i < 4; i++) { line = sr.ReadLine(); } //skip first 4 lines
                line = sr.ReadLine();
                strCode = line.TrimEnd();
                // An empty code is returned at once as the result, with no further processing.
                if (String.IsNullOrEmpty(strCode)) { return strCode; }
                // After the call, the buffer is read as the layout: chars 0-7 the number, 8-11 a
                // four-digit check value, and 12 onward the customer text.
                sBuffer.Append(strCode); COGCR(sBuffer); strCode = Convert.ToString(sBuffer);
                // The checksum runs over the ANSI bytes of the customer part, taken before the OEM
                // conversion below.
                byte[] lpszDstb = Encoding.Default.GetBytes(strCode.Substring(12));
                // The whole code goes through the OEM-to-ANSI conversion, and only the part from
                // index 12 is shown as the customer.
                StringBuilder sDst = new StringBuilder(strCode.Length); OemToCharA(strCode.ToCharArray(), sDst);
                tcustomer = sDst.ToString(12, strCode.Length - 12);
                // Chars 8-11 must parse as an integer, or Convert.ToInt32 throws.
                validLicence = Codex(lpszDstb,Convert.ToInt32(strCode.Substring(8,4)));
           }
            if (validLicence) { s = "valid"; } else { s = "invalid"; }
            line = tcustomer + " Lic. " + s + " CNo:" + strCode.Substring(0, 8);
            return line;
        }

        /// <summary>
        /// Needs at least 16 bytes. Each byte is XORed with 80 minus its 1-based position, the
        /// results are summed, and the sum modulo 999 must equal ji. Example: a first byte 65
        /// contributes 65 ^ 79 = 14.
        /// </summary>
        bool Codex(byte[] buffer, int ji)
        { uint ii = (uint)buffer.Length; 
            if (ii < 16) return false;
            uint i = 0U; uint p; uint o;
            for (int r = 1; r <= (long)ii; r++)
            { p = buffer[r - 1];
              o = (uint)(80 - r);
              i +=  p ^ o;
            }
            i %= 999;
            if (i != ji) { return false; }
            return true;
        }
        /// <summary>
        /// Two-file licence: the customer name is the first line of nn.txt, and the coded check
        /// data is the first line of 8n.txt.
        /// </summary>
        string CheckCustomerFiles(string pathToNN, string pathTo8N)
        {   string strNNpath = pathToNN + "nn.txt";
            string strNN; string strS;
            int m;
            long cObyte1; long cObyte9; long cObylast;

                // Open the nn file using a stream reader.
            using (StreamReader srNN = new StreamReader(strNNpath))
            { strNN = srNN.ReadLine(); }
            string str8Npath = pathTo8N + "8n.txt";
            string str8N;
            // Open the 8n file using a stream reader.
            using (StreamReader srNN = new StreamReader(str8Npath))
            { str8N = srNN.ReadLine(); }

            // An empty first line in either file is rejected before any parsing.
            if ((strNN == "") || (str8N == "")) //invalid licence
            { throw new Exception("Licence not found error"); }
            strCustomer = strNN;
            m = strCustomer.Length;
            strCode = str8N;
            // The coded line is read back from the buffer after the call and split on commas into
            // at least six fields.
            sBuffer.Append(strCode);
            COGCR(sBuffer);
            strCode = Convert.ToString(sBuffer);
            strpart = strCode.Split(',');
            if (strpart.Length < 6) //invalid licence
            { throw new Exception("Licence error"); }
            // Fields: 0 the name length, 1-3 the codes of the first, ninth and last characters, 4
            // a short number, and 5 the number shown as CNo.
            Int16 a = Convert.ToInt16(strpart[0]);
            cObyte1 = Convert.ToInt32(strpart[1]);
            cObyte9 = Convert.ToInt32(strpart[2]);
            cObylast = Convert.ToInt32(strpart[3]);
            Int16 s = Convert.ToInt16(strpart[4]);
            strGarralorNo = strpart[5];
            // A negative value is moved into the 16-bit unsigned range. Example: -1 + 65536 =
            // 65535.
            if (cObyte1 < 0) { cObyte1 += 0xFFFFL + 1L; }
            if (cObyte9 < 0) { cObyte9 += 0xFFFFL + 1L; }
            if (cObylast < 0) { cObylast += 0xFFFFL + 1L; }
            // Each failed check clears validLicence and the others still run. Example: for
            // "ABCDEFGHIJ" the fields must be 10, 65 ('A'), 73 ('I') and 74 ('J'). A name shorter
            // than nine characters makes Substring(8, 1) throw.
            if (a != m) { validLicence = false; }
            if (cObyte1 != (int)Convert.ToChar(strCustomer.Substring(0, 1))) { validLicence = false; }
            if (cObyte9 != (int)Convert.ToChar(strCustomer.Substring(8, 1))) { validLicence = false; }
            if (cObylast != (int)Convert.ToChar(strCustomer.Substring(m - 1, 1))) { validLicence = false; }
            if (validLicence) { strS = "valid"; } else { strS = "invalid"; }
            // The summary takes the same shape as in the single-file check, with the CNo taken
            // from field 5.
            String result = strCustomer + " Lic. " + strS + " CNo:" + strGarralorNo;
            return result;
        }
    }
}
