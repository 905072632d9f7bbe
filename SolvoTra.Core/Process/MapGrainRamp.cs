/*
 * Builds a new partial document for a target wave file, reusing the settings and ramp of an
 * existing document. The sample rate and sample count must match, or it throws. It then analyses
 * the new spectrum, blocking the calling thread until the analysis callback fires. Last, it gives
 * the document a cloned ramp bound to the new wave data.
 */
using System;

using SolvoTra.Core.Analysis;

using SolvoTra.Core.Data;
using SolvoTra.Core.Wave;

using System.IO;
using SolvoTra.Core.Track;

using System.Threading;

namespace SolvoTra.Core.Process
{
    public class MapGrainRamp
    {
        public static PartialDocument Map(PartialDocument inputDoc, WaveFile targetWaveFile)
        {
            if (inputDoc.WaveData.SampleRate != targetWaveFile.SampleRate)
            {
                throw new Exception("Sample rates of two files do not match");
            }

            int inputSampleLength = inputDoc.WaveData.Length;
            // The target's length is read from its first channel only.
            int targetSampleLength = targetWaveFile.Data[0].Length;

            if (inputSampleLength != targetSampleLength)
            {
                throw new Exception("Wave files length's do not match. Source:" + inputSampleLength + " vs Target:" + targetSampleLength);
            }

            PartialDocument newInputDoc = new PartialDocument();

            newInputDoc.WaveData = new WaveData(targetWaveFile);

            newInputDoc.CompileOptions = inputDoc.CompileOptions;

            newInputDoc.Properties = (Properties)inputDoc.Properties.Clone();
            newInputDoc.Properties.Name = Path.GetFileNameWithoutExtension(targetWaveFile.Filename);

            newInputDoc.WindowSize = inputDoc.WindowSize;

            PartialAnalysis doAnalysis = new PartialAnalysis();
            bool complete = false;
            // The analysis reports completion through this callback, which sets the flag polled
            // below every 50 ms.
            doAnalysis.AnalyseSpectrum(newInputDoc, (PartialDocument doc) => { complete = true; }, null);
            while(complete == false)
            {
                Thread.Sleep(50);
            }

            // The ramp is cloned only after analysis finishes. Its multi-channel cache is cleared
            // and its wave data is repointed, so nothing derived from the input's audio carries
            // over.
            newInputDoc.Ramp = (Ramp)inputDoc.Ramp.Clone();
            newInputDoc.Ramp.MultiChannelCache.Clear();
            newInputDoc.Ramp.Name = newInputDoc.Properties.Name;
            newInputDoc.Ramp.WaveData = newInputDoc.WaveData;
            

            return newInputDoc;
        }
    }
}
