/*
 * Represents a graph vertex with its weighted outgoing edges, plus the per-search state (distance,
 * influence and path) that DijkstraCalculator overwrites on each run.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Dijkstra
{
    [DebuggerDisplay("Node {Name} (Connections = {_connections.Count}, Distance = {DistanceFromStart})")]
    public class Node
    {
        private IList<NodeConnection> _connections;

        public string Name { get; private set; }
        /// <summary>
        /// Exposed only as an enumerable; edges are added through AddConnection, which validates
        /// them.
        /// </summary>
        public IEnumerable<NodeConnection> Connections { get { return _connections; } }
        public int DistanceFromStart { get; set; }
        public int Influence { get; set; }

        /// <summary>
        /// After a search, holds the nodes from the start to this node inclusive.
        /// </summary>
        public List<Node> PathFromStart { get; set; }

        public Node(string name)
        {
            Name = name;
            _connections = new List<NodeConnection>();
            PathFromStart = new List<Node>();
        }

        public void AddConnection(Node targetNode, int distance, bool twoWay)
        {
            if (targetNode == null)
                throw new ArgumentNullException("targetNode");
            if (targetNode == this)
                throw new ArgumentException("Node may not connect to itself.");
            if (distance <= 0)
                throw new ArgumentException("Distance must be positive.");

            // A second edge to the same target is ignored, keeping the first distance.
            if (!_connections.Where(x => x.TargetNode == targetNode).Any())
                _connections.Add(new NodeConnection(targetNode, distance));
            if (twoWay)
            {
                // The reverse call passes twoWay false, so the recursion stops after one step; if
                // the reverse edge already exists, its own distance is kept.
                targetNode.AddConnection(this, distance, twoWay: false);
            }
        }
    }
    [DebuggerDisplay("-> {Target.Name} ({Distance})")]
    public class NodeConnection
    {
        public Node TargetNode { get; private set; }
        public int Distance { get; private set; }

        public NodeConnection(Node targetNode, int distance)
        {
            TargetNode = targetNode;
            Distance = distance;
        }
    }
}
