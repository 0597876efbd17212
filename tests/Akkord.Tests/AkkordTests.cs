/*
 * Drives the Akkord game from start to end under xUnit. Each test builds the game from a command
 * string, steps it frame by frame with chosen keys and time steps, and checks the states it passes
 * through, private fields read by reflection, and the R.DAT and VAR files it writes. Start, Frame,
 * Pass and ThroughPractice move the game along, and Field, Rdat and Edit read state and files.
 * Tests run one at a time because they share the current directory, MonoGame's static key list and
 * Akkord's static fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AkkordTests
{
    /// <summary>
    /// Each test runs Akkord on its own copy of the shipped sample installation (Akkord/sample,
    /// copied beside the tests) as the process folder and current directory, since CVOR's paths
    /// are relative to it. Frames are stepped with RunOneFrame; the game clock is moved on by hand
    /// and keys are held through MonoGame's Keyboard state.
    /// </summary>
    public class AkkordTests : IDisposable
    {
        /// <summary>
        /// MonoGame's private static list of pressed keys; Frame fills it directly so the game sees
        /// keys without a real keyboard.
        /// </summary>
        static readonly FieldInfo keys = typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static);
        /// <summary>
        /// The Game's own GameTime; Frame adds to its TotalGameTime so timed screens advance by a
        /// chosen amount per frame rather than by wall time.
        /// </summary>
        static readonly FieldInfo gameTime = typeof(Microsoft.Xna.Framework.Game).GetField("_gameTime", BindingFlags.NonPublic | BindingFlags.Instance);
        /// <summary>
        /// Code page 850, the encoding of the sample's text files, available only after the
        /// provider is registered in the static constructor.
        /// </summary>
        static readonly Encoding cp850;

        /// <summary>
        /// A new folder for each test instance, so one test's files do not reach another.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "akkord-" + Guid.NewGuid().ToString("N"));
        readonly string oldDir = Directory.GetCurrentDirectory();
        Akkord.Akkord akk;

        /// <summary>
        /// Runs once before the first test, so cp850 is ready for every test that rewrites sample
        /// files.
        /// </summary>
        static AkkordTests()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            cp850 = Encoding.GetEncoding(850);
        }

        /// <summary>
        /// Copies every sample file with its subfolders before any game is built, then makes the
        /// copy the current directory so the game's relative paths resolve into it.
        /// </summary>
        public AkkordTests()
        {
            string sample = Path.Combine(AppContext.BaseDirectory, "sample");
            foreach (string f in Directory.GetFiles(sample, "*", SearchOption.AllDirectories))
            {
                string to = Path.Combine(dir, Path.GetRelativePath(sample, f));
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(f, to);
            }
            Directory.SetCurrentDirectory(dir);
        }

        /// <summary>
        /// The game is disposed first, then the old current directory is restored, and only then is
        /// the temporary folder deleted; akk is null if a test never called Start.
        /// </summary>
        public void Dispose()
        {
            akk?.Dispose();
            Directory.SetCurrentDirectory(oldDir);
            Directory.Delete(dir, true);
        }

        // Edatei AKK01, k, ksc, maus 00, nn, nprob, process folder "./": as Program passes it.
        void Start(string k = "01", string ksc = "01", string nn = "012", string nprob = "00", string folder = "./")
        {
            // The belt's lines are built once per process (static flag); a new game needs its own.
            typeof(Akkord.Akkord).Assembly.GetType("Akkord.Game").GetField("componentsadded", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            // With the defaults the string is "AKK01" + "01" + "01" + "00" + "012" + "00" + "./" =
            // "AKK0101010001200./".
            akk = new Akkord.Akkord("AKK01" + k + ksc + "00" + nn + nprob + folder);
            // Stepping is driven only by Frame and is not paced by the real clock or by window
            // focus.
            akk.IsFixedTimeStep = false;
            akk.InactiveSleepTime = TimeSpan.Zero;
        }

        /// <summary>
        /// Holds exactly the given keys for one frame, releasing any held before, so a following
        /// Frame() with no keys acts as the release that many screens wait for. Returns the state
        /// after the frame.
        /// </summary>
        EGameState Frame(double seconds = 0.1, params Keys[] down)
        {
            var held = (List<Keys>)keys.GetValue(null);           // the game's platform sets it
            held.Clear();
            held.AddRange(down);
            ((GameTime)gameTime.GetValue(akk)).TotalGameTime += TimeSpan.FromSeconds(seconds);
            akk.RunOneFrame();
            return akk.GameState;
        }

        // Steps while the state stays the same, each frame the given time on.
        EGameState Pass(EGameState state, double seconds)
        {
            // Capped at 200 frames, so a screen that never ends gives a wrong state to the
            // assertion instead of hanging the test.
            for (int i = 0; i < 200 && Frame(seconds) == state; i++) { }
            return akk.GameState;
        }

        // Variant A, "Ja" to the practice run, the intro and the practice run: the state after it.
        EGameState ThroughPractice()
        {
            Frame(0.1, Keys.A);
            Frame();
            Frame(0.1, Keys.J);
            Pass(EGameState.Trial, 0.1);
            Pass(EGameState.Intro, 1);
            return Pass(EGameState.Game, 6.5);
        }

        /// <summary>
        /// Reads a private instance field of the game by name; an unknown name makes GetField
        /// return null and this call throw.
        /// </summary>
        object Field(string name) => typeof(Akkord.Akkord).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(akk);

        /// <summary>
        /// R.DAT in the current directory, ASCII unless a UTF-16 test passes Encoding.Unicode.
        /// </summary>
        string[] Rdat(Encoding enc = null) => File.ReadAllLines("R.DAT", enc ?? Encoding.ASCII);

        /// <summary>
        /// Reads, changes and writes back in the same encoding, so unchanged characters keep their
        /// bytes.
        /// </summary>
        void Edit(string file, Encoding enc, Func<string, string> change) => File.WriteAllText(file, change(File.ReadAllText(file, enc)), enc);

        [Fact]
        public void WholeRunWithoutPracticeWritesTheResultAndIntervals()
        {
            Start();
            Assert.Equal(EGameState.Trial, Frame());
            Assert.Contains(" Lic. invalid ", (string)Field("strLicence"));
            Frame(0.1, Keys.A);                                   // variant A
            Frame();
            Assert.Equal(EGameState.Game, Frame(0.1, Keys.Enter)); // no practice offered: Weiter
            // The default nn "012" gives t2 = 6.0 s (see IntervalCountFromNnAndNprob), so each 6.5
            // s frame passes at least one interval.
            Assert.Equal(EGameState.End, Pass(EGameState.Game, 6.5));
            Assert.Equal(EGameState.Result, Frame(0.1, Keys.Enter));
            Assert.Equal(EGameState.Nothing, Frame());

            string[] r = Rdat();
            string[] g = r[0].Split(',');
            Assert.Equal("\"g\"", g[0]);
            Assert.Equal(29, g.Length);
            Assert.Equal("11", g[16]);                            // n: 11 points, 10 intervals
            Assert.Equal("\"A\"", g[18]);
            Assert.Equal("\"e\",10", r[1]);
            // 20 non-empty entries, twice the interval count given on the "e" line.
            Assert.Equal(20, r[2].Split(',', StringSplitOptions.RemoveEmptyEntries).Length);
        }

        [Fact]
        public void PracticePathGoesThroughIntroAndAfterTrialBackToTrialAndGame()
        {
            Start(nprob: "02");
            // The first entry is the state after Initialize; later entries are added at each step,
            // and repeated neighbours are dropped below.
            var seen = new List<EGameState> { Frame() };
            Frame(0.1, Keys.F1);                                   // speaker: plays the instruction
            Frame();
            // F1 followed by a release frame has started the instruction in MediaPlayer.
            Assert.Equal(MediaState.Playing, MediaPlayer.State);
            Frame(0.1, Keys.A);
            Frame();
            seen.Add(Frame(0.1, Keys.J));                          // "Ja": practice run
            seen.Add(Pass(EGameState.Trial, 0.1));
            seen.Add(Pass(EGameState.Intro, 1));
            seen.Add(Pass(EGameState.Game, 6.5));
            Frame(0.1, Keys.Enter);                                // "Instruktion nochmal"
            seen.Add(Pass(EGameState.AfterTrial, 0.1));
            seen.Add(Frame(0.1, Keys.Enter));                      // Weiter
            // Two 6.5 s frames of the main run, which is why the cancel record below reports 2.
            Frame(6.5);
            Frame(6.5);
            seen.Add(Frame(0.1, Keys.LeftControl, Keys.Q));
            var path = seen.Where((s, i) => i == 0 || s != seen[i - 1]).ToArray();
            Assert.Equal(new[] { EGameState.Trial, EGameState.Intro, EGameState.Game, EGameState.AfterTrial, EGameState.Trial, EGameState.Game, EGameState.Result }, path);
            Assert.StartsWith("\"c\",2,", Rdat()[0]);                // cancelled after two intervals
        }

        [Fact]
        public void CancelAfterPracticeAndInstructionReportsNoInterval()
        {
            Start(nprob: "02");
            Frame();
            Assert.Equal(EGameState.AfterTrial, ThroughPractice());
            Frame(0.1, Keys.Enter);                                // "Instruktion nochmal"
            // "Instruktion nochmal" goes back to the variant screen without entering Game, so no
            // interval has passed when Ctrl+Q cancels.
            Assert.Equal(EGameState.Trial, Pass(EGameState.AfterTrial, 0.1));
            Assert.Equal(EGameState.Result, Frame(0.1, Keys.LeftControl, Keys.Q));
            Assert.StartsWith("\"c\",0,", Rdat()[0]);
        }

        [Fact]
        public void ProcessFolderWithASpaceIsRead()
        {
            // The command string now holds a space inside its folder part; reaching Trial shows
            // that CVOR was found in that folder.
            Directory.CreateDirectory("Prozess Ordner");
            File.Copy("CVOR", "Prozess Ordner/CVOR");
            Start(folder: "Prozess Ordner/");
            Assert.Equal(EGameState.Trial, Frame());
        }

        /// <summary>The flap comes fully open for a faulty item in the last frame before the belt
        /// moves on: the item counts as removed rightly.</summary>
        [Fact]
        public void FaultyItemRemovedJustBeforeTheShiftCountsAsRight()
        {
            Start();
            Frame();
            Frame(0.1, Keys.A);
            Frame();
            Assert.Equal(EGameState.Game, Frame(0.1, Keys.Enter));
            Frame(0.001);
            // The belt's members are private, some static, so F looks them up across instance and
            // static, public and private fields.
            Type game = typeof(Akkord.Akkord).Assembly.GetType("Akkord.Game");
            object g = Field("game");
            FieldInfo F(string name) => game.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
            ((int[])F("Band").GetValue(null))[5] = 2;                // a faulty item at the flap
            F("oeffnungsgrad").SetValue(g, 1f);                      // the flap is fully open at the next Draw
            game.GetProperty("aussort_aktiv").SetValue(null, true);
            F("ff").SetValue(g, (int)F("ItemWidth").GetValue(g) / 2 - 2.5f * (float)F("fincr").GetValue(g));
            // The counters are read just before the four 1 ms frames, so only this item's effect
            // is compared.
            int removed = (int)F("Stueck_ausortiert").GetValue(null), wrong = (int)F("Stueck_falsch_aussortiert").GetValue(null);
            for (int i = 0; i < 4; i++) Frame(0.001);
            Assert.Equal(removed + 1, (int)F("Stueck_ausortiert").GetValue(null));
            Assert.Equal(wrong, (int)F("Stueck_falsch_aussortiert").GetValue(null));
        }

        [Fact]
        public void AbortKeysWriteTheCancelRecord()
        {
            Start();
            Frame();
            // Ctrl+Q already works on the variant screen; the frame after Result shows the game
            // has finished writing.
            Assert.Equal(EGameState.Result, Frame(0.1, Keys.LeftControl, Keys.Q));
            Assert.Equal(EGameState.Nothing, Frame());
            Assert.StartsWith("\"c\",0,3,\"V\",0,", Rdat()[0]);
        }

        [Fact]
        public void VariantChoiceWritesTheLetterIntoVar()
        {
            File.WriteAllText("VAR", new string('A', 40));
            // VAR holds 40 letters, so slot 21 is index 20 and the 20 letters before it stay as
            // they were.
            Start(k: "02");                                        // slot (2-1)*20+1 = 21
            Frame();
            Frame(0.1, Keys.B);
            Frame();
            Assert.Equal(EGameState.Game, Frame(0.1, Keys.Enter));
            Assert.Equal(new string('A', 20) + "B" + new string('A', 19), File.ReadAllText("VAR"));
            Frame(0.1, Keys.LeftControl, Keys.Q);
            Assert.Contains(",\"B\",", Rdat()[0]);
        }

        [Fact]
        public void VariantScreenShownAgainStartsItsFocusOnTheFirstVariant()
        {
            Start();
            Frame();
            Frame(0.1, Keys.Right);                                // focus on B
            Frame();
            Frame(0.1, Keys.Enter);
            Frame();
            Assert.Equal(EGameState.Game, Frame(0.1, Keys.Enter));
            // Setting the state by hand sends the next frame to the variant screen again; one
            // Right from A must then select B, index 1.
            akk.GameState = EGameState.Trial;                      // the same screen again
            Frame();
            Frame(0.1, Keys.Right);                                // from A on to B
            Frame();
            Frame(0.1, Keys.Enter);
            Assert.Equal(1, Akkord.Akkord.TrialVariante);
        }

        [Fact]
        public void Utf16InstallationReadsItsTextsAndWritesUtf16Results()
        {
            // The UTF-16 copies of the de files get .txt names and their cp850 originals are
            // removed, so only the UTF-16 texts can be read; INSTRU is rewritten under its own
            // name.
            foreach (var f in new[] { "de/AKK01", "de/PRB", "INSTRU" })
            {
                File.WriteAllText(f == "INSTRU" ? f : f + ".txt", File.ReadAllText(f, cp850), Encoding.Unicode);
                if (f != "INSTRU") File.Delete(f);
            }
            File.WriteAllText("nn.txt", "Beispielkunde\n");        // licence of a Unicode installation
            File.WriteAllText("8n.txt", "0,0,0,0,0,4711\n");       // undecoded: does not check out
            Start();
            Frame();
            Assert.Equal("Stück produziert", ((string[])Field("csaText"))[5]);
            Assert.Equal("Bitte wählen Sie eine Variante.", Field("strWelvar"));
            Assert.Equal("Beispielkunde Lic. invalid CNo:4711", Field("strLicence"));
            Frame(0.1, Keys.LeftControl, Keys.Q);
            // Encoding.Unicode writes the little-endian byte order mark FF FE first.
            Assert.Equal(new byte[] { 0xFF, 0xFE }, File.ReadAllBytes("R.DAT").Take(2));
            Assert.StartsWith("\"c\",", Rdat(Encoding.Unicode)[0]);
        }

        [Fact]
        public void KoreanRendersItsTextsThroughSystemDrawing()
        {
            // The language code sits in CVOR's 25th line (index 24), and the text folder and the
            // CKON5 file carry it too, so all three change together.
            var cvor = File.ReadAllLines("CVOR");
            cvor[0] = cvor[0].Replace(",3,16,", ",0,16,");         // tavs 0: no speech, one button after practice
            cvor[24] = "KR";
            File.WriteAllLines("CVOR", cvor);
            Directory.Move("de", "kr");
            File.Move("CKON5DE", "CKON5KR");
            Start(nprob: "02");
            Frame();
            // KR sets isasian, and the whole run, practice included, must still reach a "g"
            // record.
            Assert.True((bool)Field("isasian"));
            Assert.Equal(EGameState.AfterTrial, ThroughPractice());
            Assert.Equal(EGameState.Game, Frame(0.1, Keys.Enter)); // Weiter
            Assert.Equal(EGameState.End, Pass(EGameState.Game, 6.5));
            Frame(0.1, Keys.Enter);
            Assert.StartsWith("\"g\",", Rdat()[0]);
        }

        [Theory]
        [InlineData("01", EGameState.Trial)]
        [InlineData("02", EGameState.Nothing)]                    // kart b100: no bitmap variant
        public void EdateiSkipsOneBlockPerEarlierSubtask(string ksc, EGameState state)
        {
            // Appends a second block after the sample's own. Subtask 01 reads the first block and
            // reaches Trial; 02 skips one block, lands on the appended one and finishes in the
            // first frame with R.DAT already written.
            File.AppendAllText("de/AKK01", "***\n*\nb100,20,0,0,0.5,0.25,2,2,0,0,prod1.bmp,0\n", cp850);
            Start(ksc: ksc);
            Assert.Equal(state, Frame());
            Assert.Equal(ksc == "02", File.Exists("R.DAT"));
            if (ksc == "02") Assert.Equal("4", Rdat()[0].Split(',')[4]);
        }

        [Theory]
        [InlineData(1, 'A', 'B')]                                  // the letter after the stored one
        [InlineData(1, 'B', 'A')]                                  // past g = 2 back to A
        [InlineData(3, 'B', 'A')]
        [InlineData(4, 'A', 'B')]
        public void CheckVariantModes(int kva, char stored, char written)
        {
            // Replaces the third number of ",32,2,0" in CVOR with the mode under test. The letter
            // is checked after Start alone, with no frame, so the constructor already writes VAR
            // and sets TrialVariante; for example, 'B' gives index 'B' - 'A' = 1.
            Edit("CVOR", Encoding.ASCII, s => s.Replace(",32,2,0", ",32," + kva + ",0"));
            File.WriteAllText("VAR", stored + new string('A', 19));
            Start();
            Assert.Equal(written, File.ReadAllText("VAR")[0]);
            Assert.Equal(written - 'A', Akkord.Akkord.TrialVariante);
        }

        [Theory]
        [InlineData("012", "02", 11, 6.0, 2)]                      // shift 60 s
        [InlineData("012", "10", 11, 6.0, 9)]
        [InlineData("012", "01", 11, 6.0, 2)]                      // at least one interval
        [InlineData("060", "02", 41, 7.5, 2)]                      // shift 300 s
        public void IntervalCountFromNnAndNprob(string nn, string nprob, int points, double t2, int practice)
        {
            // t2 is the shift divided by the intervals: 60 s over 11 - 1 = 10 gives 6.0, and 300 s
            // over 41 - 1 = 40 gives 7.5.
            Start(nn: nn, nprob: nprob);
            Frame();
            Assert.Equal(points, Field("nn"));
            Assert.Equal(t2, Field("t2"));
            Assert.Equal(practice, Field("nprob"));
        }
    }
}
