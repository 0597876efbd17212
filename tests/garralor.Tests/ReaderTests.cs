/*
 * Checks the readers of the installation's files and the shared helper functions against small
 * files whose expected values are known. Each test instance gets its own empty temporary folder
 * from the constructor, writes its input there through Write, constructs a reader on the folder
 * and compares the reader's fields with what the written lines hold. Dispose removes the folder
 * with everything written into it.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using garralor;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace garralor.Tests
{
    /// <summary>
    /// The readers of the installation's files and the common functions, on small files written
    /// into a temporary folder.
    /// </summary>
    public class ReaderTests : IDisposable
    {
        private readonly string dir;

        public ReaderTests()
        {
            // Without this provider Encoding.GetEncoding(850) throws on .NET Core, and the tests
            // that write or read code page 850 files would fail before reaching their asserts.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            // The folder ends in a slash because every file path is built by plain concatenation,
            // dir + name.
            dir = Path.Combine(Path.GetTempPath(), "garralor-" + Guid.NewGuid().ToString("N")) + "/";
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        private void Write(string name, Encoding enc, params string[] lines)
        {
            // Lines are joined with CRLF and a final CRLF is added, so the last line is terminated
            // like the others.
            File.WriteAllText(dir + name, string.Join("\r\n", lines) + "\r\n", enc);
        }

        [Fact]
        public void CvorTakesEachValueFromItsLine()
        {
            // Lines "x1" to "x29" fill the file, and only the lines set below carry real values,
            // so each assert shows which line index its field comes from: index 0 holds the ten
            // comma values, index 2 holds t1, index 5 holds vscan and vtast, indexes 9 to 24 hold
            // the 16 paths, index 26 holds the triple and index 28 holds the wav path.
            var lines = Enumerable.Range(1, 29).Select(n => "x" + n).ToArray();
            lines[0] = "-1,-1,2048,100,3,16,0,32,2,0";
            lines[2] = "1.5";
            lines[5] = "4,16";
            for (int i = 0; i < 16; i++) lines[9 + i] = "p" + i + "/";
            lines[26] = "A01,B,C";
            lines[28] = "wav/";
            Write("CVOR", Encoding.ASCII, lines);

            var cvor = new CVOR(dir);

            Assert.Equal(new[] { -1, -1, 2048, 100, 3, 16, 0, 32, 2, 0 },
                new[] { cvor.xRes, cvor.yRes, cvor.khar, cvor.iMchoiTimerInterval, cvor.tavs, cvor.kmod, cvor.kout, cvor.nBitPPixelDX, cvor.kva, cvor.kfmod });
            Assert.Equal(1.5, cvor.t1);
            Assert.Equal(4, cvor.vscan);
            Assert.Equal(16, cvor.vtast);
            Assert.Equal("p0/", cvor.csaPath[0]);
            Assert.Equal("p15/", cvor.csaPath[15]);
            Assert.Equal("A01", cvor.strGXXTriple);
            Assert.Equal("wav/", cvor.strWavPfadUser);
        }

        [Fact]
        public void PrbReadsLinesByPositionInBothForms()
        {
            // Quoted lines "L1" to "L84" show the reader removing the quotes, and "Jä" shows the
            // umlaut surviving both encodings.
            var lines = Enumerable.Range(1, 84).Select(n => "\"L" + n + "\"").ToArray();
            lines[2] = "Jä";
            lines[82] = "wieder";
            lines[83] = "punkt";
            Write("PRB", Encoding.GetEncoding(850), lines);
            // Given a code page, PRB reads the file named PRB; without one it reads PRB.txt as
            // UTF-16.
            var oem = new PRB(dir, 850);
            Assert.Equal("Jä", oem.strJa);
            Assert.Equal("L25", oem.strWelvar);
            Assert.Equal("L30", oem.strBW);
            Assert.Equal("L71", oem.strWeiter);
            Assert.Equal("L78", oem.strStarteUeb);
            Assert.Equal(new[] { "L79", "L80", "L81", "L82", "W", "P" },
                new[] { oem.strLerndemo, oem.strAbfrage, oem.strOK, oem.strEnter, oem.strWiederholung, oem.strPunkt });

            // The UTF-16 form places its lines differently: wieder is at index 80, Lerndemo and
            // Abfrage follow at 81 and 82, OK and Enter are at 78 and 79, and punkt stays at 83.
            lines[80] = "wieder";
            lines[81] = "L82";
            lines[82] = "L83";
            Write("PRB.txt", Encoding.Unicode, lines);
            var uni = new PRB(dir);
            Assert.Equal("Jä", uni.strJa);
            Assert.Equal(new[] { "L82", "L83", "L79", "L80", "W", "P" },
                new[] { uni.strLerndemo, uni.strAbfrage, uni.strOK, uni.strEnter, uni.strWiederholung, uni.strPunkt });
        }

        [Fact]
        public void PaletteReads64Or16Colours()
        {
            // Line i holds "i,1.5,255-i", so entry 63 becomes (63, 1.5, 192), with each component
            // kept as written.
            Write("stdvga64", Encoding.ASCII, Enumerable.Range(0, 64).Select(i => i + ",1.5," + (255 - i)).ToArray());
            var pal64 = new PAL64(dir, "stdvga64").Pal64;
            Assert.Equal(new Vector3(63, 1.5f, 192), pal64[63]);

            Write("pal16", Encoding.ASCII, Enumerable.Range(0, 16).Select(i => "9,9," + i).ToArray());
            var pal16 = new PAL64(dir, "pal16").Pal16;
            Assert.Equal(new Vector3(9, 9, 15), pal16[15]);
            // Pal16 has an index 16 beyond the file's sixteen lines, and that entry stays zero.
            Assert.Equal(Vector3.Zero, pal16[16]);
        }

        [Fact]
        public void CharsetTakesTheLastMatchingLine()
        {
            // "de" on the third line matches "DE", so matching ignores case, and the last matching
            // line wins over the first; a code with no line, such as RU, gets 0 and Arial.
            Write("charset", Encoding.ASCII, "DE,0,Arial", "FR,1,Times", "de,2,'Verdana'");
            var de = new Charset(dir, "DE");
            Assert.Equal(2, de._charset);
            Assert.Equal("Verdana", de.strMainFont);
            var ru = new Charset(dir, "RU");
            Assert.Equal(0, ru._charset);
            Assert.Equal("Arial", ru.strMainFont);
        }

        [Fact]
        public void InstructionSkipsTheVersionAndKeepsTheRestAsText()
        {
            // The first line is skipped; the title and the separator come next, and every
            // remaining line is joined into the text with CRLF, including a trailing one.
            Write("INSTRU", Encoding.GetEncoding(850), "1", "Anweisung", "---", "Erste Zeile", "Zweite Zeile für Sie");
            var ins = new Instruction(dir, 850);
            Assert.Equal("Anweisung", ins.Ueberschrift);
            Assert.Equal("---", ins.Trennlinie);
            Assert.Equal("Erste Zeile\r\nZweite Zeile für Sie\r\n", ins.InstruText);
        }

        [Fact]
        public void CommandlineSplitsFixedColumns()
        {
            // The columns are five characters for the Edatei, two each for k, ksc and maus, three
            // for nn and two for nprob; the remainder is the process folder, kept with its space
            // and wrapped in quotes.
            var cl = new Commandline("AKK0101020300412/tmp/a b/");
            Assert.Equal("AKK01", cl.strEdatei);
            Assert.Equal(new[] { 1, 2, 3, 4, 12 }, new[] { cl.k, cl.ksc, cl.maus, cl.nn, cl.nprob });
            Assert.Equal("\"/tmp/a b/\"", cl.strProzess);
        }

        [Fact]
        public void LwegStopsAtTheLineWithExactlyNStars()
        {
            var cf = new CommonFunctions();
            // "****" and "**" do not count, and "***Name" does, leaving the reader after it; the
            // second call finds no such line and returns false.
            using (var sr = new StreamReader(new MemoryStream(Encoding.ASCII.GetBytes("a\n****\n**\n***Name\nrest\n"))))
            {
                Assert.True(cf.Lweg(sr, 3));
                Assert.Equal("rest", sr.ReadLine());
                Assert.False(cf.Lweg(sr, 3));
            }
        }

        [Fact]
        public void NumbersAndBits()
        {
            var cf = new CommonFunctions();
            // A B after a leading space marks binary, so "101" gives 5; a plain number is read as
            // decimal.
            Assert.Equal(5, cf.fntonum(" B101"));
            Assert.Equal(42, cf.fntonum("42"));
            // The second argument is a bit index: 5 is binary 101, so bit 2 is set and bit 1 is
            // clear.
            Assert.True(cf.fnisbit(5, 2));
            Assert.False(cf.fnisbit(5, 1));
        }

        [Fact]
        public void ButtonTextMatchesDigitAndUmlautKeys()
        {
            var cf = new CommonFunctions();
            // The first character of the text is compared with the key, so a digit matches both
            // the top-row key and the numpad key, and Ä matches OemQuotes.
            Assert.True(cf.CheckButtonText("5 weiter", Keys.D5));
            Assert.True(cf.CheckButtonText("5 weiter", Keys.NumPad5));
            Assert.True(cf.CheckButtonText("Ändern", Keys.OemQuotes));
            Assert.True(cf.CheckButtonText("Ja", Keys.J));
            Assert.False(cf.CheckButtonText("Ja", Keys.N));
        }

        [Fact]
        public void LicenceLinesReadAsInvalidThroughTheStandIn()
        {
            // The first eight characters of the fifth line become the number after CNo:, and the
            // text after the following four characters becomes the name.
            Write("CKON5DE", Encoding.UTF8, "1", "2", "3", "4", "000012340999Muster Kunde GmbH Berlin");
            var ckon = new CheckCustomer(dir + "CKON5DE");
            Assert.False(ckon.ValidLicence);
            Assert.Equal("Muster Kunde GmbH Berlin Lic. invalid CNo:00001234", ckon.Licence);

            // The second constructor takes the name from nn.txt and the number from the sixth
            // comma field of 8n.txt.
            Write("nn.txt", Encoding.UTF8, "Muster Kunde GmbH");
            Write("8n.txt", Encoding.UTF8, "0,0,0,0,0,00001234");
            var nn = new CheckCustomer(dir, dir);
            Assert.False(nn.ValidLicence);
            Assert.Equal("Muster Kunde GmbH Lic. invalid CNo:00001234", nn.Licence);
        }
    }
}
