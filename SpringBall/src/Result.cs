// This class produces the data file

#region Using Statements
using System;
using System.IO;
using System.Text;
using System.Globalization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using garralor;

#endregion

namespace SpringBall
{
    /// <summary>
    /// Writes one result file for a finished or cancelled run when it is initialised and then
    /// reports End; the values are pushed in beforehand through set-only properties, and nothing is
    /// drawn.
    /// </summary>
    class Result : IGameState, IDisposable
    {
        #region variables

        //interne
        CommonFunctions cf = new CommonFunctions();
        private String strFilename;
        private String strKkv;
        private String strAdp;

        private float aw;
        private float awh1;
        private float awh2;
        private float z1;
        private float z2;
        private float z3;
        private float z4;

        private double ts;
        private double tk;

        private int nr;
        private int fe;
        private int feh1;
        private int help;
        private int n;
        private int ncancel;
        private int vty;
        private int iss;
        private int kabot;
        private int kused;
        private int kfb;
        private int kart;
        private int kgw;
        private int kadap;

        private long v1;
        private long v2;
        private long v3;
        private long v4;

        private bool bProbe;
        /// <summary>
        /// Set only after the file is closed, so Update switches to End only then.
        /// </summary>
        private bool geschrieben;
        private bool abgebrochen;
        private string strEW;
        #endregion

        /// <summary>
        /// Selects UTF-16 output instead of ASCII; with ASCII, any non-ASCII character in the
        /// strings is written as '?'.
        /// </summary>
        public bool isUnicode { get; set; }

        #region properties
        public String StrFilename { set { strFilename = value; } }
        public String StrKkv { set { strKkv = value; } }
        public String StrAdp { set { strAdp = value; } }
        public String StrEW { set { strEW = value; } }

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
        #endregion

        //constructor
        public Result()
        {
        }

        /// <summary>
        /// The parameterless form does nothing; the file is written only by Initialize(bool).
        /// </summary>
        public void Initialize()
        {      
        }

        /// <summary>
        /// The file is written here, synchronously, so every property, including StrFilename and
        /// isUnicode, must be set before this call.
        /// </summary>
        public void Initialize(bool abbruch)
        {
            Mouse.SetCursor(MouseCursor.Arrow);
            abgebrochen = abbruch;
            if (abgebrochen)
            { WriteRdatCancel(); }
            else
            {
                WriteRdatOK();
            }
        }

        public EGameState Update(GameTime gameTime)
        {
            if (geschrieben == true)
            {
                return EGameState.End;
            }
            else
            {
                return EGameState.Result;
            }
        }

        public void Draw(GameTime gameTime)
        {
        }

        /// <summary>
        /// Clears every component of the game.
        /// </summary>
        public void Unload(Ball ball)
        {
            ball.Components.Clear();
        }

        public void Dispose()
        {
        }

        #region fnloadcontent
        public void LoadContent(ContentManager content, GraphicsDevice graphicsdevice)
        {
        }
        #endregion

        #region fnwriteRdatOK
        /// <summary>
        /// Writes three lines: the g record with 29 comma-separated fields, the e record with the
        /// cancel count, and strEW followed by strAdp when cf.fnisbit(vty, 4) holds.
        /// </summary>
        private void WriteRdatOK()
        {
            Encoding e;
            if (isUnicode)
            {
                e = Encoding.Unicode;
            }
            else
            {
                e = Encoding.ASCII;
            }
            // The file is created or overwritten, never appended to; an invalid path throws here
            // and geschrieben stays false.
            TextWriter eintrag = new StreamWriter(strFilename, false, e);
            // Invariant formatting keeps '.' as the decimal separator whatever the system culture,
            // so commas only ever separate fields; with f6, aw = 1.5 is written as 1.500000.
            NumberFormatInfo nfi = CultureInfo.InvariantCulture.NumberFormat;
            //ANF Nettoantwortzeit; AW+Fehlerstrafe/Anzahl Antworten -> alle Antworten
            eintrag.Write("\"g\"" + "," + aw.ToString("f6", nfi) + ",");
            //AWPhase1
            eintrag.Write(awh1.ToString("f6", nfi) + ",");
            //AWPhase2
            eintrag.Write(awh2.ToString("f6", nfi) + ",");
            //Startzeit
            eintrag.Write(ts.ToString("f6", nfi) + ",");
            //Stopzeit
            eintrag.Write(tk.ToString("f6", nfi) + ",");
            //Satznummer
            eintrag.Write(nr.ToString("d", nfi) + ",");
            //Fehler
            eintrag.Write(fe.ToString("d", nfi) + ",");
            //FehlerPhase1
            eintrag.Write(feh1.ToString("d", nfi) + ",");
            //Helfer
            eintrag.Write(help.ToString("d", nfi) + ",");
            //Versuche
            eintrag.Write(v1.ToString("d", nfi) + ",");
            //Versuche_2
            eintrag.Write(v2.ToString("d", nfi) + ",");
            //Versuche_3
            eintrag.Write(v3.ToString("d", nfi) + ",");
            //Zeit_1
            eintrag.Write(z1.ToString("f6", nfi) + ",");
            //Zeit_2
            eintrag.Write(z2.ToString("f6", nfi) + ",");
            //Zeit_d
            eintrag.Write(z3.ToString("f6", nfi) + ",");
            //CompletedInstruction
            eintrag.Write(n.ToString("d", nfi) + ",");
            //Versuchsperson
            eintrag.Write(vty.ToString("d", nfi) + ",");
            // strKkv is enclosed in quotes as it stands, without escaping.
            eintrag.Write("\"" + strKkv + "\"" + ",");
            //iss
            eintrag.Write(iss.ToString("d", nfi) + ",");
            //strFEED
            eintrag.Write("\"" + "" + "\"" + ",");
            //kabot
            eintrag.Write(kabot.ToString("d", nfi) + ",");
            //kused
            eintrag.Write(kused.ToString("d", nfi) + ",");
            //kfb
            eintrag.Write(kfb.ToString("d", nfi) + ",");
            //kart
            eintrag.Write(kart.ToString("d", nfi) + ",");
            //kgw
            eintrag.Write(kgw.ToString("d", nfi) + ",");
            //kadap
            eintrag.Write(kadap.ToString("d", nfi) + ",");
            //Versuche_4
            eintrag.Write(v4.ToString("d", nfi) + ",");
            //Zeit_4
            eintrag.Write(z4.ToString("f6", nfi));
            // Ends the g record; z4 is its last field and carries no trailing comma.
            eintrag.WriteLine("");

            //e
            eintrag.Write("\"{0}\",{1:d}", "e", ncancel);
            // Ends the e record, written as the quoted letter e followed by ncancel, e.g. "e",2.
            eintrag.WriteLine("");
            // strEW and strAdp are copied verbatim, so any commas or line breaks they hold go
            // straight into the file.
            eintrag.Write(strEW);
            if (cf.fnisbit(vty, 4))
            {
                eintrag.Write(strAdp);
            }
            eintrag.WriteLine("");
            // Flush and Close write out the buffer and release the file before it is marked as
            // written.
            eintrag.Flush();
            eintrag.Close();
            geschrieben = true;
        }
       #endregion 
        #region fnwriteRdaabgebrochen
        /// <summary>
        /// The c record holds only the cancel count, vty, strKkv and three k values, with no e
        /// line, followed by the same trailing strEW and strAdp line as a completed run.
        /// </summary>
        private void WriteRdatCancel()
        {
            Encoding e;
            if (isUnicode)
            {
                e = Encoding.Unicode;
            }
            else
            {
                e = Encoding.ASCII;
            }
            TextWriter eintrag = new StreamWriter(strFilename, false, e);
            NumberFormatInfo nfi = CultureInfo.InvariantCulture.NumberFormat;
            eintrag.Write("\"c\"" + ",");
            eintrag.Write(ncancel.ToString("d", nfi) + ",");
            eintrag.Write(vty.ToString("d", nfi) + ",");
            eintrag.Write("\"" + strKkv + "\"" + ",");
            eintrag.Write(kart.ToString("d", nfi) + ",");
            eintrag.Write(kabot.ToString("d", nfi) + ",");
            eintrag.Write(kused.ToString("d", nfi));
            eintrag.WriteLine("");
            eintrag.Write(strEW);
            if (cf.fnisbit(vty, 4))
            {
                eintrag.Write(strAdp);
            }
            eintrag.WriteLine("");
            if (bProbe == true)
            {
                Ncancel = 0;
            }
            eintrag.Flush();
            eintrag.Close();
            geschrieben = true;
        }
        #endregion

    }
}
