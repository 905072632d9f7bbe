/*
 * Defines spectral nodes with time, frequency, phase and a complex peak. Frames group the nodes of
 * one analysis time, and partial nodes point at a node inside a frame by index. A comparer orders
 * nodes by time within a small tolerance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolvoTra.Managed;

namespace SolvoTra.Core.Data
{
    public class NodeTimeComparer : IComparer<Node>
    {
        public int Compare(Node x, Node y)
        {
            // Times less than 0.0001 s apart compare as equal, so 1.00000 and 1.00005 give 0.
            if (Math.Abs(x.Time - y.Time) < 0.0001)
                return 0;
            if (x.Time > y.Time)
                return 1;
            else return -1;
        }
    }

    [Serializable]
    public class Frame : IEnumerable<Node>
    {
        public Node[] Nodes { get; private set; }

        public Frame(Node[] nodes, float time)
        {
            Nodes = nodes;
            Time = time;
            // Enumerable.Max throws on an empty array, so a frame needs at least one node.
            MaxMagnitude = Nodes.Max(x => x.Magnitude);
        }

        public float MaxMagnitude { get; set; }
        protected float Time { get; set; }
        #region IEnumerable<Node> Members

        public IEnumerator<Node> GetEnumerator()
        {
            // Enumerates a list copy of the array made by ToList.
            return Nodes.ToList().GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion

        public Node this[int index]
        {
            get
            {
                return Nodes[index];
            }
        }
    }

    [Serializable()]
    public struct PartialNode
    {
        public Frame Frame;
        public int Index;
        /// <summary>
        /// Looks up the frame's array each time it is read, rather than holding its own copy of the
        /// node.
        /// </summary>
        public Node Node { get { return Frame[Index]; } }
    }

    [Serializable]
    public struct Node
    {
        public float Time;

        public float Frequency;
        public float Phi;
        public Complex Peak;

        public override string ToString()
        {
            return string.Format("{1:0.00}hz {2}  {0:0.00}s", this.Time, Frequency, Peak);
        }

        /// <summary>
        /// Computed from Peak on every read. Nodes restored by Partial hold only the saved
        /// magnitude, in Peak.Real.
        /// </summary>
        public float Magnitude
        {
            get
            {
                return Peak.GetMagnitude();
            }
        }

        public float Phase
        {
            get
            {
                return Peak.GetPhase();
            }
        }
    }
}
