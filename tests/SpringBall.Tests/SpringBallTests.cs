using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SpringBall;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SpringBall.Tests
{
    /// <summary>
    /// Runs Ball as Program does, on a copy of SpringBall/sample in a temporary folder (the
    /// process folder, so the CVOR paths "./" hold), stepping frames with RunOneFrame. Keys are
    /// held through MonoGame's Keyboard._keys, the paddle through the mouse position or, in the
    /// adaptive subtask (kart bit 14), through Left/Right.
    /// </summary>
    sealed class Run : IDisposable
    {
        const BindingFlags BF = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
        // the platform's list of pressed keys, set when the game object is made
        static List<Keys> held => (List<Keys>)typeof(Keyboard)
            .GetField("_keys", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        readonly string cwd = Directory.GetCurrentDirectory();
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "springball-" + Guid.NewGuid().ToString("N"));
        public readonly Ball Ball;
        public readonly List<EGameState> States = new List<EGameState>();

        static string Sample([CallerFilePath] string me = "") =>
            Path.Combine(Path.GetDirectoryName(me), "..", "..", "SpringBall", "sample");

        /// <param name="cmd">the fixed columns before the process folder: E-file, k, ksc, maus, nn, nprob</param>
        public Run(string cmd, Action<string> edit = null, string folder = "./")
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            foreach (string f in Directory.GetFiles(Sample(), "*", SearchOption.AllDirectories))
            {
                string to = Path.Combine(Dir, Path.GetRelativePath(Sample(), f));
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(f, to);
            }
            edit?.Invoke(Dir);
            Directory.SetCurrentDirectory(Dir);
            Ball = new Ball(cmd + folder);
            held.Clear();
            Ball.IsFixedTimeStep = false;
            Frame();                                           // Initialize: the Trial screen
        }

        public object Game => Get(Ball, "game");
        public static object Get(object o, string f) =>
            o.GetType().GetField(f, BF)?.GetValue(o) ?? o.GetType().GetProperty(f, BF).GetValue(o);
        public static void Set(object o, string f, object v) => o.GetType().GetField(f, BF).SetValue(o, v);
        public int GameInt(string f) => Convert.ToInt32(Get(Game, f));

        /// <summary>One frame with these keys held.</summary>
        public void Frame(params Keys[] keys)
        {
            held.Clear();
            held.AddRange(keys);
            Ball.RunOneFrame();
            if (States.Count == 0 || States[^1] != Ball.GameState) States.Add(Ball.GameState);
        }

        public Func<bool> In(params EGameState[] states) => () => states.Contains(Ball.GameState);

        /// <summary>Steps frames, the keys from the callback, until done.</summary>
        public void Until(Func<Keys[]> keys, Func<bool> done)
        {
            for (int i = 0; i < 20000 && !done(); i++) Frame(keys());
            Assert.True(done());
        }

        public void Until(Keys key, params EGameState[] states) => Until(() => new[] { key }, In(states));

        /// <summary>Steps Game frames until done, the paddle under ball n when catchBall(n) is
        /// true, else one paddle width beside it.</summary>
        public void Play(Func<int, bool> catchBall, Func<bool> done)
        {
            bool keysMode = (bool)Get(Game, "iscursorin");
            Set(Game, "tPause", 0.1f);                         // shorter waits before and after a ball
            Set(Game, "tAuslauf", 0.1f);
            Until(() =>
            {
                int ball = GameInt("xPos") + GameInt("spriteLen") / 2, w = ((Rectangle)Get(Game, "racket")).Width;
                int want = catchBall(GameInt("n")) ? ball : ball + w < GameInt("xRes") - 10 ? ball + w : ball - w;
                if (!keysMode) { Mouse.SetPosition(want, 100); return new Keys[0]; }
                int paddle = GameInt("_mouse_xpos");
                return Math.Abs(want - paddle) < 10 ? new Keys[0] : new[] { want < paddle ? Keys.Left : Keys.Right };
            }, done);
        }

        public string[] RDat(Encoding e = null) => File.ReadAllLines(Path.Combine(Dir, "R.DAT"), e ?? Encoding.ASCII);

        public void Dispose()
        {
            held.Clear();
            Ball.Dispose();
            Directory.SetCurrentDirectory(cwd);
            Directory.Delete(Dir, true);
        }
    }

    public class SpringBallTests
    {
        // E-file BALL1, k 01, ksc (01 plain, 02 adaptive), maus 00, nn, nprob
        const string Plain = "BALL1010100", Adaptive = "BALL1010200";

        [Fact]
        public void MainRunWithoutPracticeWritesTheGRecordAndTheHitsPerBall()
        {
            using var r = new Run(Plain + "00200");
            // the sample's licence line does not check out (the cogcr32 stand-in decodes nothing)
            Assert.Equal("Beispielkunde (Muster) Lic. invalid CNo:00000000", Run.Get(r.Ball, "strLicence"));
            r.Until(Keys.Enter, EGameState.Game);
            int maxHits = r.GameInt("maxHits");
            r.Play(n => n == 1, r.In(EGameState.End));
            string[] rdat = r.RDat();
            string[] g = rdat[0].Split(',');
            Assert.Equal("\"g\"", g[0]);
            Assert.Equal("50.000000", g[1]);                  // aw: maxHits of 2 * maxHits
            Assert.Equal(maxHits.ToString(), g[6]);            // nr: hits
            Assert.Equal(maxHits.ToString(), g[7]);            // fe: hits missed
            Assert.Equal("\"e\",2", rdat[1]);
            Assert.Equal(maxHits + ",0,", rdat[2]);            // caught ball, missed ball
            Assert.Equal(new[] { EGameState.Trial, EGameState.Game, EGameState.Result, EGameState.End }, r.States);
        }

        [Fact]
        public void PracticePathGoesThroughIntroAndAfterTrialBackToTrialThenGame()
        {
            using var r = new Run(Plain + "00101");
            r.Until(Keys.Enter, EGameState.Intro);             // "Ja" is preselected
            r.Until(() => new Keys[0], r.In(EGameState.Game));
            Assert.True((bool)Run.Get(r.Game, "bProbe"));
            r.Play(n => false, r.In(EGameState.AfterTrial));
            r.Frame(Keys.Enter);                               // "Instruktion nochmal" is preselected;
            r.Until(() => new Keys[0], r.In(EGameState.Trial)); // the choice is taken on release
            r.Frame();
            Assert.False((bool)Run.Get(Run.Get(r.Ball, "trial"), "probe"));   // no second offer
            r.Until(Keys.Enter, EGameState.Game);
            Assert.False((bool)Run.Get(r.Game, "bProbe"));
            r.Play(n => false, r.In(EGameState.End));
            Assert.Equal(new[] { EGameState.Trial, EGameState.Intro, EGameState.Game, EGameState.AfterTrial,
                EGameState.Trial, EGameState.Game, EGameState.Result, EGameState.End }, r.States);
            string[] g = r.RDat()[0].Split(',');
            Assert.Equal(256 | 16 | 512, int.Parse(g[22]));   // kused: practice run, instruction again
        }

        [Fact]
        public void AbortKeysInGameWriteTheCRecord()
        {
            using var r = new Run(Plain + "00500");
            r.Until(Keys.Enter, EGameState.Game);
            r.Play(n => false, () => r.GameInt("nCancel") == 1);   // one ball missed
            r.Until(() => new[] { Keys.LeftControl, Keys.Q }, r.In(EGameState.End));
            string[] rdat = r.RDat();
            Assert.StartsWith("\"c\",1,1,\"V\",", rdat[0]);
            Assert.Equal("0,", rdat[1]);
        }

        [Fact]
        public void AdaptiveSubtaskMovesTheStageAfterTwoBadAndTwoGoodBalls()
        {
            using var r = new Run(Adaptive + "00400");
            r.Until(Keys.Enter, EGameState.Game);
            Assert.Equal(3, r.GameInt("kadap"));
            r.Play(n => n >= 3, r.In(EGameState.End));
            string[] rdat = r.RDat();
            string[] g = rdat[0].Split(',');
            int maxHits = r.GameInt("maxHits");
            // bad, bad: 3 -> 2; good, good: 2 -> 3; the stage is written after the hits
            Assert.Equal($"0,0,{maxHits},{maxHits},3223", rdat[2]);
            Assert.Equal("3", g[26]);                           // kadap
            Assert.Equal((36 + 7 * 8).ToString(), g[10]);       // v1: paddle length at stage 3
        }

        [Fact]
        public void ProcessFolderWithASpaceIsRead()
        {
            using var r = new Run(Plain + "00200", dir =>
            {
                Directory.CreateDirectory(Path.Combine(dir, "Prozess Ordner"));
                File.Copy(Path.Combine(dir, "CVOR"), Path.Combine(dir, "Prozess Ordner", "CVOR"));
            }, "Prozess Ordner/");
            Assert.Equal(EGameState.Trial, r.Ball.GameState);
        }

        [Fact]
        public void StageLineShowsWithoutTheHitCount()
        {
            using var r = new Run(Adaptive + "00100", dir =>
            {
                string e = Path.Combine(dir, "de", "BALL1");
                Encoding cp850 = Encoding.GetEncoding(850);
                File.WriteAllText(e, File.ReadAllText(e, cp850).Replace("B110000000100111,", "B110000000100011,"), cp850);
            });
            r.Until(Keys.Enter, EGameState.Game);
            r.Frame();
            Assert.Equal(EGameState.Game, r.Ball.GameState);
        }

        [Fact]
        public void Utf16InstallationIsReadAndWritesRDatInUtf16()
        {
            using var r = new Run(Plain + "00200", dir =>
            {
                Encoding cp850 = Encoding.GetEncoding(850);
                foreach (var (from, to) in new[] { ("de/BALL1", "de/BALL1.txt"), ("de/PRB", "de/PRB.txt"),
                                                    ("INSTRU", "INSTRU"), ("Instrwav", "Instrwav") })
                {
                    string text = File.ReadAllText(Path.Combine(dir, from), cp850);
                    File.Delete(Path.Combine(dir, from));
                    File.WriteAllText(Path.Combine(dir, to), text, Encoding.Unicode);
                }
                // the licence of a Unicode installation: nn.txt (csaPath[9]) and 8n.txt (csaPath[0])
                File.WriteAllText(Path.Combine(dir, "nn.txt"), "Beispielkunde (Muster)\n");
                File.WriteAllText(Path.Combine(dir, "8n.txt"), "0,0,0,0,0,00000000\n");
            });
            Assert.True(r.Ball.isUnicode);
            r.Frame();
            Assert.Equal("SpringBall - Bälle im Spiel halten", Run.Get(Run.Get(r.Ball, "trial"), "instruUeberschrift"));
            Assert.Equal("Beispielkunde (Muster) Lic. invalid CNo:00000000", Run.Get(r.Ball, "strLicence"));
            r.Until(Keys.Escape, EGameState.End);
            byte[] raw = File.ReadAllBytes(Path.Combine(r.Dir, "R.DAT"));
            Assert.Equal(new byte[] { 0xFF, 0xFE, (byte)'"', 0 }, raw.Take(4));
            Assert.StartsWith("\"c\",0,1,\"V\",", r.RDat(Encoding.Unicode)[0]);
        }

        /// <summary>The rules the run rests on, on the Game screen's own ball: maxHits from the
        /// acceleration and ySpeedDec, a hit only with the paddle under the ball, the wall bounce.</summary>
        [Fact]
        public void BallRules()
        {
            using var r = new Run(Plain + "00200");
            r.Until(Keys.Enter, EGameState.Game);
            r.Frame();                                         // the first ball is set up
            object g = r.Game;
            MethodInfo move = g.GetType().GetMethod("BallMove", BindingFlags.Instance | BindingFlags.NonPublic);
            void Move() => move.Invoke(g, new object[] { new GameTime() });
            int yMax = r.GameInt("yMax"), spriteLen = r.GameInt("spriteLen"), yRes = r.GameInt("yRes");
            int xMax = r.GameInt("xMax"), maxHits = r.GameInt("maxHits");
            float maxSpeed = (float)Run.Get(g, "maxSpeed");

            // maxSpeed = sqrt(2 a h), h the drop height in 640x480 units; maxHits counts the
            // bounce speeds maxSpeed, maxSpeed - dec, ... that are >= 0 (acceleration 1, ySpeedDec 5)
            Assert.Equal(Math.Sqrt(2 * 1.0 * (yMax - spriteLen) * 480.0 / yRes), maxSpeed, 3);
            Assert.Equal((int)(maxSpeed / 5f) + 1, maxHits);

            // a ball reaching the paddle level: caught only when the paddle is under it
            void AtPaddle(int paddleX)
            {
                Run.Set(g, "bBallentered", false);
                Run.Set(g, "bNewBall", false);
                Run.Set(g, "bAuslauf", false);
                Run.Set(g, "xSpeed", 0f);
                Run.Set(g, "ySpeed", 0f);
                Run.Set(g, "ySpeedSave", maxSpeed);
                Run.Set(g, "xStart", 300);
                Run.Set(g, "yStart", yMax);
                Run.Set(g, "timeElapsed", 0f);
                Run.Set(g, "nHits", 0);
                Run.Set(g, "_mouse_xpos", paddleX);
                Move();
            }
            int racket = ((Rectangle)Run.Get(g, "racket")).Width;
            AtPaddle(300 + spriteLen / 2 + racket / 2 + 2);    // just past the paddle's end
            Assert.Equal(0, r.GameInt("nHits"));
            Assert.True((bool)Run.Get(g, "bNewBall"));
            AtPaddle(300 + spriteLen / 2 + racket / 2 - 2);    // at its end: still caught
            Assert.Equal(1, r.GameInt("nHits"));
            Assert.False((bool)Run.Get(g, "bNewBall"));
            Assert.Equal(maxSpeed - 5f, (float)Run.Get(g, "ySpeed"));
            Assert.Equal(yMax, r.GameInt("yStart"));

            // the wall bounce: the ball is pinned to the wall, turns and loses xSpeedDec (0.1)
            Run.Set(g, "xStart", xMax - 1);
            Run.Set(g, "yStart", yMax / 2);
            Run.Set(g, "xSpeed", 2f);
            Run.Set(g, "ySpeed", 10f);
            Run.Set(g, "timeElapsed", 0f);
            while ((float)Run.Get(g, "xSpeed") > 0) Move();
            Assert.Equal(xMax, r.GameInt("xPos"));
            Assert.Equal(xMax, r.GameInt("xStart"));
            Assert.Equal(-1.9f, (float)Run.Get(g, "xSpeed"), 4);
            Move();
            Assert.True(r.GameInt("xPos") < xMax);
        }
    }
}
