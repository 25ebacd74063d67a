using System;
using System.Collections.Generic;
using HexMap;

namespace AStar
{
    /// <summary>
    /// A* search over the hex grid (GameGlobal.GridCols wide, row-major). It keeps the six weight
    /// grids it is given, one per hex direction (see Util): grid d at a cell is the cost of entering
    /// that cell while moving in direction d. 255 (MovementWeight.Impassable) cannot be entered;
    /// with avoidMinefield, neither can 120 (MovementWeight.Minefield), as in DirectPath.
    /// The cheapest path wins; among equally cheap ones, the one with fewest steps.
    /// </summary>
    public class PathFinderFast
    {
        /// <summary>
        /// One hex of a path: X is the column, Y the row, G the summed weights from the start to
        /// here, PX/PY the previous hex (the start points to itself).
        /// </summary>
        public struct PathFinderNode
        {
            public int X;
            public int Y;
            public int G;
            public int PX;
            public int PY;
        }

        // Orders open cells by estimate, then prefers the one already closer to the goal.
        private class CellComparer : IComparer<int>
        {
            private readonly PathFinderFast _finder;

            public CellComparer(PathFinderFast finder)
            {
                _finder = finder;
            }

            public int Compare(int a, int b)
            {
                int c = _finder._estimate[a].CompareTo(_finder._estimate[b]);
                return c != 0 ? c : _finder._key[b].CompareTo(_finder._key[a]);
            }
        }

        // The search key of a path is weights * StepScale + steps, so steps only break ties.
        private const long StepScale = 65536;

        // Column and row steps for directions 1..6 on even and odd rows (odd rows sit half a hex
        // to the right).
        private static readonly int[] _evenCol = { 0, 1, 0, -1, -1, -1 };
        private static readonly int[] _oddCol = { 1, 1, 1, 0, -1, 0 };
        private static readonly int[] _rowStep = { 1, 0, -1, -1, 0, 1 };

        private readonly byte[][] _grids = new byte[6][];
        private int _cols;
        private int _rows;
        // Lowest weight seen, for an estimate that never overshoots.
        private int _minWeight;

        // Per-cell search state, valid where _stamp equals the current search number.
        private long[] _key;
        private long[] _estimate;
        private int[] _weights;
        private int[] _parent;
        private int[] _handle;
        private bool[] _closed;
        private int[] _stamp;
        private int _search;
        private PriorityQueueB<int> _open;

        public PathFinderFast(byte[] grid1, byte[] grid2, byte[] grid3, byte[] grid4, byte[] grid5, byte[] grid6)
        {
            _open = new PriorityQueueB<int>(new CellComparer(this));
            Update(grid1, grid2, grid3, grid4, grid5, grid6);
        }

        /// <summary>
        /// Points the search at these grids (kept by reference, not copied).
        /// </summary>
        public void Update(byte[] grid1, byte[] grid2, byte[] grid3, byte[] grid4, byte[] grid5, byte[] grid6)
        {
            _grids[0] = grid1;
            _grids[1] = grid2;
            _grids[2] = grid3;
            _grids[3] = grid4;
            _grids[4] = grid5;
            _grids[5] = grid6;
            _cols = GameGlobal.GridCols;
            _rows = grid1.Length / _cols;

            _minWeight = byte.MaxValue;
            foreach (byte[] grid in _grids)
            {
                for (int i = 0; i < grid.Length && _minWeight > 0; i++)
                {
                    if (grid[i] < _minWeight)
                    {
                        _minWeight = grid[i];
                    }
                }
            }

            int cells = _cols * _rows;
            if (_key == null || _key.Length != cells)
            {
                _key = new long[cells];
                _estimate = new long[cells];
                _weights = new int[cells];
                _parent = new int[cells];
                _handle = new int[cells];
                _closed = new bool[cells];
                _stamp = new int[cells];
                _search = 0;
            }
        }

        /// <summary>
        /// The cheapest path from start to end, listed from end back to start, both included (so
        /// path[0].G is the whole cost and Count - 1 the number of steps). Empty when there is no
        /// path, when an end lies outside the grid, or when start and end are the same hex.
        /// </summary>
        public List<PathFinderNode> FindPath(HexCoordinates start, HexCoordinates end, bool avoidMinefield = false)
        {
            List<PathFinderNode> path = new List<PathFinderNode>();
            if (!InGrid(start.Col, start.Row) || !InGrid(end.Col, end.Row) || start.Equals(end))
            {
                return path;
            }

            NewSearch();
            int startCell = start.Row * _cols + start.Col;
            int endCell = end.Row * _cols + end.Col;
            // Each step costs at least this much, which keeps the estimate from overshooting.
            long stepCost = _minWeight * StepScale + 1;

            Open(startCell, 0, 0, startCell, Distance(startCell, endCell) * stepCost);
            while (_open.Count > 0)
            {
                int cell = _open.Pop();
                _closed[cell] = true;
                if (cell == endCell)
                {
                    break;
                }

                int col = cell % _cols;
                int row = cell / _cols;
                int[] colStep = (row & 1) == 0 ? _evenCol : _oddCol;
                for (int d = 0; d < 6; d++)
                {
                    int nextCol = col + colStep[d];
                    int nextRow = row + _rowStep[d];
                    if (!InGrid(nextCol, nextRow))
                    {
                        continue;
                    }
                    int next = nextRow * _cols + nextCol;
                    byte weight = _grids[d][next];
                    if (weight == (byte)MovementWeight.Impassable || (avoidMinefield && weight == (byte)MovementWeight.Minefield))
                    {
                        continue;
                    }
                    if (weight < _minWeight)
                    {
                        // The grids changed since Update; later searches use the lower bound.
                        _minWeight = weight;
                    }
                    long key = _key[cell] + weight * StepScale + 1;
                    if (_stamp[next] == _search && key >= _key[next])
                    {
                        continue;
                    }
                    Open(next, key, _weights[cell] + weight, cell, key + Distance(next, endCell) * stepCost);
                }
            }

            if (_stamp[endCell] != _search || !_closed[endCell])
            {
                return path;
            }
            for (int cell = endCell; ; cell = _parent[cell])
            {
                int parent = _parent[cell];
                path.Add(new PathFinderNode
                {
                    X = cell % _cols,
                    Y = cell / _cols,
                    G = _weights[cell],
                    PX = parent % _cols,
                    PY = parent / _cols
                });
                if (cell == startCell)
                {
                    break;
                }
            }
            return path;
        }

        private void NewSearch()
        {
            _open.Clear();
            _search++;
            if (_search == int.MaxValue)
            {
                Array.Clear(_stamp, 0, _stamp.Length);
                _search = 1;
            }
        }

        // Records a better way into a cell and queues it (again, if it was closed).
        private void Open(int cell, long key, int weights, int parent, long estimate)
        {
            bool queued = _stamp[cell] == _search && !_closed[cell];
            _stamp[cell] = _search;
            _key[cell] = key;
            _weights[cell] = weights;
            _parent[cell] = parent;
            _estimate[cell] = estimate;
            _closed[cell] = false;
            if (queued)
            {
                _open.Update(_handle[cell]);
            }
            else
            {
                _handle[cell] = _open.Push(cell);
            }
        }

        private bool InGrid(int col, int row)
        {
            return col >= 0 && row >= 0 && col < _cols && row < _rows;
        }

        // Hex steps between two cells.
        private long Distance(int a, int b)
        {
            return (long)Util.HexOffsetDistance(a % _cols, a / _cols, b % _cols, b / _cols);
        }
    }

    /// <summary>
    /// Binary heap, smallest first by the comparer. Push returns a handle that stays valid for that
    /// item until it is popped or the queue is cleared; after changing what the comparer reads for
    /// it, Update(handle) puts it back in order.
    /// </summary>
    public class PriorityQueueB<T> : IPriorityQueue<T>
    {
        private readonly List<T> _items = new List<T>();
        // Handles in heap order.
        private readonly List<int> _heap = new List<int>();
        // Heap index of each handle, -1 once popped.
        private readonly List<int> _position = new List<int>();
        private readonly IComparer<T> _comparer;

        public PriorityQueueB()
            : this(Comparer<T>.Default)
        {
        }

        public PriorityQueueB(IComparer<T> comparer)
        {
            _comparer = comparer;
        }

        public int Count
        {
            get { return _heap.Count; }
        }

        /// <summary>
        /// The item behind a handle; set it and call Update to change a queued value.
        /// </summary>
        public T this[int handle]
        {
            get { return _items[handle]; }
            set { _items[handle] = value; }
        }

        public int Push(T item)
        {
            int handle = _items.Count;
            _items.Add(item);
            _position.Add(_heap.Count);
            _heap.Add(handle);
            SiftUp(_heap.Count - 1);
            return handle;
        }

        public T Pop()
        {
            if (_heap.Count == 0)
            {
                throw new InvalidOperationException("The queue is empty.");
            }
            int top = _heap[0];
            int last = _heap.Count - 1;
            Swap(0, last);
            _heap.RemoveAt(last);
            _position[top] = -1;
            if (_heap.Count > 0)
            {
                SiftDown(0);
            }
            return _items[top];
        }

        public T Peek()
        {
            if (_heap.Count == 0)
            {
                throw new InvalidOperationException("The queue is empty.");
            }
            return _items[_heap[0]];
        }

        public void Update(int i)
        {
            if (i < 0 || i >= _position.Count || _position[i] < 0)
            {
                return;
            }
            SiftUp(_position[i]);
            SiftDown(_position[i]);
        }

        public void Clear()
        {
            _items.Clear();
            _heap.Clear();
            _position.Clear();
        }

        private bool Less(int a, int b)
        {
            return _comparer.Compare(_items[_heap[a]], _items[_heap[b]]) < 0;
        }

        private void Swap(int a, int b)
        {
            int handle = _heap[a];
            _heap[a] = _heap[b];
            _heap[b] = handle;
            _position[_heap[a]] = a;
            _position[_heap[b]] = b;
        }

        private void SiftUp(int i)
        {
            while (i > 0)
            {
                int parent = (i - 1) / 2;
                if (!Less(i, parent))
                {
                    break;
                }
                Swap(i, parent);
                i = parent;
            }
        }

        private void SiftDown(int i)
        {
            while (true)
            {
                int left = 2 * i + 1;
                if (left >= _heap.Count)
                {
                    break;
                }
                int smallest = left + 1 < _heap.Count && Less(left + 1, left) ? left + 1 : left;
                if (!Less(smallest, i))
                {
                    break;
                }
                Swap(i, smallest);
                i = smallest;
            }
        }
    }
}
