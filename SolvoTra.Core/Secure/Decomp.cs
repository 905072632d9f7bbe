/*
 * Tracks pitch-period grains through channel 0 of a wave: from the harmonic slice's time it
 * predicts each next grain one period away and searches a bracket for the window whose spectrum
 * differs least from the previous grain's. Tracking runs forward until a boundary or failed
 * search, then restarts at the earliest grain and runs backward, keeping GrainResults in ascending
 * sample order. PostProcessResults clips and trims the list, then a Ramp is built and
 * GenerateCache fills its pitch-adjusted cache. Decomp runs on the caller's thread or on a
 * BackgroundWorker, reading inputs that the Begin methods store in fields first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using REV.Audio;
using NLog;
using SolvoTra.Core.Wave;
using REV.Managed;
using SolvoTra.Managed;
using System.ComponentModel;
using System.Threading;
using SolvoTra.Core.Data;
using SolvoTra.Core.Process;
using System.Diagnostics;

namespace SolvoTra.Core.Secure
{
    /// Did we finish OK or cancel?
    public delegate void FinishedDecompHandler(Ramp ramp);
    public delegate void UpdateDecompHandler(GranularDecomp.ProgressChangedUserState state);

    /// <summary>
    /// Holds the inputs, callbacks and GrainResults of one run; derived classes change only
    /// PostProcessResults, which also decides PlayerType before the Ramp is built.
    /// </summary>
    public class GranularDecomp
    {
        #region Worker Thread

        /// <summary>
        /// Null in synchronous use, so Decomp checks it before polling cancellation or reporting
        /// progress.
        /// </summary>
        BackgroundWorker Worker;
        private HarmonicSlice HarmonicSlice;
        private PartialDocument PartialDocument;
        private FinishedDecompHandler OnFinished;
        private UpdateDecompHandler OnUpdateDecomp;
        private EventHandler OnCancel;
        /// <summary>
        /// Only the first spectrum uses this size; every later sample in the search uses the
        /// document's own WindowSize.
        /// </summary>
        private int WindowSize;

        #endregion Worker Thread

        #region Public Methods

        /// <summary>
        /// Stores everything Decomp reads before starting the worker. BackgroundWorker raises
        /// ProgressChanged and RunWorkerCompleted through the synchronization context current when
        /// RunWorkerAsync is called, so the callbacks land there, not on the worker thread.
        /// </summary>
        public void BeginAsynDecomp(PartialDocument doc, HarmonicSlice slice, int windowSize, FinishedDecompHandler _OnFinished, UpdateDecompHandler _OnUpdateDecomp, EventHandler _OnCancel)
        {
            this.OnFinished = _OnFinished;
            this.OnUpdateDecomp = _OnUpdateDecomp;
            this.OnCancel = _OnCancel;
            this.PartialDocument = doc;
            this.HarmonicSlice = slice;
            this.WindowSize = windowSize;

            Worker = new BackgroundWorker();
            Worker.WorkerReportsProgress = true;
            Worker.WorkerSupportsCancellation = true;

            Worker.DoWork += new DoWorkEventHandler(Worker_DoWork);
            Worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Worker_RunWorkerCompleted);
            Worker.ProgressChanged += new ProgressChangedEventHandler(OnProgressChanged);
            Worker.RunWorkerAsync();
        }

        /// <summary>
        /// Runs the whole search and caching on the calling thread; returns null on any failure,
        /// with the reason only in the log.
        /// </summary>
        public Ramp BeginSyncDecomp(PartialDocument doc, HarmonicSlice slice, int windowSize)
        {
            this.PartialDocument = doc;
            this.HarmonicSlice = slice;
            this.WindowSize = windowSize;

            if (Decomp(out Ramp ramp, windowSize))
            {
                return ramp;
            }

            return null;
        }

        private void OnProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Every ReportProgress call here passes a ProgressChangedUserState, so the cast yields
            // the payload.
            OnUpdateDecomp?.Invoke(e.UserState as ProgressChangedUserState);
        }

        /// <summary>
        /// The ramp is null when Decomp failed, threw or was cancelled, so handlers must accept a
        /// null ramp.
        /// </summary>
        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Reading Result when Error is set would throw, so Error is checked first.
            OnFinished?.Invoke(e.Error == null ? e.Result as Ramp : null);
        }

        private void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            Ramp newRamp;

            // Cancellation also lands here as a false return; e.Cancel is not set, so the
            // completed event cannot tell a cancel from a failure.
            if(false == Decomp(out newRamp, WindowSize))
            {
                e.Result = null;
                return;
            }

            e.Result = newRamp;
        }

        #endregion

        #region Data Members

        /// <summary>
        /// Static, so one injected logger is shared by every instance and by the static search
        /// methods, which check it for null before use.
        /// </summary>
        static NLog.Logger _logger;

        [Unity.Dependency]
        public Logger Logger { 
            get 
            {
                return GranularDecomp._logger;
            } 
            set 
            {
                GranularDecomp._logger = value;
            } 
        }


        /// <summary>
        /// One candidate window: its spectrum, centre sample, harmonic energies and Score, the
        /// summed difference from the previous grain's spectrum, where lower means a closer match.
        /// </summary>
        public struct SpectralSample
        {
            public Complex[] Spectrum;
            public int Index;
            public List<EnergyNode> Energies;
            public float Score;

            public override string ToString()
            {
                return String.Format("Score:{0} Idx:{1}", Score, Index);
            }
        }
    
        /// <summary>
        /// Count is the grain total while tracking, but a running index starting at 0 while
        /// caching.
        /// </summary>
        public class ProgressChangedUserState
        {
            public Grain Grain { get; set; }
            public int Count { get; set; }
            public string Title { get; set; }
        }

        #endregion

        #region Methods

        private static bool SearchForPeakIndex(Complex[] spectralData,
                float freq,
                float sampleRate,
                out Node foundNode)
        {
            // Bins per hertz, taking the spectrum as half the FFT length: 1024 bins at 44100 Hz
            // gives 2048/44100 ≈ 0.0464, so 440 Hz maps to bin 20 after truncation.
            float freqDelta = spectralData.Length * 2 / sampleRate;

            foundNode = new Node();
            int indexFound = (int)(freq * freqDelta);
            int start = indexFound - Constants.KBinSearchWidth;
            // Start at 1 and end at Length - 2 so the i - 1 and i + 1 neighbours are always in range.
            start = Math.Max(1, start);
            int end = indexFound + Constants.KBinSearchWidth;
            // When the expected bin lies past the end, start exceeds end, the loop is empty and
            // the method returns false.
            end = Math.Min(end, spectralData.Length - 2);

            Node? localNode = null;

            // Look for peaks +/- 3 indices of search frequency
            for (int i = start; i <= end; i++)
            {
                // Uses >= so a flat run of equal magnitudes still counts as a peak.
                if(spectralData[i].GetMagnitude() >= spectralData[i - 1].GetMagnitude()  &&
                    spectralData[i].GetMagnitude() >= spectralData[i + 1].GetMagnitude())
                {
                    // The interpolated node carries refined frequency and magnitude; the strongest
                    // local peak in the window wins.
                    Node currentNode = Spectrum.ParabolicPeakInterpolation(i, spectralData, sampleRate,
                        spectralData.Length * 2);

                    if(localNode == null)
                    {
                        localNode = currentNode;
                    }
                    else if (localNode.Value.Magnitude < currentNode.Magnitude)
                    {
                        localNode = currentNode;
                    }
                }
            }

            if(localNode == null)
            {
                return false;
            }

            foundNode = localNode.Value;

            return true;
        }

        /// <summary>
        /// Set during post-processing and handed to the Ramp, so it is only meaningful after
        /// PostProcessResults.
        /// </summary>
        public ePlayerType PlayerType { get; protected set; }

        /// <summary>
        /// Yields one EnergyNode per harmonic from MinimumPartialTracking to MaximumPartialTracking
        /// inclusive, in that order, and an empty list if the minimum exceeds the maximum.
        /// </summary>
        public static List<EnergyNode> GetHarmonicEnergy(PartialDocument partialDocument, Complex[] spectralData,
            float hintFundamental)
        {
            List<EnergyNode> foundEnergies = new List<EnergyNode>();

            float fftFreqDelta = (spectralData.Length * 2) / (float)partialDocument.WaveData.SampleRate;

            for (int k = partialDocument.Properties.MinimumPartialTracking; k <= partialDocument.Properties.MaximumPartialTracking; k++)
            {
                Node foundNode;
                bool guess = false;

                if (false == SearchForPeakIndex(spectralData, hintFundamental * k, partialDocument.WaveData.SampleRate, out foundNode))
                {
                    // Fallback when no local peak is near k times the hint: read the raw bin and
                    // keep the exact harmonic frequency, flagged as a guess.
                    int foundIndex = (int)(hintFundamental * k * fftFreqDelta);
                    // Clamped so harmonics above the last bin read the final bin instead of
                    // running past the array.
                    foundIndex = Math.Max(0, Math.Min(foundIndex, spectralData.Length - 1));
                    foundNode = new Node();
                    foundNode.Frequency = hintFundamental * k;
                    foundNode.Peak = spectralData[foundIndex];
                    guess = true;
                }

                // Index is rounded from the node's frequency, so it can differ from the bin read
                // above: at 0.0464 bins/Hz, 300 Hz reads truncated bin 13 but gets Index 14.
                EnergyNode energyNode = new EnergyNode
                {
                    Harmonic = k,
                    Node = foundNode,
                    Index = (int)Math.Round(foundNode.Frequency * fftFreqDelta),
                    Guess = guess
                };

                foundEnergies.Add(energyNode);
            }

            return foundEnergies;
        }


        private bool Decomp(out Ramp ramp, int windowSize)
        {
            ramp = null;
            GrainResults = new List<Grain>();

            // Slice time in seconds becomes a sample index; 0.5 s at 44100 Hz is sample 22050.
            int indexSample = (int)(HarmonicSlice.Time * PartialDocument.WaveData.SampleRate);
            bool catastrophic = false;
            // Tracking uses channel 0 only; the other channels are only touched later when the
            // cache is written.
            Complex[] spectralData = Spectrum.GetSpectrum(PartialDocument.WaveData.MultiChannelData[0],
                indexSample, HarmonicSlice.Fundamental, PartialDocument.WaveData.SampleRate, windowSize, ref catastrophic);
            if (spectralData == null)
            {
                Logger.Error("Failed to find a valid spectrum at sample index: " + indexSample);

                // Extra hint logged when the start sits within one window of either end of the
                // data.
                if(indexSample < windowSize || 
                    (PartialDocument.WaveData.MultiChannelData[0].Length - indexSample) < windowSize)
                {
                    Logger.Error("Starting search point needs to be at least half a window size ({0}) away from the file boundaries.", windowSize / 2);                    
                }
                return false;
            }

            Grain newGrain = new Grain(PartialDocument.WaveData.SampleRate);
            newGrain.StartIndex = indexSample;
            newGrain.Energies = GetHarmonicEnergy(PartialDocument, spectralData, HarmonicSlice.Fundamental);
            newGrain.Spectrum = spectralData;
            GrainResults.Add(newGrain);

            Grain lastGrain = newGrain;
            bool forward = true;
            // First step is one period of the start grain: 44100 Hz at 220 Hz gives 200 samples.
            int stepInSamples = (int)(PartialDocument.WaveData.SampleRate / lastGrain.WeightedFrequency);
            // Boundaries are fractions of the wave length: 0.1 of 100000 samples puts startSample
            // at 10000.
            int endSample = (int)(this.PartialDocument.Boundaries[1] * PartialDocument.WaveData.Length);
            int startSample = (int)(this.PartialDocument.Boundaries[0] * PartialDocument.WaveData.Length);

            // Exits only through a return: cancellation, or a second stop after the direction has
            // already turned backward.
            while (true)
            {
                if (this.Worker != null && this.Worker.CancellationPending)
                {
                    return false;
                }

                // Predicts the next grain one step from the last one found, in the current
                // direction.
                indexSample = lastGrain.StartIndex + ((forward ? 1 : -1) * stepInSamples);

                // The boundary tests come first and short-circuit, so no spectrum is searched once
                // half the analysis span around the guess would cross a marker.
                if (indexSample + (Spectrum.GetNumberOfSamplesToTake(lastGrain.WeightedFrequency, PartialDocument.WaveData.SampleRate) / 2) > endSample ||
                    indexSample - (Spectrum.GetNumberOfSamplesToTake(lastGrain.WeightedFrequency, PartialDocument.WaveData.SampleRate) / 2) < startSample ||
                    false == FindEnergyMinimum(PartialDocument, 
                    PartialDocument.WaveData.MultiChannelData[0],
                    indexSample,
                    lastGrain,
                    out newGrain))
                {
                    // turn around
                    if (forward)
                    {
                        // Remove the last grain for now since it might be a bad guess; a lone
                        // starting grain stays and takes the first step as its size.
                        if (GrainResults.Count > 1)
                        {
                            GrainResults.RemoveAt(GrainResults.Count - 1);
                        }
                        else
                        {
                            GrainResults[0].Size = stepInSamples;
                        }
                        // Backward tracking starts from the earliest grain, using its size as the
                        // first guess of the period.
                        forward = false;

                        // Prepare to search again
                        lastGrain = GrainResults[0];
                        indexSample = lastGrain.StartIndex;
                        stepInSamples = lastGrain.Size;
                        continue;
                    }

                    // A stop while going backward ends tracking; the list is then post-processed
                    // and either becomes a Ramp or fails.
                    bool success = PostProcessResults(HarmonicSlice.Time);
                    if (success)
                    {
                        // Built after PostProcessResults because that call sets PlayerType and may
                        // replace GrainResults.
                        ramp = new Ramp(PartialDocument, GrainResults, this.PlayerType);

                        // Caching runs inside the same worker, so its progress reports follow the
                        // tracking reports.
                        GenerateCache(ramp);
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }

                if (forward)
                {
                    // The gap to the new grain becomes both the previous grain's size and the next
                    // step, so the step follows the changing period: last at 10000, new at 10195
                    // gives size 195 and a next guess at 10390.
                    lastGrain.Size = newGrain.StartIndex - lastGrain.StartIndex;
                    stepInSamples = lastGrain.Size;

                    GrainResults.Add(newGrain);
                }
                else
                {
                    // Going backward, the new grain's size is the gap to the later grain;
                    // inserting at the front keeps start indices ascending. With the trailing
                    // grain dropped at the turnaround, every grain that remains has a Size.
                    newGrain.Size = lastGrain.StartIndex - newGrain.StartIndex;
                    stepInSamples = newGrain.Size;

                    GrainResults.Insert(0, newGrain);
                }

                lastGrain = newGrain;

                if (null != Worker)
                {
                    // The percentage argument is always 0; listeners get their information from
                    // the user state only.
                    Worker.ReportProgress(0, new ProgressChangedUserState
                        {
                            Count = GrainResults.Count,
                            Grain = newGrain,
                            Title = "Tracking"
                        });
                }
            }
        }

        /// <summary>
        /// Writes a pitch-adjusted copy of each grain's samples and stores it in the Ramp's cache,
        /// keyed by original size, new size and source start.
        /// </summary>
        private void GenerateCache(Ramp ramp)
        {
            var adjustedGrains =
                SolvoTra.Process.GrainAdjustment.InitializeAllGrains(ramp);

            int index = 0;

            // waveData is passed out and refilled for each grain before being added to the
            // cache.
            WaveData waveData;

            foreach(var adjustedGrain in adjustedGrains)
            {
                // Stored on the adjusted grain before the write so the export length and the cache
                // key agree.
                adjustedGrain.SamplesExported = RePitching.ConvertSamplesToExport(ramp.SampleingRate, adjustedGrain.Frequency);

                RePitching.WritePitchAdjusted(PartialDocument.WaveData, 
                    adjustedGrain.Grain.StartIndex,
                    adjustedGrain.Grain.Size,
                    adjustedGrain.SamplesExported, 
                    out waveData);
                ResampledGrain rsGrain = new ResampledGrain
                {
                     OriginalSize = adjustedGrain.Grain.Size,
                     Size = adjustedGrain.SamplesExported,
                     WavIndex = adjustedGrain.Grain.StartIndex
                };
                ramp.MultiChannelCache.Add(rsGrain, waveData);

                // Count uses post-increment, so the first caching report carries 0.
                if (null != Worker)
                {
                    Worker.ReportProgress(0, new ProgressChangedUserState
                    {
                        Count = index++,
                        Grain = adjustedGrain.Grain,
                        Title = "Caching"
                    });
                }
            }
        }


        /// This function will post process the raw grain data to make sure all data looks
        /// proper - that the grains transition correctly across the timeline and that there
        /// are sufficient grains to actually produce anything. Otherwise false is returned
        /// to indicate failure.
        /// <param name="absoluteTime">The starting time of the search for an initial set of grains</param>
        /// <returns></returns>
        protected virtual bool PostProcessResults(float absoluteTime)
        {
            // Clipping to markers comes first, so trimming and the count check see only grains
            // inside the window.
            AdjustForMarkers();
            TrimEnds();
    
            // Let's be reasonable 5 grains seems like a nice round number
            if (GrainResults.Count < 5)
            {
                // Fewer than five grains is treated as a failed decomposition, including an empty
                // list left by trimming.
                Logger.Error("Too few GRains: {0}", GrainResults.Count);
                return false;
            }

            return true;
        }

        private void AverageSteps()
        {
            List<Grain> recentGrains = new List<Grain>();
            List<int> sizes = new List<int>();
            foreach (Grain grain in GrainResults)
            {
                recentGrains.Add(grain);

                if (recentGrains.Count > 5)
                {
                    recentGrains.RemoveAt(0);
                }

                sizes.Add((int)recentGrains.Average(x => x.Size));
            }

            int i = 0;
            Grain lastGrain = null;
            foreach (Grain grain in GrainResults)
            {
                if (i != 0)
                {
                    int size = sizes[i];
                    grain.StartIndex = lastGrain.StartIndex + size;
                    grain.Size = size;
                }

                i++;
                lastGrain = grain;
            }
        }

        /// <summary>
        /// Compares only the first and last grains; First and Last throw on an empty list, which
        /// TrimEnds guards against.
        /// </summary>
        private bool IsAccelerating
        {
            get
            {
                return GrainResults.First().SizeFrequency < GrainResults.Last().SizeFrequency;
            }
        }

        /// <summary>
        /// Make sure we are accelerating.
        /// </summary>
        protected void TrimEnds()
        {
            // All function present content is accelerating
            this.PlayerType = ePlayerType.Acceleration;

            // No grain is left inside the markers: nothing to trim, the grain count check rejects it.
            if (GrainResults.Count == 0)
            {
                return;
            }

            // A decelerating run is reversed so the trimming below always works on an accelerating
            // order.
            if (false == IsAccelerating)
            {
                // Seems we are decelerating - reverse and trim for acceleration
                this.PlayerType = ePlayerType.Deceleration;
                GrainResults.Reverse();
            }

            // Try trimming off the start so we reaccelerate then trim off the end so we decelerate
            var sortedList = GrainResults.OrderBy(x => x.Size);
            // Sizes are read once the list is in accelerating order; OrderBy is lazy and is
            // evaluated separately by First and Last.
            int smallestSize = sortedList.First().Size;
            int largestSize = sortedList.Last().Size; 


            // Step 1 remove non accelerating grains from the start
            List<Grain> tempList = 
                GrainResults.SkipWhile(x => x.Size < largestSize).ToList();

            // Step 2 trim backwards and scan for largest size until we acceelerate
            tempList.Reverse();
            // After step 1 the list starts at the first largest grain; this keeps everything up to
            // the last smallest one. Sizes 210,220,200,190,185,188 become 220,200,190,185; if the
            // smallest grain comes before the largest, as in 180,200,190, the result is empty.
            tempList = tempList.SkipWhile(x => x.Size > smallestSize).ToList();
            tempList.Reverse();

            // Almost done...
            GrainResults = tempList;

            if(PlayerType == ePlayerType.Deceleration)
            {
                // Restores ascending start order for decelerating results after trimming.
                GrainResults.Reverse();
            }
        }

        /// <summary>
        /// Snap the beginning and end of the composition window if needed.
        /// </summary>
        protected void AdjustForMarkers()
        {
            // Marker positions become sample indices as duration × fraction × sample rate: 10 s ×
            // 0.25 × 44100 gives 110250.
            float startIndex = this.PartialDocument.Duration * 
                this.PartialDocument.Boundaries[0] * this.PartialDocument.WaveData.SampleRate;
            
            float endIndex = this.PartialDocument.Duration * 
                this.PartialDocument.Boundaries[1] * this.PartialDocument.WaveData.SampleRate;

            // Relies on ascending start order: grains before the start are skipped and the first
            // grain at or past the end cuts the list, so start is inclusive and end exclusive.
            GrainResults = GrainResults.SkipWhile(x => x.StartIndex < startIndex).
                TakeWhile(x => x.StartIndex < endIndex).ToList();
        }

        /// <summary>
        /// Given a wave file sample a specific grain. Spectrum and power for now, but
        /// you could extend to anything.
        /// </summary>
        /// <param name="sample"></param>
        /// <param name="partialDocument"></param>
        /// <param name="waveData"></param>
        /// <param name="centreIndex"></param>
        /// <returns></returns>
        public static bool SampleLocation(out SpectralSample sample, PartialDocument partialDocument,
            float[] waveData, int centreIndex, Grain lastFoundGrain, int sampleRate, int windowSize)
        {
            bool catastrophe = false;

            // The previous grain's weighted frequency is the pitch hint, so each candidate is
            // analysed as if it had the same pitch.
            Complex[] spectralTestData = Spectrum.GetSpectrum(waveData, centreIndex, 
                lastFoundGrain.WeightedFrequency, partialDocument.WaveData.SampleRate, 
                partialDocument.WindowSize, ref catastrophe);

            if (spectralTestData == null)
            {
                sample = new SpectralSample();
                return false;
            }

            // Filter the spectral data to remove any bad sample data.
            Spectrum.Filter(spectralTestData,
                lastFoundGrain.WeightedFrequency * (partialDocument.Properties.MinimumPartialTracking - 1),
                partialDocument.WaveData.SampleRate);

            // The catastrophe flag comes from GetSpectrum; such a window is rejected, which fails
            // the whole search that requested it.
            if(catastrophe)
            {
                sample = new SpectralSample();
                return false;
            }

            sample = new SpectralSample();
            sample.Energies = GetHarmonicEnergy(partialDocument, spectralTestData,
                lastFoundGrain.WeightedFrequency);
            sample.Index = centreIndex;
            sample.Spectrum = spectralTestData;
            // Score is the summed magnitude of the bin-by-bin complex difference against the
            // previous grain's spectrum; a lower value means a closer match.
            sample.Score = SubtractEnergies(
                lastFoundGrain.Spectrum,
                spectralTestData);

            return true;
        }

        /// <summary>
        /// This function recursively slices the search domain down generating perturbations to the search domain. Each
        /// pertubation is accessed like a one dimensional function which has a global minimum at
        /// the grain center. There are a few main simplifications:
        /// 1) The minimum sample in the search domain will always be at one of the end points
        /// 1a) Expanding by binary search
        /// 2) Each grain function has a canonical shape
        /// </summary>
        /// <param name="result"></param>
        /// <param name="partialDocument"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <param name="searchDensity"></param>
        /// <param name="lastFoundGrain"></param>
        /// <returns></returns>
        public static bool BinarySearch(out SpectralSample result, PartialDocument partialDocument,
            SpectralSample min, SpectralSample max, int searchDensity, Grain lastFoundGrain)
        {
            // Builds up to searchDensity samples: the two ends plus evenly spaced interior points,
            // where interior indices that repeat the previous one are skipped.
            List<SpectralSample> searchDomain = new List<SpectralSample>(searchDensity);
            int lastIndex = min.Index;
            searchDomain.Add(min);

            for (int i = 1; i < searchDensity - 1; i++)
            {
                // Interpolates from min toward max, so the range also works backward when
                // max.Index is below min.Index.
                int perturbedSearchIndex = (int)(((float)i / searchDensity) * (max.Index - min.Index)) + min.Index;

                if (lastIndex == perturbedSearchIndex)
                {
                    continue;
                }

                lastIndex = perturbedSearchIndex;
               
                SpectralSample currentSearch;

                if (false == SampleLocation(out currentSearch, partialDocument,
                    partialDocument.WaveData.MultiChannelData[0],
                    perturbedSearchIndex, lastFoundGrain, partialDocument.WaveData.SampleRate,
                    partialDocument.WindowSize))
                {
                    result = new SpectralSample();
                    return false;
                }

                searchDomain.Add(currentSearch);
            }

            searchDomain.Add(max);

            // Picks the lowest score, keeping the earliest on ties because the test is strict.
            int minSearchIndex = -1;
            int count = 0;
            foreach(var sample in searchDomain)
            {
                if(minSearchIndex == -1)
                {
                    minSearchIndex = count;
                }

                if (searchDomain[minSearchIndex].Score > sample.Score)
                {
                    minSearchIndex = count;
                }

                count++;
            }

            // Skipped repeats mean the range is narrower than the density in samples, so the
            // search has reached sample resolution and stops here.
            if (searchDomain.Count < searchDensity)
            {
                if(minSearchIndex == 0 || minSearchIndex == (searchDomain.Count - 1))
                {
                    if(null != _logger)
                    {
                        _logger.Debug(String.Format("Warning: Maximum delta occurance. Idx:{0}", searchDomain[minSearchIndex]));
                    }
                }

                result = searchDomain[minSearchIndex];

                return true;
            }

            // A minimum at either end retries the same range more densely: 21, 43, 87, 175, 351,
            // accepting the edge once the density exceeds MaxSearchDensity.
            if (minSearchIndex == 0 || minSearchIndex == (searchDensity - 1))
            {
                if (searchDensity > MaxSearchDensity)
                {
                    if (null != _logger)
                    {
                        _logger.Debug(String.Format("Warning: Maximum delta occurance. Idx:{0}", searchDomain[minSearchIndex]));
                    }
                    result = searchDomain[minSearchIndex];
                    return true;
                }

                return BinarySearch(out result, partialDocument, min, max, (searchDensity * 2) + 1,
                      lastFoundGrain);
            }

            // An interior minimum has neighbours on both sides, so the range narrows to those two
            // samples at the same density until repeats stop it.
            return BinarySearch(out result,
                 partialDocument, searchDomain[minSearchIndex - 1],
                 searchDomain[minSearchIndex + 1], searchDensity,
                 lastFoundGrain);
        }


        /// <summary>
        /// Predicted steps are bracketed by ±5%: last start 10000 and guess 10200 give 10190 to
        /// 10210.
        /// </summary>
        public static float kInitialDrift = 0.05f;
        public static int kInitialSearchDensity = 21;
        public static int MaxSearchDensity = 320;
        
        /// <summary>
        /// Refines a predicted grain start by sampling both ends of the drift bracket and handing
        /// them to BinarySearch.
        /// </summary>
        public static bool FindEnergyMinimum(PartialDocument partialDocument, float[] waveData,
            int hintIndex, Grain lastFoundGrain, out Grain foundGrain)
        {
            // Assigned up front so the out grain exists even when false is returned.
            foundGrain = new Grain(partialDocument.WaveData.SampleRate);

            // Run FFT ad a predicted guess index -- if we have narrower guards
            // we could run FFT forward until we reach a lower energy state
            // Basically a local min search.
            int wavSampleDelta = hintIndex - lastFoundGrain.StartIndex;
            int lhs = (int)(wavSampleDelta * (1.0f - kInitialDrift)) + lastFoundGrain.StartIndex;
            
            SpectralSample sample1;
            if(false == SampleLocation(out sample1, partialDocument, 
                partialDocument.WaveData.MultiChannelData[0], lhs, 
                lastFoundGrain, partialDocument.WaveData.SampleRate, partialDocument.WindowSize))
            {
                return false;
            }

            // Backward steps have a negative delta, so rhs falls before lhs: a delta of -200 from
            // 10000 gives lhs 9810 and rhs 9790.
            int rhs = (int)(wavSampleDelta * (1.0f + kInitialDrift)) + lastFoundGrain.StartIndex;
            SpectralSample sample2;
            if (false == SampleLocation(out sample2, partialDocument,
                partialDocument.WaveData.MultiChannelData[0], rhs,
                lastFoundGrain, partialDocument.WaveData.SampleRate, partialDocument.WindowSize))
            {
                return false;
            }
            
            SpectralSample result;
            if (BinarySearch(out result, partialDocument, 
                sample1, sample2, kInitialSearchDensity, lastFoundGrain))
            {
                // Size is left unset; Decomp fills it from the gap to the neighbouring grain.
                foundGrain.Spectrum = result.Spectrum;
                foundGrain.StartIndex = result.Index;
                foundGrain.Energies = result.Energies;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Length comes from the first array, so the second must be at least as long; two empty
        /// arrays give 0.
        /// </summary>
        public static float SubtractEnergies(Complex[] energies1, Complex[] energies2)
        {
            float diffFound = 0.0f;

            for(int i = 0; i < energies1.Length; i++)
            {
                var diff = energies1[i] - energies2[i];
                diffFound += diff.GetMagnitude();
            }

            return diffFound;
        }

        private float SubtractEnergies(List<EnergyNode> energies1,
            List<EnergyNode> energies2)
        {
            float diffFound = 0.0f;

            for (int i = 0; i < energies1.Count; i++)
            {
                diffFound += (energies1[i].Node.Peak - energies2[i].Node.Peak).GetMagnitude();
            }

            return diffFound;
        }

        #endregion

        #region Stop PRoc

        /// <summary>
        /// Only requests a stop; Decomp sees it at the start of the next tracking step, and the
        /// caching loop does not check it. Without a worker it does nothing.
        /// </summary>
        public void Cancel()
        {
            if(null != Worker)
            {
                Worker.CancelAsync();
            }
        }

        #endregion

        /// <summary>
        /// Replaced rather than mutated by Decomp, AdjustForMarkers and TrimEnds, so references
        /// taken earlier go stale.
        /// </summary>
        public List<Grain> GrainResults = new List<Grain>();
    }
}
