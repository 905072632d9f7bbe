/*
 * Builds a PartialDocument from a wave file and runs a partial (frequency track) analysis on its
 * first channel on a BackgroundWorker. The resulting lists of FastNode are turned into Partial
 * objects, summary statistics are added, and the finished document is handed to the OnFinished
 * callback. The callbacks, the document, the worker and workDetails are instance fields, so each
 * instance runs one analysis at a time, and starting another one replaces them. Cancel only sets a
 * flag: details_OnUpdate passes it on to the native analysis, and Worker_DoWork checks it again
 * once Analyse returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolvoTra.Core.Wave;
using SolvoTra.Managed;
using SolvoTra.Core.Data;
using NLog;
using Unity;
using System.ComponentModel;
using System.Drawing;
using System.IO;

namespace SolvoTra.Core.Process
{
    public class PartialAnalysis
    {
        [Dependency]
        public Logger Logger { get; set; }

        private BackgroundWorker Worker { get; set; }
        private OnFinishedPartialAnalysis OnFinished { get; set; }
        private ProgressChangedEventHandler OnProgressChanged { get; set; }
        private PartialDocument PartialDocument { get; set; }

        private AnalysisDetails workDetails;

        /// <summary>
        /// Stores the callbacks and the document, then starts the worker and returns true at once.
        /// The analysed document arrives later through OnFinished.
        /// </summary>
        public bool AnalyseSpectrum(PartialDocument partialDocument, OnFinishedPartialAnalysis _OnFinished, ProgressChangedEventHandler _OnProgressChanged)
        {
            OnFinished = _OnFinished;
            OnProgressChanged = _OnProgressChanged;
            PartialDocument = partialDocument;

            BeginAnalysis();
            return true;
        }

        /// <summary>
        /// Returns false if the file does not exist, or if reading it as a WaveFile or WaveData
        /// throws; the exception is logged. Otherwise it starts the analysis and returns true.
        /// </summary>
        public bool AnalyseWaveFile(string waveFileName, int windowSize, OnFinishedPartialAnalysis _OnFinished, ProgressChangedEventHandler _OnProgressChanged)
        {
            var doc = new PartialDocument();

            if (!File.Exists(waveFileName)) return false;

            try
            {
                var waveFile = new WaveFile(waveFileName);

                OnFinished = _OnFinished;
                OnProgressChanged = _OnProgressChanged;
                doc.WaveData = new WaveData(waveFile);
                doc.Properties.Name = Path.GetFileNameWithoutExtension(waveFileName);
                // The output name is the source path with a .spec extension, so C:\a\b.wav becomes
                // C:\a\b.spec.
                doc.FileName = Path.GetDirectoryName(waveFileName) + @"\" + Path.GetFileNameWithoutExtension(waveFileName) + ".spec";

                // A windowSize of 0 means the size is chosen from the file's sample rate.
                if (windowSize == 0) windowSize = WindowFunction.WindowSizeForSampleRate(waveFile.SampleRate);

                doc.WindowSize = windowSize;

                AnalyseSpectrum(doc, _OnFinished, _OnProgressChanged);
                return true;
            }
            catch (Exception e)
            {
                Logger.ErrorException("Failed to parse " + waveFileName, e);
                return false;
            }
        }

        /// <summary>
        /// Needs at least one partial, because First throws on an empty list. Every partial also
        /// needs at least one node, or the inner Max throws. The zoom rectangle is always reset to
        /// the same fixed values.
        /// </summary>
        public static void PostParseStatistics(PartialDocument partialDocument)
        {
            partialDocument.MaxAmplitue = partialDocument.Partials.OrderByDescending(x => x.MaxAmplitude).First().MaxAmplitude;
            partialDocument.MaxFrequency = partialDocument.Partials.Max(x => x.Nodes.Max(y => y.Frequency));
            partialDocument.Properties.ZoomRectangle = new RectangleF(0, 0.9319728f, 1f, 0.06802721f);
        }

        private void BeginAnalysis()
        {
            Worker = new BackgroundWorker();
            Worker.DoWork += Worker_DoWork;
            Worker.WorkerReportsProgress = true;
            Worker.WorkerSupportsCancellation = true;
            Worker.RunWorkerCompleted += Worker_RunWorkerCompleted;
            // BackgroundWorker raises ProgressChanged and RunWorkerCompleted through the
            // synchronization context that was current when RunWorkerAsync ran.
            Worker.ProgressChanged += OnProgressChanged;
            Worker.RunWorkerAsync(null);
        }

        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // On cancellation, OnFinished is never called; a failed analysis gives it null.
            if (e.Cancelled == true) return;
            OnFinished(e.Error == null ? e.Result as PartialDocument : null);
        }

        private void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            workDetails = new AnalysisDetails();
            // Only channel 0 is analysed. The hop is 1/32 of the window, so a window of 8192 gives
            // a hop of 256 samples.
            workDetails.WaveData = PartialDocument.WaveData.MultiChannelData[0];
            workDetails.SampleRate = PartialDocument.WaveData.SampleRate;
            workDetails.WindowSize = PartialDocument.WindowSize;
            workDetails.HopSize = PartialDocument.WindowSize / 32;
            workDetails.CutoffFrequency = Constants.KMaxAnalysisFreq;
            workDetails.MagnitudeThreshold = 1f;
            workDetails.MaxFreqChange = 10f;
            workDetails.OnUpdate += details_OnUpdate;

            var analysis = new Managed.PartialAnalysis();
            List<List<FastNode>> fastPartials;
            analysis.Analyse(workDetails, out fastPartials);

            // Cancellation is checked again after Analyse returns, so a run cancelled late still
            // discards its result and OnFinished is not called.
            if (Worker.CancellationPending)
            {
                e.Cancel = true;
                return;
            }

            // Partials are appended to the document's existing list, not put in place of it.
            FromFastNodes(PartialDocument, fastPartials);

            e.Result = PartialDocument;
        }

        void details_OnUpdate(int currentIndex, int MaxNumber)
        {
            // Progress is given as a percentage; for example, index 50 of 200 reports 25.
            Worker.ReportProgress((int)(100f * currentIndex / MaxNumber));
            if (Worker.CancellationPending)
                workDetails.CancelPending = true;
        }

        /// <summary>
        /// Partials are numbered from 0 in the order of the outer list. Each node's magnitude
        /// becomes the real part of Peak, with an imaginary part of zero.
        /// </summary>
        private void FromFastNodes(PartialDocument partialDocument, List<List<FastNode>> fastNodes)
        {
            int index = 0;

            foreach (var fastNodeList in fastNodes)
            {
                var partial = new Partial(index++);
                foreach (var node in fastNodeList)
                {
                    partial.Add(new Node()
                    {
                        Frequency = node.Frequency,
                        Peak = new Complex() { Imaginary = 0, Real = node.Magnitude },
                        Time = node.Time
                    });
                }

                partialDocument.Partials.Add(partial);
            }

            PostParseStatistics(partialDocument);
        }

        /// <summary>
        /// Does nothing if no analysis has been started.
        /// </summary>
        public void Cancel()
        {
            if (Worker != null)
            {
                Worker.CancelAsync();
            }
        }
    }
}
