/*
 * Runs the utility's command-line entry point in process and checks its exit codes, console text
 * and the files it writes. The Files fixture, shared by every test in the class, makes a temp
 * folder with a synthetic sweep wave and runs the analysis command once to turn it into the
 * .partial that most tests read. Run invokes the private Program.Main by reflection while
 * capturing console output. Several tests write into the same folder and expect output named after
 * the input, such as tone.wav and WaveFileResult.wav, beside it.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using SolvoTra.Core.Data;
using SolvoTra.Core.Wave;
using Xunit;

namespace REV.Tests
{
    /// <summary>
    /// A 5 s engine-like sweep (20 harmonics, 20 Hz to 110 Hz at 11025 Hz) and the .partial that
    /// the analysis command makes from it, with a ramp decomposed from 2.5 s (about 320 grains,
    /// enough for the runtime tests' grains 230-279).
    /// </summary>
    public class Files : IDisposable
    {
        /// <summary>
        /// Unique per fixture, so separate runs don't share files; Dispose removes it with all its
        /// contents.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "revutility-" + Guid.NewGuid().ToString("N"));
        public readonly string Wave, Partial, AnalysisLog;
        /// <summary>
        /// Exit code and console text of the analysis run made in the constructor, kept for the
        /// analysis test.
        /// </summary>
        public readonly int AnalysisCode;

        public Files()
        {
            Directory.CreateDirectory(Dir);
            Wave = WriteSweep("sweep.wav", 1f);
            // The analysis runs once here; tests only read its exit code, log and output file.
            Partial = Path.Combine(Dir, "tone.partial");
            (AnalysisCode, AnalysisLog) = CommandTests.Run("analysis", "file=" + Wave, "output=" + Partial, "windowSize=2048", "time=2.5");
        }

        /// <summary>
        /// Sweep frequency in Hz at t seconds: 20 at 0 s, rising 18 Hz per second to 110 at 5 s.
        /// </summary>
        public static float Frequency(double t) => (float)(20 + 18 * t);

        /// <summary>
        /// Builds one channel of seconds × rate samples; the frequency function defaults to
        /// Frequency.
        /// </summary>
        public string WriteSweep(string name, float gain, int rate = 11025, int seconds = 5, Func<double, float> frequency = null)
        {
            frequency = frequency ?? Frequency;
            var data = new float[seconds * rate];
            double phase = 0;
            for (int i = 0; i < data.Length; i++)
            {
                // Phase accumulates 2π·f/rate per sample, so the frequency can change without
                // phase jumps.
                phase += 2 * Math.PI * frequency((double)i / rate) / rate;
                // Harmonics 1 to 20 with amplitude 1/√k sum to at most about 7.6, so with the 0.1
                // scale a gain of 1 peaks near 0.76, inside full scale.
                data[i] = gain * 0.1f * (float)Enumerable.Range(1, 20).Sum(k => Math.Sin(k * phase) / Math.Sqrt(k));
            }

            var path = Path.Combine(Dir, name);
            SolvoTra.Core.WaveFile.CreateWave(new WaveData(name, new[] { data }, rate)).WriteWaveFile(path);
            return path;
        }

        public void Dispose() => Directory.Delete(Dir, true);
    }

    public class CommandTests : IClassFixture<Files>
    {
        readonly Files files;

        public CommandTests(Files files) { this.files = files; }

        /// <summary>Runs Program.Main as the exe does and returns its exit code and console output.</summary>
        public static (int, string) Run(params string[] args)
        {
            var main = typeof(REV.Utility.ICommandLineApplication).Assembly.GetType("REV.Utility.Program")
                .GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                return ((int)main.Invoke(null, new object[] { args }), output.ToString());
            }
            finally
            {
                Console.SetOut(console);
            }
        }

        string In(string name) => Path.Combine(files.Dir, name);

        /// <summary>
        /// First four bytes as characters, used to check file tags such as GRN1 and ADM2.
        /// </summary>
        static string Head(string file) => new string(File.ReadAllBytes(file).Take(4).Select(x => (char)x).ToArray());

        [Fact]
        public void RefusesBadInput()
        {
            // Argument errors give exit code 1, while a missing file or wrong extension gives 0
            // with a message in the log.
            Assert.Equal((1, true), Check(Run(), "Invalid number of arguments.\nCommands are:"));
            Assert.Equal((1, true), Check(Run("nosuch", "file=x"), "invalid input command"));
            Assert.Equal((1, true), Check(Run("partialTest", "file"), "Failed to parse token \"file\""));
            Assert.Equal((0, true), Check(Run("partialTest", "file=" + In("none.partial")), "does not exist"));
            Assert.Equal((0, true), Check(Run("compilegrain", "file=" + files.Wave, "output=" + In("x.grain")), "File extension should be '.partial'"));
            Assert.Equal((0, true), Check(Run("compilegrain", "file=" + files.Partial, "output=" + In("x.bin")), "Output file extension should be '.grain'"));
            // A rejected output extension must leave no file behind.
            Assert.False(File.Exists(In("x.bin")));
        }

        /// <summary>
        /// Pairs the exit code with whether the log holds the text, so one assertion checks both.
        /// </summary>
        static (int, bool) Check((int code, string log) run, string text) => (run.code, run.log.Contains(text));

        [Fact]
        public void AnalysisMakesAPartialWithAnAcceleratingRamp()
        {
            Assert.Equal(0, files.AnalysisCode);
            Assert.Contains("Found a ramp of", files.AnalysisLog);
            var document = PartialDocument.OpenPartialDocument(files.Partial);
            Assert.NotEmpty(document.Partials);
            // The rising sweep must yield an accelerating ramp; its grain count and the frequency
            // of grain 150 are checked only against loose ranges.
            Assert.True(document.Ramp.IsAccelerating);
            Assert.InRange(document.Ramp.Grains.Count, 280, 400);
            Assert.InRange(document.Ramp.Grains[150].SizeFrequency, 50, 90);
        }

        [Fact]
        public void CompileGrainWritesAGrainFile()
        {
            // The title names the grain in the log, and the written file starts with the GRN1 tag.
            var (code, log) = Run("compilegrain", "file=" + files.Partial, "title=Sweep", "output=" + In("sweep.grain"));
            Assert.Equal(0, code);
            Assert.Contains("Compiling Sweep", log);
            Assert.Equal("GRN1", Head(In("sweep.grain")));
        }

        [Fact]
        public void CompileModelWritesAModFileAndMetaDataOnlyLeavesTheSamplesOut()
        {
            var model = new Model();
            // A model pointing at the partial is saved with BinaryFormatter, the form compilemodel
            // reads.
            model.AssignAccelFile(files.Partial);
            using (var stream = File.Create(In("sweep.model")))
                new BinaryFormatter().Serialize(stream, model);

            Run("compilemodel", "file=" + In("sweep.model"), "sampleRate=22050", "output=" + In("full.mod"));
            Run("compilemodel", "file=" + In("sweep.model"), "metaDataOnly=true", "output=" + In("meta.mod"));
            Assert.Equal("ADM2", Head(In("full.mod")));
            Assert.Equal("ADM2", Head(In("meta.mod")));
            // Both outputs carry the ADM2 tag; without samples, the metadata-only file must be
            // under a quarter of the full one's size.
            Assert.True(new FileInfo(In("meta.mod")).Length * 4 < new FileInfo(In("full.mod")).Length);
        }

        [Fact]
        public void CompileLoopWritesLoopWaves()
        {
            // The output folder must exist before the command runs; the loop waves are named after
            // the source wave, sweep.
            Directory.CreateDirectory(In("loops"));
            Assert.Equal(0, Run("compileloop", "file=" + files.Partial, "outputfolder=" + In("loops")).Item1);
            Assert.NotEmpty(Directory.GetFiles(In("loops"), "sweep-*.wav"));
        }

        [Fact]
        public void CheapCommandsReportWhatTheyRead()
        {
            // partialDump writes tone.wav beside tone.partial, holding all 5 × 11025 = 55125
            // samples.
            Assert.Equal(0, Run("partialDump", "file=" + files.Partial).Item1);
            Assert.Equal(5 * 11025, new SolvoTra.Core.WaveFile(In("tone.wav")).Data[0].Length);

            Assert.Contains("Ramp: sweep, Acceleration", Run("partialTest", "file=" + files.Partial).Item2);
            // 55125 samples at 2 bytes each give the 110250 PCM bytes.
            Assert.Contains("55125 samples, PCM 110250 bytes, ADPCM", Run("compressionTest", "file=" + files.Wave).Item2);

            // One line per 2048-sample frame; from the third on, the peak follows the sweep.
            var frames = Run("chirpZTest", "file=" + files.Wave, "start=10", "end=200", "bins=191", "windowSize=2048").Item2
                .Split('\n').Where(x => x.Contains(" s: peak ")).ToArray();
            // 55125 / 2048 ≈ 26.9, so 26 whole frames; 191 bins over 10 to 200 Hz give 1 Hz
            // spacing.
            Assert.Equal(26, frames.Length);
            foreach (var frame in frames.Skip(2))
            {
                var words = frame.Split(' ');
                // Each peak is checked at its frame's middle, the start time plus 1024/11025 s,
                // and must lie within 3 Hz of the sweep there.
                var middle = float.Parse(words[0]) + 1024f / 11025;
                Assert.InRange(float.Parse(words[3]), Files.Frequency(middle) - 3, Files.Frequency(middle) + 3);
            }
        }

        [Fact]
        public void MapGrainRampPutsTheRampOnAnotherWaveAndRemapperExportsBoth()
        {
            // A half-gain copy of the sweep becomes other.wav; the mapped ramp takes its name from
            // that wave.
            files.WriteSweep("other.wav", 0.5f);
            Run("mapgrainramp", "inputpartial=" + files.Partial, "inputwav=" + In("other.wav"), "output=" + In("other.partial"));
            Assert.Equal("other", PartialDocument.OpenPartialDocument(In("other.partial")).Ramp.Name);

            Directory.CreateDirectory(In("remap"));
            // remapper writes one REMAPPED_ wave for the master and one for each slave into the
            // existing output folder.
            Run("remapper", "master=" + files.Partial, "slaves=" + In("other.partial"), "outputfolder=" + In("remap"));
            Assert.Equal(new[] { "REMAPPED_other.wav", "REMAPPED_sweep.wav" },
                Directory.GetFiles(In("remap")).Select(Path.GetFileName).OrderBy(x => x));
        }

        [Theory]
        [InlineData("runtimeTest1")]
        [InlineData("runtimeTest2")]
        [InlineData("runtimeTest3")]
        [InlineData("runtimeTest4")]
        [InlineData("runtimeTest5")]
        [InlineData("runtimeTest5v2")]
        [InlineData("runtimeTest5v3")]
        [InlineData("runtimeTest6")]
        public void RuntimeTestsWriteWaveFileResult(string command)
        {
            // Deleting the result first makes the existence check prove this run wrote it, and the
            // size over 10000 bytes rules out an empty file.
            var result = In("WaveFileResult.wav");
            File.Delete(result);
            var (code, log) = Run(command, "file=" + files.Partial);
            Assert.Equal(0, code);
            Assert.True(File.Exists(result) && new FileInfo(result).Length > 10000);
            Assert.DoesNotContain("Failed to run command", log);
        }

        /// <summary>
        /// A 20-40 Hz sweep, all of whose grains lie below the curve's 50 Hz top, and a 160-200 Hz
        /// sweep at 8000 Hz, whose 40-sample grains put harmonic 20 at Nyquist and are shorter
        /// than runtimeTest1's 60-sample crossfade.
        /// </summary>
        [Theory]
        [InlineData("runtimeTest1", 11025, 5, 20f, 4f, "2.5")]
        [InlineData("runtimeTest5v3", 11025, 5, 20f, 4f, "2.5")]
        [InlineData("runtimeTest2", 8000, 1, 160f, 40f, "0.3")]
        [InlineData("runtimeTest1", 8000, 1, 160f, 40f, "0.3")]
        public void RuntimeTestsTakeGrainsAtTheEdges(string command, int rate, int seconds, float from, float slope, string time)
        {
            // Each case writes its own wave and partial named after the command, analyses it from
            // the given time, then runs the command on the result.
            var name = command + "-edge";
            var wave = files.WriteSweep(name + ".wav", 1f, rate, seconds, t => (float)(from + slope * t));
            Run("analysis", "file=" + wave, "output=" + In(name + ".partial"), "windowSize=2048", "time=" + time);
            var result = In("WaveFileResult.wav");
            File.Delete(result);
            var log = Run(command, "file=" + In(name + ".partial")).Item2;
            Assert.DoesNotContain("Failed to run command", log);
            Assert.True(File.Exists(result));
        }

        [Fact]
        public void BareFileNamesWriteBesideTheInput()
        {
            // Runs from the fixture folder with bare names, so both outputs must land beside the
            // input; the current directory is process-wide and is restored in finally.
            var directory = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(files.Dir);
            try
            {
                File.Delete(In("tone.wav"));
                File.Delete(In("WaveFileResult.wav"));
                Run("partialDump", "file=tone.partial");
                Run("runtimeTest5", "file=tone.partial");
                Assert.True(File.Exists(In("tone.wav")));
                Assert.True(File.Exists(In("WaveFileResult.wav")));
            }
            finally
            {
                Directory.SetCurrentDirectory(directory);
            }
        }
    }
}
