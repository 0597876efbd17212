/*
 * Writes a single result file when the state is initialized. Callers first assign scores, timings,
 * counters and text through write-only properties. Initialize(bool) then writes either a full "g"
 * record or a short "c" record as comma-separated text to the given file. Once writing finishes, a
 * flag flips and Update switches from reporting Result to Nothing. Unload empties the host's
 * component collection.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.IO;
using garralor;
using System.Globalization;
using System.Text;

namespace XNAlauf
{
    class Result : IGameState, IDisposable
    {

        /// <summary>
        /// Output path; it must be assigned before Initialize(bool), because StreamWriter throws on
        /// a null path.
        /// </summary>
        string strFilename;
        string strKkv;
        string strAdp;

        float aw;
        float awh1;
        float awh2;
        float z1;
        float z2;
        float z3;
        float z4;
        double ts;
        double tk;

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
        /// Chooses UTF-16 output when true and ASCII otherwise. ASCII output turns non-ASCII
        /// characters into '?'.
        /// </summary>
        bool bUnicode;
        bool bProbe;

        /// <summary>
        /// Becomes true only at the very end of either writer method, after the file is closed.
        /// Update reads it to pick its return value.
        /// </summary>
        bool geschrieben = false;
        /// <summary>
        /// Holds the flag last passed to Initialize(bool).
        /// </summary>
        bool abgebrochen = false;

        string strEW;
        string strEWt;
        string strEWno;

        CommonFunctions cf = new CommonFunctions();

        /// <summary>
        /// Setters only; nothing here can be read back. Any field a writer uses but no caller
        /// assigned is written as 0 for numbers, as "" for the quoted text field, and as nothing
        /// for the trailing text strings.
        /// </summary>
        public string StrFilename { set { strFilename = value; } }
        public bool IsUnicode { set { bUnicode = value; } }
        public string StrKkv { set { strKkv = value; } }
        public string StrAdp { set { strAdp = value; } }
        public string StrEW { set { strEW = value; } }
        public string StrEWT { set { strEWt = value; } }
        public string StrEWno { set { strEWno = value; } }
        public float Aw { set { aw = value; } }
        public float Awh1 { set { awh1 = value; } }
        public float Awh2 { set { awh2 = value; } }
        public double Ts { set { ts = value; } }
        public double Tk { set { tk = value; } }
        public int Help { set { help = value; } }
        public int Nr { set { nr = value; } }
        public int Fe { set { fe = value; } }
        public int Feh1 { set { feh1 = value; } }
        public float Z1 { set { z1 = value; } }
        public float Z2 { set { z2 = value; } }
        public float Z3 { set { z3 = value; } }
        public float Z4 { set { z4 = value; } }
        public long V1 { set { v1 = value; } }
        public long V2 { set { v2 = value; } }
        public long V3 { set { v3 = value; } }
        public long V4 { set { v4 = value; } }
        public int N { set { n = value; } }
        public int Ncancel { set { ncancel = value; } }
        public int Vty { set { vty = value; } }
        public int Iss { set { iss = value; } }
        public bool BProbe { set { bProbe = value; } }
        public int Kabot { set { kabot = value; } }
        public int Kused { set { kused = value; } }
        public int Kfb { set { kfb = value; } }
        public int Kart { set { kart = value; } }
        public int Kgw { set { kgw = value; } }
        public int Kadap { set { kadap = value; } }
        public int NN { set { nn = value; } }

        public Result()
        {
        }

        public void Initialize()
        {
        }
        /// <summary>
        /// Sets the arrow cursor, records the cancel flag, and writes the file synchronously. If
        /// the write throws, geschrieben stays false.
        /// </summary>
        public void Initialize(bool abbruch)
        {
            Mouse.SetCursor(MouseCursor.Arrow);
            abgebrochen = abbruch;
            if( abgebrochen ) WriteRdatCancel(); else WriteRdatOK();
            return;
        }

        public EGameState Update(GameTime gameTime)
        {
            // Before the file is written this keeps returning Result. Once geschrieben is set, it
            // returns Nothing.
            if (geschrieben)
                return EGameState.Nothing;
            else
                return EGameState.Result;

        }

        public void Draw(GameTime gameTime)
        {
        }

        public void Unload(Lauf lauf)
        {
            // Clears every component registered on the host, not just this state's own components.
            lauf.Components.Clear();
        }

        public void Dispose()
        {
        }

        public void LoadContent(ContentManager content, GraphicsDevice graphicsdevice)
        {
        }

        /// <summary>
        /// Writes one line holding "g" and then 28 comma-separated values in a fixed order, then an
        /// "e" line with the cancel count, then a line with the three text strings.
        /// </summary>
        void WriteRdatOK()
        {
            Encoding encdat;
            if( bUnicode ) encdat = Encoding.Unicode; else encdat = Encoding.ASCII;

            // The false argument overwrites an existing file instead of appending to it.
            TextWriter txtwriter = new StreamWriter(strFilename, false, encdat);
            // Invariant formatting keeps the decimal point a period. For example, aw = 0.5f with
            // "f6" gives 0.500000; a comma-decimal culture would give 0,500000, which would split
            // into two fields.
            NumberFormatInfo nf = CultureInfo.InvariantCulture.NumberFormat;
            txtwriter.Write("\"g\",");
            txtwriter.Write(aw.ToString("f6",nf));
            txtwriter.Write(","); 
            txtwriter.Write(awh1.ToString("f6",nf));
            txtwriter.Write(","); 
            txtwriter.Write(awh2.ToString("f6",nf));
            txtwriter.Write(","); 
            txtwriter.Write(ts.ToString("f6",nf));
            txtwriter.Write(","); 
            txtwriter.Write(tk.ToString("f6",nf));
            txtwriter.Write(","); 
            // The "d" format prints plain digits with no group separators and a leading '-' for
            // negatives, e.g. 1234.
            txtwriter.Write(nr.ToString("d",nf));
            txtwriter.Write(","); 
            txtwriter.Write(fe.ToString("d",nf));
            txtwriter.Write(","); 
            txtwriter.Write(feh1.ToString("d",nf));
            txtwriter.Write(","); 
            txtwriter.Write(help.ToString("d",nf));
            txtwriter.Write(","); 
            txtwriter.Write(v1.ToString("d",nf));
            txtwriter.Write(","); 
            txtwriter.Write(v2.ToString("d",nf));
            txtwriter.Write(","); 
            txtwriter.Write(v3.ToString("d",nf));
            txtwriter.Write(","); 
            txtwriter.Write(z1.ToString("f6",nf));        
            txtwriter.Write(","); 
            txtwriter.Write(z2.ToString("f6",nf));
            txtwriter.Write(","); 
            txtwriter.Write(z3.ToString("f6",nf));
            txtwriter.Write(","); 
            txtwriter.Write(n.ToString("d",nf));
            txtwriter.Write(","); 
            txtwriter.Write(vty.ToString("d",nf));
            txtwriter.Write(","); 
            // The text is wrapped in double quotes, so a null value comes out as "".
            txtwriter.Write("\""+strKkv+"\"");
            txtwriter.Write(","); 
            txtwriter.Write(iss.ToString("d",nf));
            txtwriter.Write(","); 
            // An empty quoted field holds a fixed position, so the values after it keep their
            // column numbers.
            txtwriter.Write("\"\"");
            txtwriter.Write(","); 
            txtwriter.Write(kabot.ToString("d",nf));
            txtwriter.Write(","); 
            txtwriter.Write(kused.ToString("d",nf));
            txtwriter.Write(","); 
            txtwriter.Write(kfb.ToString("d",nf));
            txtwriter.Write(","); 
            txtwriter.Write(kart.ToString("d",nf));
            txtwriter.Write(","); 
            txtwriter.Write(kgw.ToString("d",nf));
            txtwriter.Write(","); 
            txtwriter.Write(kadap.ToString("d",nf));
            txtwriter.Write(","); 
            txtwriter.Write(v4.ToString("d",nf));
            txtwriter.Write(","); 
            txtwriter.Write(z4.ToString("f6",nf));
            txtwriter.WriteLine("");
            // With ncancel = 3 this line reads "e",3.
            txtwriter.Write("\"{0}\",{1:d}", "e",ncancel);

            txtwriter.WriteLine("");
            // The three strings are written back to back with no separator between them, and a
            // null string writes nothing.
            txtwriter.Write(strEW);
            txtwriter.Write(strEWt);
            txtwriter.Write(strEWno);


            txtwriter.WriteLine("");

            txtwriter.Flush();
            txtwriter.Close();
            // The flag is set only after Close, so Update reports Nothing only once the file has
            // been fully written.
            this.geschrieben = true;
        }
        /// <summary>
        /// Writes the shorter cancel record, with no "e" line. For example, ncancel = 2, vty = 1,
        /// strKkv = "ab", kart = 0, kabot = 5 and kused = 4 give "c",2,1,"ab",0,5,4, followed by
        /// the line of text strings.
        /// </summary>
        void WriteRdatCancel()
        {
            Encoding encdat;
            if( bUnicode ) encdat = Encoding.Unicode; else encdat = Encoding.ASCII;

            // Opens the file in overwrite mode with the same encoding choice as the completed
            // record.
            TextWriter txtwriter = new StreamWriter(strFilename, false, encdat);

            NumberFormatInfo nf = CultureInfo.InvariantCulture.NumberFormat;
            txtwriter.Write("\"c\",");
            txtwriter.Write(ncancel.ToString("d",nf));
            txtwriter.Write(","); 
            txtwriter.Write(vty.ToString("d",nf));
            txtwriter.Write(","); 
            txtwriter.Write("\""+strKkv+"\"");
            txtwriter.Write(","); 
            txtwriter.Write(kart.ToString("d",nf));
            txtwriter.Write(","); 
            txtwriter.Write(kabot.ToString("d",nf));
            txtwriter.Write(","); 
            txtwriter.Write(kused.ToString("d",nf));

            txtwriter.WriteLine("");
            txtwriter.Write(strEW);
            txtwriter.Write(strEWt);
            txtwriter.Write(strEWno);


            txtwriter.WriteLine("");

            txtwriter.Flush();
            txtwriter.Close();
            this.geschrieben = true;
        }
    }
}
