/*
 * Checks the SolvoTra core end to end on synthetic audio. CoreFixture is built once per test class
 * through xUnit's IClassFixture. It writes a 1 s steady tone and a 2 s rising sweep, analyses both
 * into partial documents, and decomposes the sweep into a grain ramp. Every test shares those
 * objects. The tests save and reopen documents with BinaryFormatter, compile ramps and models into
 * byte streams and read their headers at fixed byte offsets, and probe harmonic analysis,
 * re-pitching, loop normalisation, remapping and decomposition at its edges. Tests that alter a
 * ramp mostly work on a clone, but one test changes the shared sweep's control data, and that
 * change stays for later tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading;
using NLog;
using SolvoTra.Core.Data;
using SolvoTra.Core.Process;
using SolvoTra.Core.Secure;
using SolvoTra.Core.Wave;
using SolvoTra.Managed;
using SolvoTra.Process;
using SolvoTra.Wrappers;
using Xunit;
using WaveFile = SolvoTra.Core.WaveFile;
using PartialAnalysis = SolvoTra.Core.Process.PartialAnalysis;

namespace REV.Tests
{
    /// <summary>
    /// Made once: a steady 110 Hz tone and a 100 to 150 Hz sweep (14 harmonics each) written to
    /// wavs and analysed into documents; the sweep decomposed into a ramp.
    /// </summary>
    public class CoreFixture : IDisposable
    {
        /// <summary>
        /// Every written wav uses this rate. At 22050 Hz a 4096-sample analysis window spans about
        /// 0.19 s.
        /// </summary>
        public const int SampleRate = 22050;
        public const int WindowSize = 4096;
        public static readonly Logger Log = LogManager.GetLogger("Core.Tests");

        /// <summary>
        /// A fresh folder per fixture keeps runs apart. Dispose deletes it together with every file
        /// the tests wrote into it.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "core-tests-" + Guid.NewGuid().ToString("N"));
        public readonly string TonePath, SweepPath;
        public readonly PartialDocument Tone, Sweep;
        public readonly Ramp Ramp;

        public CoreFixture()
        {
            Directory.CreateDirectory(Folder);
            // Tone: 110 Hz held for 1 s, giving 22050 samples. Sweep: 100 + 25t Hz over 2 s, so it
            // rises from 100 to 150 Hz across 44100 samples.
            TonePath = WriteWave("tone", t => 110, 1.0);
            SweepPath = WriteWave("sweep", t => 100 + 25 * t, 2.0);
            Tone = Analyse(TonePath);
            Sweep = Analyse(SweepPath);
            // The sweep is sliced at 1.0 s, where it runs at 100 + 25 × 1 = 125 Hz.
            // GranularDecompositionFollowsTheSweep expects a fundamental of 123 to 127 Hz from
            // this.
            Sweep.Harmonics = HarmonicAnalysis.AutoAnalyse(Sweep, 1.0f);
            // The ramp is also stored on the sweep document, so saving the document carries the
            // grains that PartialIsSavedAndOpenedAgain compares after reopening.
            Ramp = new GranularDecomp { Logger = Log }.BeginSyncDecomp(Sweep, Sweep.Harmonics, Sweep.WindowSize);
            Sweep.Ramp = Ramp;
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }

        /// <summary>
        /// Phase is accumulated sample by sample rather than computed as 2πft, so a changing
        /// frequency gives a continuous waveform without jumps.
        /// </summary>
        string WriteWave(string name, Func<double, double> frequencyAt, double seconds)
        {
            var samples = new float[(int)(seconds * SampleRate)];
            double phase = 0;
            for (int i = 0; i < samples.Length; i++)
            {
                // There are 14 harmonics at 0.06 each, so the peak is at most 0.84. That stays
                // inside the unit range, which PCM conversion would otherwise clip. The top
                // harmonic of the tone is 14 × 110 = 1540 Hz, far below the 11025 Hz Nyquist
                // limit.
                for (int k = 1; k <= 14; k++) samples[i] += 0.06f * (float)Math.Sin(k * phase);
                // Each step advances the phase by one sample's share of the current frequency. At
                // 110 Hz this is 2π × 110 / 22050, about 0.0313 rad per sample.
                phase += 2 * Math.PI * frequencyAt(i / (double)SampleRate) / SampleRate;
            }
            var path = Path.Combine(Folder, name + ".wav");
            WaveFile.CreateWave(new WaveData(name, new[] { samples }, SampleRate)).WriteWaveFile(path);
            return path;
        }

        static PartialDocument Analyse(string path)
        {
            PartialDocument result = null;
            var done = new ManualResetEventSlim();
            var analysis = new PartialAnalysis { Logger = Log };
            // The document comes back through the callback, so the fixture blocks on the event.
            // The call must return true, and the callback must arrive within 60 s; otherwise
            // construction fails.
            Assert.True(analysis.AnalyseWaveFile(path, WindowSize, doc => { result = doc; done.Set(); }, null));
            Assert.True(done.Wait(60000));
            return result;
        }

        /// <summary>
        /// Tests write files with the same BinaryFormatter the open methods read. This lets them
        /// build files of any content, including types the readers must refuse.
        /// </summary>
        public static void Save(object document, string path)
        {
            using (var fs = File.Create(path)) new BinaryFormatter().Serialize(fs, document);
        }
    }

    public class CoreJobsTests : IClassFixture<CoreFixture>
    {
        readonly CoreFixture f;
        public CoreJobsTests(CoreFixture fixture) { f = fixture; }

        /// <summary>
        /// These helpers read a 4-byte ASCII id or a 32-bit integer at a byte offset of a compiled
        /// stream. BitConverter uses the machine's byte order, which is little-endian on the usual
        /// platforms.
        /// </summary>
        static string Id(byte[] data, uint at) { return Encoding.ASCII.GetString(data, (int)at, 4); }
        static int Int(byte[] data, uint at) { return BitConverter.ToInt32(data, (int)at); }
        static uint UInt(byte[] data, uint at) { return BitConverter.ToUInt32(data, (int)at); }

        /// <summary>
        /// Compiles a ramp with the default properties and the fixture's window size. With
        /// metaDataOnly set, the stream leaves out the sample data;
        /// GrainStreamLeavesOutDeletedGrainsAndDataWhenAsked checks this.
        /// </summary>
        static byte[] CompileGrain(Ramp ramp, bool metaDataOnly = false)
        {
            var properties = CreateProperties.Default();
            properties.WindowSize = CoreFixture.WindowSize;
            properties.MetaDataOnly = metaDataOnly;
            return new GranularBinarySerialization().Serialize(ramp, properties, (GranularModelControlData)null);
        }

        [Fact]
        public void WavIsAnalysedIntoPartialsAtTheToneHarmonics()
        {
            Assert.Equal("tone", f.Tone.Properties.Name);
            for (int k = 1; k <= 14; k++)
            {
                // For harmonic k, this takes the longest partial whose middle node lies within 2
                // Hz of 110k. For k = 3 that is 328 to 332 Hz. First throws when no partial
                // matches, which fails the test.
                var partial = f.Tone.Partials.OrderByDescending(p => p.Nodes.Count).First(p => Math.Abs(p.Nodes[p.Nodes.Count / 2].Frequency - 110 * k) < 2);
                Assert.True(partial.EndTime - partial.StartTime > 0.5f, "harmonic " + k + " is not held");
            }
            // The highest tone harmonic is 14 × 110 = 1540 Hz, so the analysed maximum must lie
            // near it.
            Assert.InRange(f.Tone.MaxFrequency, 1530, 1560);
        }

        [Fact]
        public void HarmonicAnalysisFindsTheFundamental()
        {
            var auto = HarmonicAnalysis.AutoAnalyse(f.Tone, 0.5f);
            Assert.InRange(auto.Fundamental, 109, 111);
            Assert.True(auto.Harmony.Count >= 9);

            // Naming 330 Hz as harmonic 3 gives a fundamental of 330 / 3 = 110 Hz. The slice holds
            // harmonics 1 to 13, and harmonic 5 sits near 5 × 110 = 550 Hz.
            var manual = HarmonicAnalysis.Analyse(f.Tone, 0.5f, 330, 3);
            Assert.InRange(manual.Fundamental, 109, 111);
            Assert.Equal(Enumerable.Range(1, 13), manual.Harmony.Keys.OrderBy(x => x));
            Assert.InRange(manual.Harmony[5].Node.Frequency, 548, 552);

            // Up an octave: harmonic 2k becomes k and the odd ones are dropped.
            manual.ShiftFundamental(1);
            // The even keys 2, 4, …, 12 become 1 to 6. New harmonic 2 is old harmonic 4, about 440
            // Hz, and the fundamental doubles to about 220 Hz.
            Assert.Equal(Enumerable.Range(1, 6), manual.Harmony.Keys.OrderBy(x => x));
            Assert.InRange(manual.Harmony[2].Node.Frequency, 438, 442);
            Assert.InRange(manual.Fundamental, 219, 221);

            // The tone ends at 1 s: no partial is alive later, and the slice is empty.
            Assert.Empty(HarmonicAnalysis.Analyse(f.Tone, 5f, 330, 3).Harmony);
        }

        [Fact]
        public void PartialIsSavedAndOpenedAgain()
        {
            var path = Path.Combine(f.Folder, "saved.partial");
            // This writes to the shared fixture document, so the value 123 read back proves the
            // control data was saved. The change stays on f.Sweep for every later test.
            f.Sweep.GranularModelControlData.CrossfadeDuration = 123;
            CoreFixture.Save(f.Sweep, path);

            // The asserts show what opening does: it records the path in FileName, rebuilds Cache,
            // makes the ramp share the document's WaveData object, and leaves LargestFrame at 0.
            var opened = PartialDocument.OpenPartialDocument(path);
            Assert.Equal(path, opened.FileName);
            Assert.Equal(123, opened.GranularModelControlData.CrossfadeDuration);
            Assert.Equal(f.Sweep.Partials.Count, opened.Partials.Count);
            Assert.Equal(f.Sweep.Partials[3].Nodes.Select(x => x.Frequency), opened.Partials[3].Nodes.Select(x => x.Frequency));
            Assert.Equal(f.Sweep.WaveData[0], opened.WaveData[0]);
            Assert.Equal(f.Ramp.Grains.Select(x => x.StartIndex), opened.Ramp.Grains.Select(x => x.StartIndex));
            Assert.Same(opened.WaveData, opened.Ramp.WaveData);
            Assert.NotNull(opened.Cache);
            Assert.Equal(f.Sweep.Harmonics.Fundamental, opened.Harmonics.Fundamental);
            Assert.Equal(0, opened.LargestFrame);
        }

        /// <summary>
        /// The comparer is marked Serializable and defined in this test assembly, so the saved
        /// dictionary carries a type that the document reader has to refuse.
        /// </summary>
        [Serializable]
        class AnyEquality : IEqualityComparer<int>
        {
            public bool Equals(int x, int y) { return x == y; }
            public int GetHashCode(int x) { return x; }
        }

        [Fact]
        public void FilesHoldingOtherTypesAreRefused()
        {
            // A document whose harmonics dictionary carries a comparer of this assembly.
            var document = new PartialDocument { Harmonics = new HarmonicSlice() };
            document.Harmonics.Harmony = new Dictionary<int, HarmonicNode>(new AnyEquality());
            var partial = Path.Combine(f.Folder, "othertype.partial");
            CoreFixture.Save(document, partial);
            // The partial reader and the model reader each throw SerializationException for a file
            // whose graph holds a type they do not accept. Here that is the test comparer, and for
            // the model a System.Version.
            Assert.Throws<SerializationException>(() => PartialDocument.OpenPartialDocument(partial));

            var model = Path.Combine(f.Folder, "version.model");
            CoreFixture.Save(new Version(1, 2), model);
            Assert.Throws<SerializationException>(() => Model.LoadSessionFromFile(model));
        }

        [Fact]
        public void AnalysisOfASilentWavReportsNoDocument()
        {
            var silent = Path.Combine(f.Folder, "silent.wav");
            WaveFile.CreateWave(new WaveData("silent", new[] { new float[CoreFixture.SampleRate] }, CoreFixture.SampleRate)).WriteWaveFile(silent);
            // The result is preset to a real document, so Assert.Null proves that the callback ran
            // and handed over null.
            PartialDocument result = f.Tone;
            var done = new ManualResetEventSlim();
            // The wav is one second of zeros in mono. Starting the analysis still succeeds, and
            // the silence is reported as a null document.
            Assert.True(new PartialAnalysis { Logger = CoreFixture.Log }.AnalyseWaveFile(silent, CoreFixture.WindowSize, doc => { result = doc; done.Set(); }, null));
            Assert.True(done.Wait(30000));
            Assert.Null(result);
        }

        [Fact]
        public void MappingOntoAnotherWavLeavesTheSourceDocument()
        {
            var target = Path.Combine(f.Folder, "target.wav");
            File.Copy(f.SweepPath, target);
            var source = new PartialDocument { WaveData = f.Sweep.WaveData, Ramp = f.Ramp, Properties = new Properties { Name = "source" } };
            // The mapped document takes its name from the target file, "target" from target.wav,
            // while the source keeps "source".
            var mapped = MapGrainRamp.Map(source, new WaveFile(target));
            Assert.Equal("target", mapped.Properties.Name);
            Assert.Equal("source", source.Properties.Name);
        }

        [Fact]
        public void PitchedLeadInIsTheTwentySamplesBeforeTheGrain()
        {
            // Each sample equals its own index, 0 to 199, so the values read back reveal which
            // source positions were copied. At 44100 Hz, 882 Hz is a period of 44100 / 882 = 50
            // samples, which matches the grain size.
            var wave = new WaveData("ramp", new[] { Enumerable.Range(0, 200).Select(i => (float)i).ToArray() }, 44100);
            var grain = new AdjustedGrain { Grain = new Grain(44100) { StartIndex = 100, Size = 50 }, Frequency = 882 };
            WaveData pitched, leadIn;
            RePitching.WritePitchAdjustedWithCrossfade(grain, 1.5f, wave, out pitched, out leadIn);
            // The asserts fit the 20 source samples before the grain start (indices 80 to 99)
            // stretched by 1.5 into 30 samples. The first sample is therefore 80 and the last lies
            // near 99.
            Assert.Equal(30, leadIn.Length);
            Assert.Equal(80f, leadIn[0][0]);
            Assert.InRange(leadIn[0][29], 98f, 100f);
        }

        [Fact]
        public void LoopsAreNormalizedByTheirLargestMagnitude()
        {
            // NormalizeLoops is private, so it is reached by reflection.
            var normalize = typeof(SolvoTra.Core.SpectralDecomp).GetMethod("NormalizeLoops", BindingFlags.NonPublic | BindingFlags.Instance);
            var loops = new List<SolvoTra.Core.SpectralLoop> { new SolvoTra.Core.SpectralLoop { Output = new[] { 0.5f, -2f } }, new SolvoTra.Core.SpectralLoop { Output = new[] { -0.25f, 0f } } };
            normalize.Invoke(new SolvoTra.Core.SpectralDecomp(), new object[] { loops });
            // The largest magnitude over all loops is 2, so every value is divided by 2: 0.5 →
            // 0.25, -2 → -1, -0.25 → -0.125.
            Assert.Equal(new[] { 0.25f, -1f }, loops[0].Output);
            Assert.Equal(new[] { -0.125f, 0f }, loops[1].Output);

            var silent = new List<SolvoTra.Core.SpectralLoop> { new SolvoTra.Core.SpectralLoop { Output = new float[2] } };
            normalize.Invoke(new SolvoTra.Core.SpectralDecomp(), new object[] { silent });
            // When every value is zero, the output stays zero instead of becoming NaN from a
            // division by zero.
            Assert.Equal(new float[2], silent[0].Output);
        }

        [Fact]
        public void PcmClipsSamplesBeyondTheUnitRange()
        {
            var pcm = WaveFile.ConvertFloatToPCM(new[] { 1.01f, -1.01f, 0.5f });
            // The shorts are read at byte offsets 0, 2 and 4. 1.01 clips to 32767 and -1.01 to
            // -32767, not -32768. 0.5 gives 16383, which is 0.5 × 32767 = 16383.5 truncated.
            Assert.Equal(new short[] { 32767, -32767, 16383 }, new[] { 0, 2, 4 }.Select(i => BitConverter.ToInt16(pcm, i)));
        }

        [Fact]
        public void GranularDecompositionFollowsTheSweep()
        {
            Assert.InRange(f.Sweep.Harmonics.Fundamental, 123, 127);
            Assert.Equal(ePlayerType.Acceleration, f.Ramp.PlayerType);
            // The ramp must cover more than 1.2 s of the 2 s sweep.
            Assert.True(f.Ramp.Duration > 1.2f, "ramp covers " + f.Ramp.Duration + " s");
            foreach (var grain in f.Ramp.Grains)
            {
                // This is the sweep frequency at the grain's midpoint. For example, a grain
                // starting at 0.4 s and lasting 0.01 s expects 100 + 25 × 0.405 ≈ 110.1 Hz, give
                // or take 2%.
                var expected = 100 + 25 * (grain.StartTime + grain.Duration / 2);
                Assert.InRange(grain.SizeFrequency, expected * 0.98f, expected * 1.02f);
            }
            Assert.NotEmpty(f.Ramp.MultiChannelCache);
        }

        [Fact]
        public void GrainStreamHasItsHeaderAndGrainTable()
        {
            // Compiling works on a clone, so whatever compiling does to the ramp stays off the
            // shared one.
            var data = CompileGrain(f.Ramp.Clone() as Ramp);
            var grains = GrainAdjustment.InitializeAllGrains(f.Ramp);
            // Header fields read here: id at 0, grain count at 12, player type at 16, first and
            // last grain frequency at 20 and 24, grain table offset at 36, compressed data offset
            // at 40, sample block offset at 44.
            Assert.Equal("GRN1", Id(data, 0));
            Assert.Equal(grains.Count, Int(data, 12));
            Assert.Equal((int)ePlayerType.Acceleration, Int(data, 16));
            Assert.Equal(grains.First().Frequency, BitConverter.ToSingle(data, 20));
            Assert.Equal(grains.Last().Frequency, BitConverter.ToSingle(data, 24));

            uint table = UInt(data, 36), sampleFile = UInt(data, 44);
            int offset = 0;
            for (int i = 0; i < grains.Count; i++)
            {
                // Table entries are 12 bytes each: a ushort index, a ushort size, a float
                // frequency and an int offset. The size is 44100 / frequency rounded half away
                // from zero, so 110 Hz gives 400.9 → 401. Each offset is the sum of the sizes
                // before it.
                uint at = table + (uint)(12 * i);
                Assert.Equal(i, BitConverter.ToUInt16(data, (int)at));
                int size = BitConverter.ToUInt16(data, (int)at + 2);
                Assert.Equal((int)Math.Round(44100 / grains[i].Frequency, MidpointRounding.AwayFromZero), size);
                Assert.Equal(grains[i].Frequency, BitConverter.ToSingle(data, (int)at + 4));
                Assert.Equal(offset, Int(data, at + 8));
                offset += size;
            }

            // The sample block follows the table directly. At +12 it holds the total sample count.
            // At +24 it holds the data start, which equals header field 40. At +16 it holds the
            // data length, which runs to the end of the stream.
            Assert.Equal(table + 12 * grains.Count, sampleFile);
            Assert.Equal("SMP1", Id(data, sampleFile));
            Assert.Equal(offset, Int(data, sampleFile + 12));
            uint compressed = UInt(data, sampleFile + 24);
            Assert.Equal(UInt(data, 40), compressed);
            Assert.Equal(data.Length, compressed + Int(data, sampleFile + 16));
        }

        [Fact]
        public void ModelStreamHoldsAccelDecelAndIdle()
        {
            var model = new Model { AccelRamp = f.Ramp.Clone() as Ramp };
            model.DecelRamp = new Ramp(f.Sweep, f.Ramp.Grains.ConvertAll(x => (Grain)x.Clone()), ePlayerType.Deceleration);
            model.AssignIdleLoop(new WaveFile(f.TonePath));
            var path = Path.Combine(f.Folder, "saved.Model");
            CoreFixture.Save(model, path);
            // The model is saved and loaded again before compiling, so what gets serialized is the
            // reloaded model.
            model = Model.LoadSessionFromFile(path);

            var data = new AccelDecelModelSerialization().Serialize(model, CreateProperties.Default());
            var header = new AccelDecelModelFileHeader(data);
            Assert.Equal("ADM2", header.ID);
            Assert.Equal(1u, header.Channels);
            Assert.Equal("GRN1", Id(data, header.AccelRampOffset));
            Assert.Equal("GRN1", Id(data, header.DecelRampOffset));
            Assert.Equal((int)ePlayerType.Deceleration, Int(data, header.DecelRampOffset + 16));
            Assert.Equal("SMP1", Id(data, header.IdleSampleFileOffset));

            // Every sample block is reached from the metadata and its data lies after it.
            var blocks = new[] { UInt(data, header.AccelRampOffset + 44), UInt(data, header.DecelRampOffset + 44), header.IdleSampleFileOffset };
            // All blocks lie inside the metadata, and their data follows it back to back in the
            // order accel, decel, idle. Each block's start (+24) must equal the running end, which
            // then grows by the block's length (+16).
            uint end = header.MetaDataSize;
            foreach (var block in blocks)
            {
                Assert.Equal("SMP1", Id(data, block));
                Assert.True(block < header.MetaDataSize);
                Assert.Equal(end, UInt(data, block + 24));
                end += (uint)Int(data, block + 16);
            }
            Assert.Equal(data.Length, (int)end);
            // The accel stream's compressed data offset at 40 equals the model's metadata size, so
            // it points into the shared data area.
            Assert.Equal(header.MetaDataSize, UInt(data, header.AccelRampOffset + 40));
        }

        [Fact]
        public void SpectralDecompositionAndReconstruction()
        {
            var results = new SolvoTra.Core.SpectralDecomp().Analyze(f.Sweep, new SolvoTra.Core.SpectralDecompSettings { WindowSize = CoreFixture.WindowSize, FrequencyHop = 10 });
            // With a 10 Hz frequency hop, the sweep yields 3 to 6 loops. Each loop is one window
            // long, and the loops ascend at least 8 Hz apart.
            Assert.InRange(results.Loops.Count, 3, 6);
            for (int i = 0; i < results.Loops.Count; i++)
            {
                Assert.Equal(CoreFixture.WindowSize, results.Loops[i].Output.Length);
                if (i > 0) Assert.True(results.Loops[i].Frequency >= results.Loops[i - 1].Frequency + 8);
            }
            // The loudest sample over all loops is 1 to three decimals, which matches the
            // normalisation tested above.
            Assert.Equal(1f, results.Loops.Max(x => x.Output.Max(Math.Abs)), 3);

            // Compiling with coherency rebuilds each grain through the spectrum: the first as it
            // was, the later ones blended with the one before, each with the grain's energy.
            var ramp = f.Ramp.Clone() as Ramp;
            ramp.Options = new CompileOptions { CoherancyEnabled = true };
            CompileGrain(ramp);
            foreach (var grain in GrainAdjustment.InitializeAllGrains(ramp))
            {
                int size = (int)Math.Round(44100 / grain.Frequency, MidpointRounding.AwayFromZero);
                // The rebuilt grain is looked up by original size, resampled size and start index,
                // and channel 0 is taken.
                var rebuilt = ramp.MultiChannelCache[new ResampledGrain { OriginalSize = grain.Grain.Size, Size = size, WavIndex = grain.Grain.StartIndex }][0];
                var direct = RePitching.Process(f.Sweep.WaveData[0].Skip(grain.Grain.StartIndex).Take(grain.Grain.Size).ToArray(), size);
                double dot = 0, a = 0, b = 0;
                // This accumulates the dot product and both energies. dot / sqrt(a·b) is the
                // cosine similarity of the two grains, and a / b is their energy ratio.
                for (int i = 0; i < size; i++) { dot += rebuilt[i] * direct[i]; a += rebuilt[i] * rebuilt[i]; b += direct[i] * direct[i]; }
                // Only the first grain must match its direct resampling (similarity above 0.99).
                // Every grain must keep its energy within a ratio of 0.8 to 1.25.
                if (grain.Grain == ramp.Grains[0]) Assert.True(dot / Math.Sqrt(a * b) > 0.99);
                Assert.InRange(a / b, 0.8, 1.25);
            }
        }

        [Fact]
        public void RemapperWritesOneWavPerRamp()
        {
            // The folder path ends in a separator because the test builds the file paths by plain
            // concatenation.
            var folder = Path.Combine(f.Folder, "remap") + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(folder);
            var slave = f.Ramp.Clone() as Ramp;
            slave.Name = "slave";
            new MasterSlavePitchRemapper { Logger = CoreFixture.Log }.ExportRemappedFiles(f.Ramp, new[] { slave }, folder, false);

            // Each remapped file must be as long as the master's grain sizes summed. Each file is
            // named REMAPPED_ plus its ramp's name.
            var sizes = GrainAdjustment.InitializeAllGrains(f.Ramp).Sum(x => x.Grain.Size);
            foreach (var name in new[] { "sweep", "slave" })
            {
                var wave = new WaveFile(folder + "REMAPPED_" + name + ".wav");
                Assert.Equal(CoreFixture.SampleRate, (int)wave.SampleRate);
                Assert.Equal(sizes, wave.Data[0].Length);
            }
        }

        [Fact]
        public void ModelChecksItsRamps()
        {
            var noRamp = Path.Combine(f.Folder, "noramp.partial");
            var decel = Path.Combine(f.Folder, "decel.partial");
            CoreFixture.Save(f.Tone, noRamp);
            // This document wraps the sweep's grains in a Deceleration ramp and has no harmonics
            // of its own.
            CoreFixture.Save(new PartialDocument { WaveData = f.Sweep.WaveData, Ramp = new Ramp(f.Sweep, f.Ramp.Grains, ePlayerType.Deceleration) }, decel);

            var model = new Model();
            // Assert.Throws<Exception> passes only for exactly System.Exception, not for a
            // subclass, so these checks also pin the exception type.
            Assert.Contains("does not contain a ramp", Assert.Throws<Exception>(() => model.AssignAccelFile(noRamp)).Message);
            Assert.Contains("is not an acceleration ramp", Assert.Throws<Exception>(() => model.AssignAccelFile(decel)).Message);
            Assert.Contains("You must have an accel ramp", Assert.Throws<Exception>(() => new AccelDecelModelSerialization().Serialize(model, CreateProperties.Default())).Message);
            // The accel file must be refused (it is a deceleration ramp), while the decel file is
            // accepted and keeps its player type.
            model.AssignDecelFile(decel);
            Assert.False(model.DecelRamp.IsAccelerating);

            var stereo = Path.Combine(f.Folder, "stereo.wav");
            WaveFile.CreateWave(new WaveData("stereo", new[] { new float[100], new float[100] }, CoreFixture.SampleRate)).WriteWaveFile(stereo);
            // An idle loop with two channels is refused.
            Assert.Throws<Exception>(() => model.AssignIdleLoop(new WaveFile(stereo)));
        }

        [Fact]
        public void GrainStreamLeavesOutDeletedGrainsAndDataWhenAsked()
        {
            var ramp = f.Ramp.Clone() as Ramp;
            int count = ramp.Grains.Count;
            // Deleting the third grain must drop it from the compiled table, so the count read at
            // 12 falls by one.
            ramp.Grains[2].Deleted = true;
            ramp.Options = new CompileOptions { FitToLine = true };

            var data = CompileGrain(ramp, true);
            Assert.Equal(count - 1, Int(data, 12));
            uint sampleFile = UInt(data, 44);
            // Without sample data, the block's data start (+24) is 0. The header's data offset at
            // 40 equals the stream length, so nothing follows the metadata.
            Assert.Equal(0u, UInt(data, sampleFile + 24));
            Assert.Equal(data.Length, (int)UInt(data, 40));

            // Fitted to a line: equal steps in time give equal steps in frequency.
            var grains = GrainAdjustment.InitializeAllGrains(ramp);
            Assert.DoesNotContain(grains, x => x.Grain.Deleted);
            // This is the frequency step per second between neighbouring grains. After fitting,
            // the steps differ by at most 0.5 Hz/s and average near the sweep's 25 Hz/s.
            var slopes = grains.Skip(1).Select((x, i) => (x.Frequency - grains[i].Frequency) / (x.Grain.StartTime - grains[i].Grain.StartTime)).ToList();
            Assert.InRange(slopes.Max() - slopes.Min(), 0, 0.5f);
            Assert.InRange(slopes.Average(), 22, 28);
        }

        [Fact]
        public void HarmonicSearchNearTheTopBinStaysInRange()
        {
            // 128 Hz at 128-sample windows: one bin per hertz, 64 bins; harmonic 14 of 4.43 Hz
            // lands on bin 62, so the search reaches the top bin.
            var doc = new PartialDocument { WaveData = WaveData.Construct(1, 128, 128) };
            // The spectrum's real part equals its bin index, so magnitude rises toward the top
            // bin.
            var spectrum = Enumerable.Range(0, 64).Select(i => new Complex { Real = i }).ToArray();
            var energies = GranularDecomp.GetHarmonicEnergy(doc, spectrum, 62 / 14f);
            // A fundamental of 62 / 14 ≈ 4.43 Hz must still give all 14 harmonics, the last near
            // 62 Hz, without indexing past bin 63.
            Assert.Equal(14, energies.Count);
            Assert.InRange(energies.Last().Node.Frequency, 61, 63);
        }

        /// <summary>
        /// This decomposition always throws in post processing, to drive the failure path of the
        /// background run.
        /// </summary>
        class FailingDecomp : GranularDecomp
        {
            protected override bool PostProcessResults(float absoluteTime) { throw new InvalidOperationException("post processing failed"); }
        }

        /// <summary>
        /// Runs each posted callback at once on the posting thread and stores any exception. A
        /// throw from the completion path then shows up in Error instead of being lost on another
        /// thread.
        /// </summary>
        class InlineContext : SynchronizationContext
        {
            public Exception Error;
            public override void Post(SendOrPostCallback d, object state) { try { d(state); } catch (Exception e) { Error = e; } }
        }

        /// <summary>
        /// Returns a document with the sweep's wave and the given start and end markers, but no
        /// harmonics or ramp.
        /// </summary>
        PartialDocument Marked(float start, float end)
        {
            return new PartialDocument { WaveData = f.Sweep.WaveData, Properties = f.Sweep.Properties, WindowSize = f.Sweep.WindowSize, Boundaries = new[] { start, end } };
        }

        [Fact]
        public void DecompositionNearOrOutsideTheMarkers()
        {
            // The slice (1.0 s of 2 s) just before the end marker: tracking goes backward from it.
            var ramp = new GranularDecomp { Logger = CoreFixture.Log }.BeginSyncDecomp(Marked(0, 0.515f), f.Sweep.Harmonics, f.Sweep.WindowSize);
            Assert.NotNull(ramp);
            // The backward tracking must still yield more than 100 grains and end close to 1 s.
            Assert.True(ramp.Grains.Count > 100, ramp.Grains.Count + " grains");
            Assert.InRange(ramp.EndTime, 0.95f, 1.02f);

            // The slice before the start marker: no grain inside the markers, so no ramp.
            Assert.Null(new GranularDecomp { Logger = CoreFixture.Log }.BeginSyncDecomp(Marked(0.6f, 1), f.Sweep.Harmonics, f.Sweep.WindowSize));

            // A failing background run finishes with no ramp.
            var context = new InlineContext();
            var old = SynchronizationContext.Current;
            // The context is installed so the async decomposition posts its completion through it.
            // The finally block restores the previous one so other tests on this thread are
            // unaffected.
            SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                // The result is preset to a real ramp, so Assert.Null proves the failing run
                // reported null.
                Ramp result = f.Ramp;
                var finished = new ManualResetEventSlim();
                new FailingDecomp { Logger = CoreFixture.Log }.BeginAsynDecomp(Marked(0.6f, 1), f.Sweep.Harmonics, f.Sweep.WindowSize, r => { result = r; finished.Set(); }, null, null);
                // Waits up to 60 s for either the callback or a captured exception. Error must
                // stay null, which shows the completion did not throw.
                SpinWait.SpinUntil(() => finished.IsSet || context.Error != null, 60000);
                Assert.Null(context.Error);
                Assert.True(finished.IsSet);
                Assert.Null(result);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(old);
            }
        }

        [Fact]
        public void RemapperLeadsInFromASlaveBelowTheMaster()
        {
            var folder = Path.Combine(f.Folder, "lowslave") + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(folder);
            // The first four grains are cloned with 1.5 times their size, which lowers each
            // grain's frequency by 1.5: for example, 401 samples becomes 601. The slave then lies
            // below the master.
            var grains = f.Ramp.Grains.Take(4).Select(x => { var g = (Grain)x.Clone(); g.Size = g.Size * 3 / 2; return g; }).ToList();
            var slave = new Ramp(f.Sweep, grains, ePlayerType.Acceleration) { Name = "low" };
            new MasterSlavePitchRemapper { Logger = CoreFixture.Log }.ExportRemappedFiles(f.Ramp, new[] { slave }, folder, false);

            Assert.True(File.Exists(folder + "REMAPPED_sweep.wav"));
            var master = new WaveFile(folder + "REMAPPED_sweep.wav");
            // The master file comes out longer than the sum of its grain sizes, which shows the
            // extra lead-in written for the lower slave.
            Assert.True(master.Data[0].Length > GrainAdjustment.InitializeAllGrains(f.Ramp).Sum(x => x.Grain.Size));
        }
    }
}
