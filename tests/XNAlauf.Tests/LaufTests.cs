using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using garralor;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace XNAlauf.Tests
{
    /// <summary>
    /// Runs Lauf with the argument Program hands it, on a copy of the sample installation in a
    /// temporary folder (the process folder and the working directory): frames are stepped one by
    /// one, keys are held through MonoGame's keyboard state and characters arrive through the
    /// window's TextInput. Variant A of the sample list is Haus, Brücke, Straße.
    /// </summary>
    public class LaufTests : IDisposable
    {
        [DllImport("user32.dll")]
        private static extern IntPtr GetKeyboardLayout(uint thread);
        [DllImport("user32.dll")]
        private static extern IntPtr LoadKeyboardLayout(string klid, uint flags);

        private readonly string dir;
        private readonly string cwd;
        private Lauf lauf;
        private List<Keys> keys;

        public LaufTests()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            dir = Path.Combine(Path.GetTempPath(), "xnalauf-" + Guid.NewGuid().ToString("N")) + "/";
            string sample = Path.Combine(Path.GetDirectoryName(SourceFile()), "../../XNAlauf/sample");
            foreach (string f in Directory.GetFiles(sample, "*", SearchOption.AllDirectories))
            {
                string to = dir + Path.GetRelativePath(sample, f);
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(f, to);
            }
            cwd = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(dir);
        }

        public void Dispose()
        {
            keys?.Clear();
            lauf?.Dispose();
            Directory.SetCurrentDirectory(cwd);
            Directory.Delete(dir, true);
        }

        private static string SourceFile([CallerFilePath] string path = "") => path;

        private static object Field(object o, string name)
        {
            const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
            FieldInfo f = o.GetType().GetField(name, all);
            return f != null ? f.GetValue(o) : o.GetType().GetProperty(name, all).GetValue(o);
        }

        private object Game => Field(lauf, "game");

        private string[] Rdat => File.ReadAllLines(dir + "R.DAT");

        /// <summary>Rewrites the parameter line of the Edatei (code page 850).</summary>
        private void Params(string from, string to)
        {
            Encoding cp = Encoding.GetEncoding(850);
            File.WriteAllText(dir + "de/LAUFE", File.ReadAllText(dir + "de/LAUFE", cp).Replace(from, to), cp);
        }

        /// <summary>Starts Lauf for nn items and chooses the variant with its letter key.</summary>
        private void Start(string nn = "003", Keys variant = Keys.A, string folder = "./")
        {
            lauf = new Lauf("LAUFE010100" + nn + "00" + folder);
            keys = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            lauf.RunOneFrame();
            Assert.Equal(EGameState.Trial, lauf.GameState);
            // The choice takes effect once the key is released and the pressed button drawn.
            if (variant != Keys.None) { Frames(1, variant); Frames(2); }
        }

        private void Frames(int n, params Keys[] held)
        {
            keys.Clear();
            keys.AddRange(held);
            for (int i = 0; i < n && lauf.GameState != EGameState.Nothing; i++) lauf.RunOneFrame();
        }

        private void Type(string text)
        {
            MethodInfo raise = typeof(GameWindow).GetMethod("OnTextInput", BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (char c in text)
            {
                var e = new TextInputEventArgs(c);
                raise.Invoke(lauf.Window, raise.GetParameters().Length == 1 ? new object[] { e } : new object[] { lauf.Window, e });
            }
            Frames(1);
        }

        /// <summary>Space (released) opens the edit field, the text is typed, Enter submits.</summary>
        private void Answer(string text)
        {
            Frames(1, Keys.Space);
            Frames(1);
            Type(text);
            Frames(1, Keys.Enter);
            Frames(1);
        }

        /// <summary>Enter, pressed anew while Weiter shows, moves on to the next item.</summary>
        private void Next()
        {
            Assert.True(((DrawableGameComponent)Field(Game, "weiter")).Visible);
            Frames(1);
            Frames(1, Keys.Enter);
            Frames(1);
        }

        /// <summary>Raises the tempo to its top with Right, then lets the text run to its end.</summary>
        private void RunOut()
        {
            for (int i = 0; i < 12; i++) { Frames(1, Keys.Right); Frames(1); }
            for (int i = 0; i < 300 && !((DrawableGameComponent)Field(Game, "weiter")).Visible; i++) Frames(1);
        }

        [Fact]
        public void RunThroughAllItemsWritesTheResultRecord()
        {
            Start();
            Assert.Equal(EGameState.Game, lauf.GameState);
            Answer("haus");
            Next();
            Answer("Bruck");
            Answer("Bruecke");
            Next();
            Answer("Strand");
            RunOut();
            Next();
            Frames(3);

            Assert.Equal(EGameState.Nothing, lauf.GameState);
            string[] r = Rdat;
            string[] g = r[0].Split(',');
            Assert.Equal("\"g\"", g[0]);
            Assert.Equal(new[] { "2", "2" }, new[] { g[6], g[7] });   // nr solved, fe wrong answers
            Assert.Equal("\"A\"", g[18]);
            Assert.Equal("\"e\",3", r[1]);
            Assert.StartsWith("1,2,-1,", r[2]);                       // attempts, minus for the unsolved item
        }

        [Fact]
        public void ProcessFolderWithASpaceIsRead()
        {
            Directory.CreateDirectory(dir + "Prozess Ordner");
            File.Copy(dir + "CVOR", dir + "Prozess Ordner/CVOR");
            Start(folder: "Prozess Ordner/");
            Assert.Equal(EGameState.Game, lauf.GameState);
        }

        [Fact]
        public void SpaceThatStartsTheTestDoesNotOpenTheAnswer()
        {
            Start(variant: Keys.None);
            Frames(3, Keys.Space);                                      // chooses variant A, still held in the game
            Frames(1);
            Assert.Equal(EGameState.Game, lauf.GameState);
            Assert.False(((EditField)Field(Game, "eingabe")).Visible);
        }

        [Fact]
        public void NegativeVonStartsAtAWholeTask()
        {
            Params("WOERTER,0,0,0", "WOERTER,-3,0,0");
            Start("001");
            float von = (float)Field(Game, "von");
            Assert.Equal(Math.Floor(von), von);
            Assert.NotNull(((string[])Field(Game, "csaVorgabe"))[(int)Field(Game, "Fragennummer")]);
        }

        [Fact]
        public void SkipListIsReadToItsEnd()
        {
            Encoding cp = Encoding.GetEncoding(850);
            File.WriteAllText(dir + "de/WOERTER", File.ReadAllText(dir + "de/WOERTER", cp).Replace("zu 3", "zu 3 /skip"), cp);
            Start();
            Assert.Equal(EGameState.Game, lauf.GameState);
            Assert.Equal("Haus", ((string[])Field(Game, "csaVorgabe"))[(int)Field(Game, "Fragennummer")]);
        }

        [Fact]
        public void AbortKeysWriteTheCancelRecord()
        {
            Start();
            Answer("Haus");
            Next();
            Frames(2, Keys.LeftControl, Keys.Q);

            Assert.Equal(EGameState.Nothing, lauf.GameState);
            Assert.Equal("\"c\",1,7,\"A\",24582,128,0", Rdat[0]);
        }

        [Fact]
        public void VariantChoiceWritesVarAndPicksItsBlock()
        {
            Start(variant: Keys.None);
            Frames(1, Keys.Right);
            Frames(1, Keys.Enter);
            Frames(2);

            Assert.Equal(EGameState.Game, lauf.GameState);
            Assert.False(lauf.Components.Any(c => c is Zennonor));       // Trial's logo is gone
            Assert.StartsWith("B@", File.ReadAllText(dir + "VAR"));
            Assert.Equal("Garten", ((string[])Field(Game, "csaVorgabe"))[(int)Field(Game, "Fragennummer")]);
        }

        [Fact]
        public void TypedCharactersReachTheEditFieldAndBackspaceRemovesOne()
        {
            Start();
            Frames(1, Keys.Space);
            Frames(1);
            EditField eingabe = (EditField)Field(Game, "eingabe");
            Assert.True(eingabe.Visible);
            Type("Brü\rcke");
            Assert.Equal("Brücke", eingabe.text);
            Type("\b\b");
            Assert.Equal("Brüc", eingabe.text);
        }

        /// <summary>Makes the installation a UTF-16 one with this keyboard list; US English is
        /// the current layout. With touch, every frame counts as a touch where the pointer is.</summary>
        private void Unicode(string keyboards, bool touch = false)
        {
            // The Edatei and PRB take the name .txt in UTF-16; the other texts keep their names.
            foreach (string f in new[] { "de/LAUFE", "de/PRB", "de/WOERTER", "INSTRU" })
            {
                string text = File.ReadAllText(dir + f, Encoding.GetEncoding(850));
                File.Delete(dir + f);
                File.WriteAllText(dir + f + (f.Contains("/L") || f.Contains("/P") ? ".txt" : ""), text, Encoding.Unicode);
            }
            File.WriteAllText(dir + "keyboardID.txt", keyboards + "*\r\n");
            File.WriteAllText(dir + "nn.txt", "Musterpraxis Beispielstadt\r\n");
            File.WriteAllText(dir + "8n.txt", "0,0,0,0,0,00001234\r\n");
            if (touch) File.WriteAllText(dir + "CVOR", File.ReadAllText(dir + "CVOR").Replace(",100,2,", ",100,6,"));   // tavs bit 2
            LoadKeyboardLayout("00000409", 1);
        }

        /// <summary>A touch at the middle of the rectangle: the frames that see it.</summary>
        private void Touch(Rectangle r, int frames = 1)
        {
            Mouse.SetPosition(r.Center.X, r.Center.Y);
            Frames(frames);
        }

        [Fact]
        public void Utf16InstallationReadsKeyboardListAndComboLoadsTheLayout()
        {
            Unicode("\"Deutsch\",\"0407\"\r\n\"English (US)\",\"0409\"\r\n");

            Start();
            Assert.True(lauf.isUnicode);
            Assert.Equal(new[] { "Deutsch", "English (US)" }, (string[])Field(Game, "keyboardid"));
            Assert.Equal(1, Field(Game, "comboCursor"));
            Frames(1, Keys.Space);
            Frames(2);
            CpCombo combo = (CpCombo)Field(Game, "cpcombo");
            Assert.True(combo.Visible);
            // What a click on the combo's first row does.
            foreach (string f in new[] { "combomouseclicked", "last" })
                typeof(CpCombo).GetField(f, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(combo, 0);
            Frames(3);

            Assert.Equal(0, Field(Game, "comboCursor"));
            Assert.Equal((IntPtr)0x04070407, GetKeyboardLayout(0));
            LoadKeyboardLayout("00000409", 1);
        }

        private const string FiveLayouts = "\"Deutsch\",\"0407\"\r\n\"English (US)\",\"0409\"\r\n\"Français\",\"040C\"\r\n" +
            "\"Italiano\",\"0410\"\r\n\"Polski\",\"0415\"\r\n";

        [Fact]
        public void HiddenKeyboardComboTakesNoTouch()
        {
            Unicode(FiveLayouts, touch: true);
            Start();
            CpCombo combo = (CpCombo)Field(Game, "cpcombo");
            Assert.False(combo.Visible);                                // the word runs, no input field
            Touch(combo.rect);                                          // where Weiter stands later
            Touch(((Rectangle[])Field(combo, "combotxtrect"))[4], 2);

            Assert.Equal(1, Field(Game, "comboCursor"));
            Assert.Equal((IntPtr)0x04090409, GetKeyboardLayout(0));
            LoadKeyboardLayout("00000409", 1);
        }

        [Fact]
        public void ChoosingALayoutOverOkKeepsTheAnswerOpen()
        {
            Unicode(FiveLayouts, touch: true);
            Start();
            Frames(1, Keys.Space);
            Frames(1);
            Type("Hau");
            CpCombo combo = (CpCombo)Field(Game, "cpcombo");
            Touch(combo.rect);                                          // opens the list
            Rectangle row = ((Rectangle[])Field(combo, "combotxtrect"))[0];
            Assert.True(((LabelasButton)Field(Game, "ok")).rect.Intersects(row));
            Touch(row, 3);

            Assert.True(((EditField)Field(Game, "eingabe")).Visible);
            Assert.Equal(0, Field(Game, "vn"));
            Assert.Equal(0, Field(Game, "comboCursor"));
            LoadKeyboardLayout("00000409", 1);
        }

        [DllImport("libX11.so.6")]
        private static extern IntPtr XOpenDisplay(IntPtr name);
        [DllImport("libX11.so.6")]
        private static extern int XSync(IntPtr display, bool discard);
        [DllImport("libX11.so.6")]
        private static extern int XCloseDisplay(IntPtr display);
        [DllImport("libXtst.so.6")]
        private static extern int XTestFakeButtonEvent(IntPtr display, uint button, bool press, nuint delay);

        /// <summary>A left-button press at the middle of the rectangle on the display, held
        /// through these frames, then released for one frame. SDL reads the button anew only after
        /// the pointer is placed, so it is placed after each change.</summary>
        private void Click(Rectangle r, int frames = 1)
        {
            IntPtr display = XOpenDisplay(IntPtr.Zero);
            foreach (bool press in new[] { true, false })
            {
                XTestFakeButtonEvent(display, 1, press, 0);
                XSync(display, false);
                Touch(r, press ? frames : 1);
            }
            XCloseDisplay(display);
        }

        [Fact]
        public void HeldMouseClickChoosingALayoutOverOkKeepsTheAnswerOpen()
        {
            Unicode(FiveLayouts);
            Start();
            Frames(1, Keys.Space);
            Frames(1);
            Type("Hau");
            CpCombo combo = (CpCombo)Field(Game, "cpcombo");
            Click(combo.rect);                                          // opens the list
            Click(((Rectangle[])Field(combo, "combotxtrect"))[0], 4);   // Deutsch, under OK
            Frames(2);

            Assert.True(((EditField)Field(Game, "eingabe")).Visible);
            Assert.Equal(0, Field(Game, "vn"));
            Assert.Equal((IntPtr)0x04070407, GetKeyboardLayout(0));
            Click(((LabelasButton)Field(Game, "ok")).rect);            // the list closed, OK answers
            Frames(1);
            Assert.Equal(1, Field(Game, "vn"));
            LoadKeyboardLayout("00000409", 1);
        }

        [Fact]
        public void SigCharsComparesTheFirstCharactersAndCountsAMatchOnce()
        {
            // sigchars 4; Straße's two solutions both cut to "Stra".
            Params(",3,0,WOERTER", ",3,4,WOERTER");
            Start("001", Keys.C);
            Answer("Stri");
            Answer("Strassenbahn");
            Next();
            Frames(3);

            string[] g = Rdat[0].Split(',');
            Assert.Equal(new[] { "1", "1" }, new[] { g[6], g[7] });
            Assert.StartsWith("2,", Rdat[2]);
            Assert.Equal(4, Rdat[2].Split(',').Length);            // one attempts, share and item number
        }

        [Fact]
        public void MaxAnswersReachedClosesTheItemToFurtherAnswers()
        {
            Params(",3,0,WOERTER", ",1,0,WOERTER");
            Start("001");
            Answer("Maus");
            Frames(1, Keys.Space);
            Frames(1);
            Assert.False(((EditField)Field(Game, "eingabe")).Visible);
            RunOut();
            Next();
            Frames(3);

            Assert.StartsWith("-1,100.", Rdat[2]);
        }
    }
}
