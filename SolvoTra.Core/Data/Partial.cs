/*
 * Collects the nodes of one tracked partial and keeps a running time span and amplitude sum as
 * nodes are added. For binary serialization the node list is not stored directly. It is packed
 * into a byte array holding a count followed by frequency, time and magnitude for each node, and
 * rebuilt from that array after loading.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Diagnostics.CodeAnalysis;
using SolvoTra.Core.Data.Extensions;
using SolvoTra.Managed;

namespace SolvoTra.Core.Data
{
    [Serializable]
    public class Partial
    {
        /// <summary>
        /// Increased only by Add. Assigning Nodes directly updates neither this sum nor the time
        /// span.
        /// </summary>
        float totalAmplitudeSum;

        [NonSerialized]
        private List<Node> _nodes;

        byte[] compactNodeData; 

        public Partial(int index)
        {
            Index = index;
            Nodes = new List<Node>();
        }

        public int Index { get; set; }

        public void Add(Node node)
        {
            if (node.Time > EndTime)
                EndTime = node.Time;
            // The first node always sets StartTime, so the default of zero cannot remain the
            // minimum. EndTime only grows when a node is later than the current value.
            if (node.Time < StartTime || Nodes.Count == 0)
                StartTime = node.Time;
            Nodes.Add(node);
            totalAmplitudeSum += node.Peak.GetMagnitude();
        }

        public float AverageAmplitude
        {
            get
            {
                // An empty partial yields 0/0, which is NaN.
                return totalAmplitudeSum / Nodes.Count;
            }
        }

        public float MaxAmplitude
        {
            get
            {
                // Max and Min throw on an empty node list.
                return Nodes.Max(x => x.Magnitude);
            }
        }

        public float MinAmplitude
        {
            get
            {
                return Nodes.Min(x => x.Magnitude);
            }
        }

        public List<Node> Nodes
        {
            get { return _nodes; }
            set 
            { _nodes = value; }
        }

        public float StartTime { get; set; }
        public float EndTime { get; set; }

        public float StandardDeviation { get; set; }


        /// <summary>
        /// Layout is an Int32 count followed by three singles per node, 4 + 12n bytes, so 10 nodes
        /// take 124 bytes. Phi and the peak's phase are not written.
        /// </summary>
        [OnSerializing]
        private void SetValuesOnSerializing(StreamingContext context)
        {
            using (var ms = new MemoryStream())
            {
                var bw = new BinaryWriter(ms);
                
                bw.Write(Nodes.Count);
                foreach(var node in Nodes)
                {
                    bw.Write(node.Frequency);
                    bw.Write(node.Time);
                    bw.Write(node.Magnitude);
                }
                compactNodeData = ms.ToArray();
                ms.Close();
            }
        }

        [OnDeserialized]
        private void SetValuesOnDeserialized(StreamingContext context)
        {
            using (var ms = new MemoryStream(compactNodeData))
            {
                var br = new BinaryReader(ms);
                _nodes = new List<Node>();
                // Counts down from the stored count. Each rebuilt node stores the saved magnitude
                // as the peak's real part and leaves Phi at zero.
                for (var count = br.ReadInt32(); count != 0; count--)
                {
                    var node = new Node();
                    node.Frequency = br.ReadSingle();
                    node.Time = br.ReadSingle();
                    node.Peak = new Complex { Real = br.ReadSingle() };
                    _nodes.Add(node);
                }
            }
        }
    }
}
