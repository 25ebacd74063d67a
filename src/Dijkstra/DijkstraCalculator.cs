/*
 * Runs Dijkstra's shortest-path search over area graphs and caches the results per graph in flat
 * area-by-area tables. PrepareGraphs fills the full tables for the three AIData graphs by running
 * ProcessGraph from every area. InvalidatePaths drops the cached paths, and GetDistance and
 * GetPath then refill one source row when it is next needed. ProcessGraph writes its results into
 * the Node objects themselves, so each search overwrites the previous one on that graph, and
 * results must be copied out before the next run. CalculatePath does an uncached search,
 * optionally on a copy that leaves out given areas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Dijkstra
{
    public static class DijkstraCalculator
    {
        /// <summary>
        /// Number of areas; every table is _nodeCount × _nodeCount, indexed from * _nodeCount + to.
        /// For example, with 5 areas the entry from 2 to 3 is at 13. Area ids must run
        /// 0.._nodeCount-1 and match the node names.
        /// </summary>
        private static int _nodeCount = 0;
        /// <summary>
        /// Shortest distances per graph; int.MaxValue marks an unreachable pair.
        /// </summary>
        private static int[] _distancesClear;
        private static int[] _distancesStandard;
        private static int[] _distancesAvoidNarrows;
        /// <summary>
        /// Cached paths per graph as area ids from start to end inclusive; a null entry means that
        /// row must be recomputed.
        /// </summary>
        private static List<int>[] _pathsClear;
        private static List<int>[] _pathsStandard;
        private static List<int>[] _pathsAvoidNarrows;
        /// <summary>
        /// Must run before any GetDistance or GetPath, since it sets _nodeCount and allocates the
        /// tables those methods index.
        /// </summary>
        public static void PrepareGraphs()
        {
            _nodeCount = AIData.GetAreaCount();

            PrepareGraphs2(ref _distancesClear, ref _pathsClear, AIData.DijkstraClear);
            PrepareGraphs2(ref _distancesStandard, ref _pathsStandard, AIData.DijkstraStandard);
            PrepareGraphs2(ref _distancesAvoidNarrows, ref _pathsAvoidNarrows, AIData.DijkstraAvoidNarrows);
        }
        private static void PrepareGraphs2(ref int[] distances, ref List<int>[] paths, Graph graph)
        {
            // Reallocates only when the area count changed; otherwise the arrays are reused and
            // cleared.
            if (distances == null || distances.Length != _nodeCount * _nodeCount)
            {
                distances = new int[_nodeCount * _nodeCount];
                paths = new List<int>[_nodeCount * _nodeCount];
            }
            else
            {
                Array.Clear(distances, 0, paths.Length);
                Array.Clear(paths, 0, paths.Length);
            }

            foreach (var fromArea in AIData.AreaList)
            {
                // One search per source area fills that area's whole row; the copy must finish
                // before the next search resets the nodes.
                ProcessGraph(graph, fromArea.Id.ToString());

                foreach (var toArea in AIData.AreaList)
                {
                    SetDistancePath(distances, paths, fromArea.Id, toArea.Id, graph.Nodes[toArea.Id.ToString()]);
                }
            }
        }
        /// <summary>
        /// Only paths are nulled; distances stay but are overwritten when PrepareDistancePath
        /// recomputes a row whose path entry is null.
        /// </summary>
        public static void InvalidatePaths()
        {
            for (int i = 0; i < _pathsClear.Length; i++)
                _pathsClear[i] = null;
            for (int i = 0; i < _pathsClear.Length; i++)
                _pathsStandard[i] = null;
            for (int i = 0; i < _pathsClear.Length; i++)
                _pathsAvoidNarrows[i] = null;
        }
        private static void SetDistancePath(int[] distances, List<int>[] paths, int fromAreaId, int toAreaId, Node value)
        {
            distances[fromAreaId * _nodeCount + toAreaId] = value.DistanceFromStart;
            // Converts the node path to area ids by parsing node names, so each name must be an
            // integer string.
            paths[fromAreaId * _nodeCount + toAreaId] = value.PathFromStart.Select(x => int.Parse(x.Name)).ToList();
        }

        /// <summary>
        /// Returns the cached distance, recomputing the source row first if its path entry was
        /// invalidated.
        /// </summary>
        public static int GetDistance(Graph graph, int fromAreaId, int toAreaId)
        {
            int[] distances = null;
            List<int>[] paths = null;
            PrepareDistancePath(graph, fromAreaId, toAreaId, ref distances, ref paths);

            return distances[fromAreaId * _nodeCount + toAreaId];
        }
        public static List<int> GetPath(Graph graph, int fromAreaId, int toAreaId)
        {
            int[] distances = null;
            List<int>[] paths = null;
            PrepareDistancePath(graph, fromAreaId, toAreaId, ref distances, ref paths);

            return paths[fromAreaId * _nodeCount + toAreaId];
        }
        /// <summary>
        /// Selects the cache by reference equality with one of the three AIData graphs; for any
        /// other graph the arrays stay null and the index below throws NullReferenceException.
        /// </summary>
        private static void PrepareDistancePath(Graph graph, int fromAreaId, int toAreaId, ref int[] distances, ref List<int>[] paths)
        {
            if (graph == AIData.DijkstraClear)
            {
                distances = _distancesClear;
                paths = _pathsClear;
            }
            else if (graph == AIData.DijkstraStandard)
            {
                distances = _distancesStandard;
                paths = _pathsStandard;
            }
            else if (graph == AIData.DijkstraAvoidNarrows)
            {
                distances = _distancesAvoidNarrows;
                paths = _pathsAvoidNarrows;
            }

            // A null path entry triggers a search from fromAreaId that refreshes that entire row,
            // not just the one pair.
            if (paths[fromAreaId * _nodeCount + toAreaId] == null)
            {
                ProcessGraph(graph, fromAreaId.ToString(), startingInfluence: 0);

                foreach (var toArea in AIData.AreaList)
                {
                    SetDistancePath(distances, paths, fromAreaId, toArea.Id, graph.Nodes[toArea.Id.ToString()]);
                }
            }
        }
        /// <summary>
        /// Bypassed areas are removed in a copy, so the shared graph's connections stay intact;
        /// fromAreaId is kept even if listed. Returns null when toAreaId was bypassed, is
        /// unreachable, or equals fromAreaId.
        /// </summary>
        public static List<int> CalculatePath(Graph graph, int fromAreaId, int toAreaId, List<int> bypassNodes)
        {
            if (bypassNodes != null && bypassNodes.Count > 0)
                graph = new Graph(graph, bypassNodes.Where(x => x != fromAreaId).ToList());

            ProcessGraph(graph, fromAreaId.ToString());

            // TryGetValue fails when toAreaId was removed from the copy.
            if (ExtractPaths(graph).TryGetValue(toAreaId.ToString(), out var path))
            {
                var listPath = path.ToList();
                // An unreached node's path, and the start node's own path, hold only the node
                // itself, so a count of 1 means no route.
                if (listPath?.Count > 1)
                {
                    return listPath.Select(x => int.Parse(x.Name)).ToList();
                }
                return null; // no path
            }
            else
            {
                return null; // no path
            }
        }
        /// <summary>
        /// Resets every node, then repeatedly takes the closest still-queued node and relaxes its
        /// edges until no queued node has a finite distance; unreachable nodes stay at
        /// int.MaxValue. Throws ArgumentException if the start name is not a key.
        /// </summary>
        public static void ProcessGraph(Graph graph, string startingNode, int startingInfluence = 0)
        {
            if (!graph.Nodes.Any(n => n.Key == startingNode))
                throw new ArgumentException("Starting node must be in graph.");

            // Define default params for all nodes.
            foreach (var node in graph.Nodes.Values)
            {
                node.DistanceFromStart = int.MaxValue;
                node.Influence = 0;
                node.PathFromStart.Clear();
            }

            // Initial params for starting node.
            graph.Nodes[startingNode].DistanceFromStart = 0;
            // Influence spreads outward, shrinking in magnitude by one per hop along the chosen
            // predecessor: a start value of 3 gives 2 to its neighbours, then 1, then 0.
            graph.Nodes[startingNode].Influence = startingInfluence;

            bool exitLoop = false;
            var queue = graph.Nodes.Values.ToList();
            while (!exitLoop)
            {
                // Unreached nodes are filtered out, so the loop ends once every reachable node has
                // been removed.
                var nextNodeList = queue
                    .OrderBy(n => n.DistanceFromStart)
                    .Where(x => x.DistanceFromStart != int.MaxValue)
                    .ToList();
                if (nextNodeList.Count == 0)
                {
                    exitLoop = true;
                    break;
                }

                // Among equally close nodes one is picked at random, so which of several
                // equal-cost paths is kept can differ between runs.
                var nextNode = nextNodeList
                    .Where(x => x.DistanceFromStart == nextNodeList[0].DistanceFromStart)
                    .OrderBy(x => Guid.NewGuid())
                    .First();

                ProcessNode(nextNode, queue);
                // Removing after processing keeps finalized nodes out of later relaxations, since
                // ProcessNode only updates targets still in the queue.
                queue.Remove(nextNode);
            }

            // Appends each node to its own path so paths run start to end inclusive; unreached
            // nodes end with just themselves.
            foreach (var node in graph.Nodes.Values)
                node.PathFromStart.Add(node);
        }

        private static void ProcessNode(Node node, List<Node> queue)
        {
            // Only a strictly smaller cost updates a target, so an equal-cost route found later
            // does not replace the first one.
            foreach (var connection in node.Connections.Where(c => queue.Contains(c.TargetNode)))
            {
                var totalCost = node.DistanceFromStart + connection.Distance;
                if (totalCost < connection.TargetNode.DistanceFromStart)
                {
                    connection.TargetNode.DistanceFromStart = totalCost;
                    connection.TargetNode.PathFromStart.Clear();
                    // When the predecessor's path already has 40 or more entries it is not copied;
                    // the target's path then holds only the predecessor, and a message is logged.
                    if (node.PathFromStart.Count < 40)
                        connection.TargetNode.PathFromStart.AddRange(node.PathFromStart);
                    else
                        Debug.Log("Dijkstra DistanceCalculator memory leak!");
                    connection.TargetNode.PathFromStart.Add(node);
                    if (node.Influence >= 1)
                        connection.TargetNode.Influence = node.Influence - 1;
                    else if (node.Influence <= -1)
                        connection.TargetNode.Influence = node.Influence + 1;
                }
            }
        }

        public static IDictionary<string, List<Node>> ExtractPaths(Graph graph)
        {
            // The dictionary values are the nodes' own lists, which the next ProcessGraph on this
            // graph clears and refills.
            return graph.Nodes.ToDictionary(n => n.Key, n => n.Value.PathFromStart);
        }
    }
}
