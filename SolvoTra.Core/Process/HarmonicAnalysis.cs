/*
 * Picks out a harmonic series from the partials of a PartialDocument at one moment in time. The
 * public entry points first collect, for each partial alive at that time, its node closest in
 * time, and sort them by frequency. Analyse then builds the series from a frequency and harmonic
 * number the caller gives. AutoAnalyse instead scores every node as a candidate fundamental and
 * picks one by summed ranks. Either way the result is a HarmonicSlice that maps harmonic numbers
 * to nodes and their partials.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolvoTra.Core.Data;

namespace SolvoTra.Core.Process
{
    public static class HarmonicAnalysis
    {
        /// <summary>
        /// Snapshot of one partial at the analysed time; NodeIndex is the node's position within
        /// Partial.Nodes, kept so the slice can point back into the partial.
        /// </summary>
        struct SearchNode
        {
            public int NodeIndex;
            public Partial Partial;
            public Node Node;

            public override string ToString() 
            {
                return string.Format("Node:{0}, NodeIndex:{1}", Node.ToString(), NodeIndex);
            }
        }

        /// <summary>
        /// The partial filter keeps partials whose start and end both bound the time, ends
        /// included. The frequency sort is needed before CreateHarmonicSlice, whose frequency
        /// searches run over these nodes in list order.
        /// </summary>
        public static HarmonicSlice Analyse(PartialDocument doc, float time, float freq, int harmonicIndex)
        {
            List<SearchNode> nodes = new List<SearchNode>();
            foreach (Partial partial in doc.Partials)
            {
                if (time > partial.EndTime || partial.StartTime > time) continue;
                int index = BinarySearch.SearchClosestIndex(partial.Nodes, x => x.Time, time);
                nodes.Add(new SearchNode { NodeIndex = index, Partial = partial, Node = partial.Nodes[index] });
            }
            nodes = nodes.OrderBy(x => x.Node.Frequency).ToList();

            var ret = CreateHarmonicSlice(nodes, freq, harmonicIndex, doc.Properties);
            ret.Time = time;
            return ret;
        }

        /// <summary>
        /// Builds the harmonies map of harmonic number to position in the sorted nodes. The node
        /// nearest freq is taken as harmonic harmonicIndex, and the other harmonics are placed by
        /// scaling from it.
        /// </summary>
        private static HarmonicSlice CreateHarmonicSlice(List<SearchNode> nodes, float freq,
                                                                  int harmonicIndex, Properties properties)
        {
            Dictionary<int, int> harmonies = new Dictionary<int, int>();
            // With no partial alive at the given time there is no node, and the slice is empty.
            int index = BinarySearch.SearchClosestIndex(nodes, x => x.Node.Frequency, freq);
            if (index < 0) return new HarmonicSlice();

            // The nearest node's own frequency, not the requested freq, is what the other
            // harmonics are scaled from.
            float fund = nodes[index].Node.Frequency;

            harmonies[harmonicIndex] = index;
            int oldIndex = index;
            // The upper bound is exclusive here, unlike the inclusive loop in
            // GetNumberOfMatchingSubharmonies.
            for (int i = properties.MinimumPartialTracking; i < properties.MaximumPartialTracking; i++)
            {
                if (i != harmonicIndex)
                {
                    // For example, a node at 300 Hz taken as harmonic 3 gives i=2 a target of 200
                    // Hz and i=4 a target of 400 Hz.
                    float targetFreq = i*fund/harmonicIndex;
                    int newIndex = BinarySearch.SearchClosestIndex(nodes, x => x.Node.Frequency, targetFreq);
                    // A harmonic that snaps to the same node as the last recorded one is dropped,
                    // so consecutive harmonics never share a node. Only the previous entry is
                    // compared, so non-adjacent harmonics still can.
                    if (newIndex != oldIndex)
                    {
                        harmonies[i] = newIndex;
                        oldIndex = newIndex;
                    }
				}
			}

            HarmonicSlice ret = new HarmonicSlice();
            foreach (KeyValuePair<int, int> item in harmonies)
            {
                // Each stored position is turned back into the node, its index inside the partial
                // and the partial's Index.
                ret.Harmony[item.Key] = new HarmonicNode{Node = nodes[item.Value].Node, NodeIndex = nodes[item.Value].NodeIndex, PartialIndex = nodes[item.Value].Partial.Index};
            }
            return ret;
        }


        /// <summary>
        /// Collects nodes the same way as Analyse, then lets AutoFindFundamental choose the
        /// fundamental. Returns null when no candidate has enough matching harmonics.
        /// </summary>
        public static HarmonicSlice AutoAnalyse(PartialDocument doc, float time)
        {
            List<SearchNode> nodes = new List<SearchNode>();
            foreach (Partial partial in doc.Partials)
            {
                if (time > partial.EndTime || partial.StartTime > time) continue;
                int index = BinarySearch.SearchClosestIndex(partial.Nodes, x => x.Time, time);
                nodes.Add(new SearchNode { NodeIndex = index, Partial = partial, Node = partial.Nodes[index] });
            }
            nodes = nodes.OrderBy(x => x.Node.Frequency).ToList();
            var structure = AutoFindFundamental(nodes, doc.Properties);
            if (structure == null) return null;

            var ret = CreateHarmonicStructure(doc, structure, time);

            return ret;
        }

        public static HarmonicSlice AutoAnalyse2(PartialDocument doc, float time)
        {
            // Maps the time to a sample position in proportion to the duration. For example,
            // Length 88200, Duration 2 and time 0.5 give index 22050.
            int index = (int)((doc.WaveData.Length*time)/doc.Duration);
            bool cached = false;
            var firstFrequencies = Spectrum.GetSpectrum(doc.WaveData[0], index, 0, doc.WaveData.SampleRate, doc.WindowSize, ref cached);
            var differences = new float[6000];
            // Compares spectra at later sample offsets 30 through 5999 against the first spectrum;
            // slots 0 to 29 of differences stay zero.
            for (int i = index+30; i < index + 6000; i++)
            {
                var current = Spectrum.GetSpectrum(doc.WaveData[0], i, 0, doc.WaveData.SampleRate, doc.WindowSize, ref cached);
                var diff = SubtractEnergies(current, firstFrequencies);
                differences[i - index] = diff;
            }
            return null;
        }

        /// <summary>
        /// Sums the magnitudes of the element-wise complex differences. The loop runs over
        /// energies1's length, so energies2 must be at least as long.
        /// </summary>
        public static float SubtractEnergies(Managed.Complex[] energies1, Managed.Complex[] energies2)
        {
            float totaldifferences = 0;
            for (int i = 0; i < energies1.Length; i++)
            {
                var diff = energies1[i] - energies2[i];
                totaldifferences += diff.GetMagnitude();
            }
            return totaldifferences;
        }

        /// <summary>
        /// Copies each matched tuple into a HarmonicNode: Item4 is the node, Item2 its index in the
        /// partial, and Item3 the partial.
        /// </summary>
        private static HarmonicSlice CreateHarmonicStructure(PartialDocument doc, MatchingSubharmonies analysisStructure, float time)
        {
            HarmonicSlice ret = new HarmonicSlice();
            foreach (var pair in analysisStructure.Match)
            {
                ret.Harmony[pair.Key] = new HarmonicNode 
                {
                    Node = pair.Value.Item4,
                    NodeIndex = pair.Value.Item2,
                    PartialIndex = pair.Value.Item3.Index
                };
            }
            ret.Time = time;
            return ret;
        }

        /// <summary>
        /// Keeps candidates with at least 9 matched harmonics and narrows them to the 8 strongest
        /// by PartialStrengthScore. It then ranks them four ways and returns the one with the
        /// lowest summed rank. Earlier entries win ties because OrderBy is stable.
        /// </summary>
        private static MatchingSubharmonies AutoFindFundamental(List<SearchNode> nodes, Properties properties)
        {
            List<MatchingSubharmonies> matchingSubharmonies = new List<MatchingSubharmonies>();
            for (int i = 0; i < nodes.Count; i++)
            {
                var pNode = nodes[i];

                var found = GetNumberOfMatchingSubharmonies(pNode.Node, i, nodes, properties);
                if (found.Match.Count >= 9) matchingSubharmonies.Add(found);
            }
            if (matchingSubharmonies.Count == 0) return null;
            var ordered = matchingSubharmonies.OrderByDescending(x => x.PartialStrengthScore).ToList();
            var shorted = ordered;
            if (ordered.Count > 8) shorted = ordered.Take(8).ToList();
            
            var shortList = shorted.ToList().ConvertAll(x => new Tuple<MatchingSubharmonies, Dictionary<string, int>>(x, new Dictionary<string, int>()));
            // This frequency order is what "size" records, so lower-frequency candidates get
            // smaller ranks.
            shortList = shortList.OrderBy(x => x.Item1.Node.Frequency).ToList();        
            var orderedByScore = shortList.OrderBy(x => x.Item1.RemainderScore).ToList();
            var orderedByMagnitude = shortList.OrderByDescending(x => x.Item1.MagnitudeScore).ToList();
            var orderedByStrength = shortList.OrderByDescending(x => x.Item1.PartialStrengthScore).ToList();
            shortList.ForEach(x => x.Item2["strength"] = orderedByStrength.IndexOf(x));
            shortList.ForEach(x => x.Item2["Magnitude"] = orderedByMagnitude.IndexOf(x));
            shortList.ForEach(x => x.Item2["RemainderScore"] = orderedByScore.IndexOf(x));
            shortList.ForEach(x => x.Item2["size"] = shortList.IndexOf(x));
            // Sums the four ranks already stored. For example, ranks 0, 2, 1 and 0 give an overall
            // score of 3.
            shortList.ForEach(x => x.Item2["overallscore"] = x.Item2.Values.Sum());
            var best = shortList.OrderBy(x=>x.Item2["overallscore"]).First().Item1;
            return best;
        }

        /// <summary>
        /// One candidate fundamental. Match maps harmonic number to a tuple of relative error, node
        /// index within the partial, partial and node.
        /// </summary>
        private class MatchingSubharmonies
        {
            public int nodeIndex;
            public Core.Data.Node Node;
            public Dictionary<int, Tuple<float, int, Partial, Node>> Match = new Dictionary<int, Tuple<float, int, Partial, Node>>();
            // S1 - The difference between the harmonies, this will be close to zero
            // S2 - Average partial length: longer partial, stronger peak
            public float RemainderScore;
            /// <summary>
            /// S2 and S3 are averaged over the matches; RemainderScore is ranked ascending and
            /// these two descending.
            /// </summary>
            public float PartialStrengthScore;
            public float MagnitudeScore;
            public override int GetHashCode()
            {
                // nodeIndex is the candidate's position in the frequency-sorted node list.
                return nodeIndex;
            }

            public override string ToString()
            {
                return string.Format("{0},  S1:{1},  S2:{2},  S3:{3}  Freq:{4},  Count{5}", 
                    nodeIndex, RemainderScore, PartialStrengthScore, MagnitudeScore, Node.Frequency, Match.Count);
            }
        }

        /// <summary>
        /// Tests each harmonic number i, inclusive of both bounds, against the nodes below
        /// hintIndex only, which are the lower-frequency ones.
        /// </summary>
        private static MatchingSubharmonies GetNumberOfMatchingSubharmonies(Node node, int hintIndex, List<SearchNode> nodes, Properties properties)
        {
            MatchingSubharmonies m = new MatchingSubharmonies();
            for (int i = properties.MinimumPartialTracking; i <= properties.MaximumPartialTracking; i++)
            {
                // Target is the node's frequency scaled by i / KMaxHarmonicToTrack. With a ratio
                // of 0.5, a 1000 Hz node gives 500 Hz, and a node at 505 Hz has relative error
                // |500/505 - 1| ≈ 0.0099.
                float target = node.Frequency * (i / (float)Constants.KMaxHarmonicToTrack);
                for (int j = 0; j < hintIndex; j++)
                {
                    var n = nodes[j];
                    var test = target / n.Node.Frequency;
                    var diff = (float)Math.Abs(test - 1d);
                    if (diff < Constants.KPercentErrorAllowedOfHarmonics)
                    {
                        // Keeps the smallest error per harmonic; an equal error replaces the
                        // earlier entry, so the later node wins.
                        if (!m.Match.ContainsKey(i) || !(m.Match[i].Item1 < diff))
                        {
                            m.Match[i] = new Tuple<float, int, Partial, Node>(diff, n.NodeIndex, n.Partial, n.Node);
                        }
                    }
                }
            }
            m.nodeIndex = hintIndex;
            m.Node = node;
            // Scores stay infinite when nothing matched; AutoFindFundamental's count filter keeps
            // such candidates out of the ranking.
            float s1 = float.PositiveInfinity, s2 = float.PositiveInfinity, s3 = Single.PositiveInfinity;
            if (m.Match.Count > 0)
            {
                s1 = m.Match.Average(x => x.Value.Item1);
                s2 = (float)m.Match.Average(x => x.Value.Item3.Nodes.Count);
                s3 = m.Match.Average(x => x.Value.Item4.Magnitude);
            }
            m.PartialStrengthScore = s2;
            m.RemainderScore = s1;
            m.MagnitudeScore = s3;
            return m;
        }

    }
}
