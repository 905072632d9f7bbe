/*
 * A granular decomposition whose post-processing marks the result as time-based and only clips
 * grains to the document markers, skipping trimming and the minimum grain count check.
 */
using System;
using SolvoTra.Core.Data;
using NLog;
using SolvoTra.Core.Wave;
using REV.Managed;
using SolvoTra.Core.Wave.AIFF;
using SolvoTra.Core.Wave.WAV;
using SolvoTra.Managed;
using SolvoTra.Core.Secure;

namespace SolvoTra.Core.Process
{
    [Serializable()]
    public class TimebasedDecomp : GranularDecomp
    {
        protected override bool PostProcessResults(float absoluteTime)
        {
            this.PlayerType = ePlayerType.Timebased;

            // Adjust for markers
            AdjustForMarkers();

            return true;
        }

    }

}
