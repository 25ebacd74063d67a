/*
 * Holds nodes keyed by name and builds weighted connections between them. The copy constructor
 * rebuilds a graph from new Node objects, leaving out the listed node ids and every connection
 * touching them.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Dijkstra
{
    [DebuggerDisplay("Graph ({_nodes.Count} nodes)")]
    public class Graph
    {
        public IDictionary<string, Node> Nodes { get; private set; }

        public Graph()
        {
            Nodes = new Dictionary<string, Node>();
        }
        public Graph(Graph original, List<int> bypassNodes = null)
        {
            // All nodes are added first because AddConnection looks up both endpoints by name.
            Nodes = new Dictionary<string, Node>();

            foreach (var originalNode in original.Nodes.Keys)
            {
                // Names are parsed as integers only when a bypass list is given; a non-numeric
                // name then throws FormatException.
                if (bypassNodes == null || !bypassNodes.Contains(int.Parse(originalNode)))
                    AddNode(originalNode);
            }
            foreach (var originalNode in original.Nodes.Keys)
            {
                if (bypassNodes == null || !bypassNodes.Contains(int.Parse(originalNode)))
                {
                    foreach (var originalConnection in original.Nodes[originalNode].Connections)
                    {
                        if (bypassNodes == null || !bypassNodes.Contains(int.Parse(originalConnection.TargetNode.Name)))
                            AddConnection(originalNode, originalConnection.TargetNode.Name, originalConnection.Distance, true);
                    }
                }
            }
        }

        public void AddNode(string name)
        {
            var node = new Node(name);
            // Dictionary.Add throws ArgumentException on a duplicate name.
            Nodes.Add(name, node);
        }
        public void AddConnection(string fromNode, string toNode, int distance, bool twoWay = false)
        {
            // Both names must already be nodes, or the indexer throws KeyNotFoundException.
            Nodes[fromNode].AddConnection(Nodes[toNode], distance, twoWay);
        }
    }
}
