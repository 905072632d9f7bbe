/*
 * Identifies a resampled grain by source index, original size, new size and channel, with value
 * equality over all four fields.
 */
using System;
using SolvoTra.Managed;
using System.Diagnostics.CodeAnalysis;

namespace SolvoTra.Core.Data
{
    /// <summary>
    /// ResampledGrain is the output from resample grains. 
    /// </summary>
    [Serializable]
    public struct ResampledGrain
    {
        public int WavIndex;
        public int OriginalSize;
        public int Size;
        public int Channel;

        public override int GetHashCode()
        {
            // Channel is left out of the hash, so grains that differ only by channel share a hash
            // but still compare unequal. Equal grains always hash equal.
            return WavIndex ^ OriginalSize ^ Size;
        }

        public override bool Equals(object obj)
        {
            if (obj is ResampledGrain)
            {
                var grain = ((ResampledGrain)obj);
                return grain.WavIndex == WavIndex && grain.OriginalSize == OriginalSize && grain.Channel == Channel  && grain.Size == Size;
            }
            else
                return base.Equals(obj);
        }
    }
}
