/*
 * Keeps a width-by-height grid of tile assets in a flat array indexed col + width*row, and
 * converts between pointy-top hex coordinates and local or world positions. The grid is centred on
 * the transform through an offset that is recomputed whenever size or scale changes. Edits raise
 * Action hooks, and HexMapRenderer subclasses attach to those hooks in OnEnable and detach in
 * OnDisable to rebuild or repaint their visuals. HexRect describes an inclusive rectangle of
 * offset cells.
 */
using System;
using UnityEngine;

namespace HexMap
{
    /// <summary>
    /// Runs in edit mode so map edits and renderer updates happen in the Scene view as well as in
    /// play mode.
    /// </summary>
    [ExecuteInEditMode]
    [DisallowMultipleComponent]
    public class HexMap : MonoBehaviour
    {
        [SerializeField] private int width;
        [SerializeField] private int height;
        [SerializeField] private Vector2 offset = Vector2.zero;
        [SerializeField] private Vector2 hexScale = new Vector2(1, 1);
        [SerializeField] private ScriptableHexTile[] cells;

        /// <summary>
        /// With outer radius 0.5, the inner radius is sqrt(3)/4, so a cell at scale 1 is sqrt(3)/2
        /// wide and 1 tall.
        /// </summary>
        public float InnerRadius => Mathf.Sqrt(3) * 0.25f;
        public float OuterRadius => 0.5f;
        public int Width => width;
        public int Height => height;
        public Vector2 HexScale => hexScale;
        public Vector2 HexSize => new Vector2(HexScale.x * 2 * InnerRadius, HexScale.y * 2 * OuterRadius);
        public ScriptableHexTile[] Cells => cells;

        /// <summary>
        /// The hooks start as empty lambdas, so invoking them with no renderer attached is a no-op
        /// and needs no null check.
        /// </summary>
        public Action<HexCoordinates> OnUpdateTileAt = (a) => { };
        public Action OnUpdateMap = () => { };
        public Action<int, int> OnResize = (a, b) => { };
        public Action<int, int> OnTranslate = (a,b) => { };

        public void Reset()
        {
            width = 0;
            height = 0;
            offset = Vector2.zero;
            hexScale = new Vector2(1, 1);
            cells = new ScriptableHexTile[0];

            OnResize(width, height);
        }


        public Vector3 HexToLocalPosition(HexCoordinates coords)
        {
            // Pointy-top layout: each X step moves one cell width, and each Z step moves half a
            // width sideways and three quarters of a height up. The offset is then subtracted to
            // centre the grid.
            float x = (2f * InnerRadius * coords.X + InnerRadius * coords.Z) * hexScale.x;
            float y = OuterRadius * 1.5f * coords.Z * hexScale.y;

            return new Vector3(x - offset.x, y - offset.y, 0);
        }

        public Vector3 HexToPosition(HexCoordinates coords)
        {
            return transform.TransformPoint(HexToLocalPosition(coords));
        }

        /// <summary>
        /// This inverts HexToLocalPosition: it re-adds the offset and divides out the scale, then
        /// recovers fractional axial values and rounds them.
        /// </summary>
        public HexCoordinates HexFromLocalPosition(Vector3 pos)
        {
            pos.x += offset.x;
            pos.y += offset.y;

            pos.x /= hexScale.x;
            pos.y /= hexScale.y;

            // q holds the fractional Z (row), r holds the fractional X, and s holds the third
            // axis, so that q + r + s = 0.
            float q = pos.y * 4 / 3;
            float r = 2f / 3f * (Mathf.Sqrt(3) * pos.x - pos.y);
            float s = -q - r;

            int y = Mathf.RoundToInt(r);
            int z = Mathf.RoundToInt(s);
            int x = Mathf.RoundToInt(q);

            // Cube rounding rounds all three axes, then rebuilds the one with the largest rounding
            // error from the other two so the sum stays zero. If the third axis has the largest
            // error it is simply not used, because only X and Z are returned. Note that each
            // *_diff variable measures the error of a different variable than its name suggests.
            float q_diff = Mathf.Abs(y - r);
            float r_diff = Mathf.Abs(z - s);
            float s_diff = Mathf.Abs(x - q);
            if (q_diff > r_diff && q_diff > s_diff)
                y = -z - x;
            else if (s_diff > r_diff)
                x = -y - z;

            // Here y holds the rounded X and x holds the rounded Z, matching the constructor's (x,
            // z) order.
            return new HexCoordinates(y, x);
        }

        public HexCoordinates HexFromPosition(Vector3 pos)
        {
            return HexFromLocalPosition(this.transform.InverseTransformPoint(pos));
        }

        public bool IsInBounds(HexCoordinates coords)
        {
            return IsInBounds(coords.Col, coords.Row);
        }
        
        public bool IsInBounds(int col, int row)
        {
            // Bounds are in offset space, so negative columns and rows are rejected even though
            // cube coordinates can be negative.
            if ((col >= 0 && col < width) && (row >= 0 && row < height))
               return true;
            return false;
        }

        public void Fill(ScriptableHexTile tile)
        {
            //Fill resets stuff
            for(int i = 0; i < Width * Height; i++)
            {
                cells[i] = tile;
            }
            OnUpdateMap();
        }

        public void SetTileAt(HexCoordinates coords, ScriptableHexTile tile)
        {
            SetTileAt(coords, tile, true);
        }
        public void SetTileAt(HexCoordinates coords, ScriptableHexTile tile, bool updateInvoke)
        {
            SetTileAt(coords.Col, coords.Row, tile, updateInvoke);
        }
        /// <summary>
        /// Out-of-bounds writes are silently ignored. Passing updateInvoke false lets callers set
        /// many tiles and then call UpdateMap once.
        /// </summary>
        public void SetTileAt(int col, int row, ScriptableHexTile tile, bool updateInvoke)
        {
            if (!IsInBounds(col, row))
                return;
            int index = col + Width * row;
            cells[index] = tile;

            if (updateInvoke)
                OnUpdateTileAt(HexCoordinates.FromOffsetCoordinates(col, row));
        }

        public bool HasTileAt(HexCoordinates coords)
        {
            return HasTileAt(coords.Col, coords.Row);
        }

        public bool HasTileAt(int col, int row)
        {
            return (GetTileAt(col, row) != null);
        }

        /// <summary>
        /// Tiles are matched by asset name, and null cells are skipped.
        /// </summary>
        public bool HasTile(string tileName)
        {
            for (int i = 0; i < Width * Height; i++)
            {
                if (cells[i] != null && cells[i].name == tileName)
                    return true;
            }
            return false;
        }
        public ScriptableHexTile GetTileAt(HexCoordinates coords)
        {
            return GetTileAt(coords.Col, coords.Row);
        }

        public ScriptableHexTile GetTileAt(int col, int row)
        {
            if (!IsInBounds(col, row))
                return null;
            int index = col + Width * row;
            return cells[index];
        }

        public HexCoordinates GetTileCoordinates(string tileName)
        {
            // The scan runs column by column, so when several cells share a name, the one with the
            // lowest column wins. If nothing matches, it returns GameGlobal.NullHex.
            for (int col = 0; col < width; col++)
            {
                for (int row = 0; row < height; row++)
                {
                    int index = col + width * row;
                    if (cells[index] != null && cells[index].name == tileName)
                        return HexCoordinates.FromOffsetCoordinates(col, row);
                }
            }
            return GameGlobal.NullHex;
        }

        public void Resize(int width, int height)
        {
            // Calling with the current dimensions does nothing and raises no events.
            if (width != Width || height != Height)
            {
                int oldWidth = this.width;
                int oldHeight = this.height;
                ScriptableHexTile[] oldCells = cells;
                // The new width must be stored before GetIndex is used below, while oldIndex still
                // uses oldWidth. Example: going from 3x2 to 2x3, cell (1,1) moves from old index 4
                // to new index 3.
                this.width = width;
                this.height = height;

                cells = new ScriptableHexTile[Width * Height];

                // Only the overlap of the old and new sizes is copied. Tiles outside it are
                // dropped, and newly added cells stay null.
                for (int col = 0; col < width && col < oldWidth; col++)
                {
                    for (int row = 0; row < height && row < oldHeight; row++)
                    {
                        int oldIndex = col + row * oldWidth;
                        int index = GetIndex(col, row);

                        cells[index] = oldCells[oldIndex];
                    }
                }

                // The offset must be recentred before renderers rebuild in OnResize and repaint in
                // UpdateMap, so they place sprites at the new positions.
                UpdateOffset();
                OnResize(width, height);
                UpdateMap();
            }
        }



        /// <summary>
        /// Shifts every tile by the flat index distance translateX + translateY*width. Tiles whose
        /// destination falls outside the array are discarded.
        /// </summary>
        public void Translate(int translateX, int translateY)
        {
            ScriptableHexTile[] oldTiles = cells;
            cells = new ScriptableHexTile[Width * Height];

            
            int index = 0;
            for (int col = 0; col < width; col++)
            {
                for (int row = 0; row < height; row++)
                {
                    index = GetIndex(col, row) + translateX + translateY * width;
                    
                    if(0 <= index && index < cells.Length)
                        cells[index] = oldTiles[GetIndex(col, row)];
                }
            }


            // A flat shift makes cells wrap from the end of one row into the start of the next, so
            // the columns that received wrapped tiles are cleared. Example: with width 4 and
            // translateX 1, cell (3,0) lands at (0,1), and column 0 is then emptied. When
            // translateX is 0, negMin and negMax both equal width, so nothing is cleared.
            int negMin = translateX > 0 ? 0 : width + translateX;
            int negMax = translateX > 0 ? translateX : width;

            for(int col = negMin; col < negMax; col++)
            {
                for(int row = 0; row < height; row++)
                {
                    cells[GetIndex(col, row)] = null;
                }
            }
            


            UpdateOffset();
            // Renderers are notified through OnResize, then repainted with UpdateMap.
            OnResize(width, height);
            UpdateMap();
        }

        /// <summary>
        /// Uses the current width, so after a size change it gives the new layout's index.
        /// </summary>
        private int GetIndex(int x, int y)
        {
            return x + y * width;
        }
        public void UpdateMap()
        {
            OnUpdateMap();
        }
        public void SetHexScale(Vector2 scale)
        {
            hexScale = scale;
            UpdateOffset();
            OnUpdateMap();
        }
        public void SetHexSize(Vector2 size)
        {
            // HexSize.x equals 2*InnerRadius*scale.x, so dividing by it makes HexSize.x match the
            // requested width. The y size passes through unchanged because 2*OuterRadius is 1.
            size.x /= (2 * InnerRadius);
            SetHexScale(size);
        }

        private void UpdateOffset()
        {
            // This works out to (width-0.5)*W/2 and (height-1)*0.75*H/2, which centres the grid,
            // including the half-cell shift of odd rows. Example: width 4, W 1 gives an offset of
            // 1.75, so x runs from -1.75 to 1.75.
            offset.x = (width * HexSize.x + HexSize.x * 0.5f - HexSize.x) * 0.5f;
            offset.y = (0.75f * height * HexSize.y - 0.75f * HexSize.y) * 0.5f;
        }
    }

    /// <summary>
    /// An inclusive rectangle of offset cells given by two corners, which may be in any order.
    /// </summary>
    [Serializable]
    public class HexRect
    {
        public HexCoordinates Hex1;
        public HexCoordinates Hex2;

        /// <summary>
        /// Column and row are averaged with integer division, so the centre truncates toward zero
        /// on odd sums.
        /// </summary>
        public HexCoordinates CentralHex =>
            HexCoordinates.FromOffsetCoordinates(
                (Hex1.Col + Hex2.Col) / 2,
                (Hex1.Row + Hex2.Row) / 2
                );

        public HexRect(HexCoordinates hex1, HexCoordinates hex2)
        {
            Hex1 = hex1;
            Hex2 = hex2;
        }
        public HexRect(int col1, int row1, int col2, int row2)
        {
            Hex1 = HexCoordinates.FromOffsetCoordinates(col1, row1);
            Hex2 = HexCoordinates.FromOffsetCoordinates(col2, row2);
        }
        public bool Contains(HexCoordinates hex)
        {
            int minCol = Mathf.Min(Hex1.Col, Hex2.Col);
            int maxCol = Mathf.Max(Hex1.Col, Hex2.Col);
            int minRow = Mathf.Min(Hex1.Row, Hex2.Row);
            int maxRow = Mathf.Max(Hex1.Row, Hex2.Row);

            if(minCol <= hex.Col && hex.Col <= maxCol)
            {
                if(minRow <= hex.Row && hex.Row <= maxRow)
                {
                    return true;
                }
            }
            return false;
        }
    }


    /// <summary>
    /// Base for components that draw a sibling HexMap. Subclasses supply Resize, Translate and
    /// per-tile updates, while this class wires them to the map's hooks.
    /// </summary>
    [DisallowMultipleComponent]
    [ExecuteInEditMode]
    [RequireComponent(typeof(HexMap))]
    public abstract class HexMapRenderer : MonoBehaviour
    {
        [SerializeField]
        protected HexMap hexMap;
        [SerializeField]
        protected Transform parent;


        public virtual void Reset()
        {

            if (!hexMap)
                hexMap = GetComponent<HexMap>();

            // Tile objects live under a child named __HEXMAPRENDERER, which is reused if it
            // already exists, so repeated Reset or OnEnable calls do not create duplicates.
            parent = transform.Find("__HEXMAPRENDERER");
            if (parent == null)
            {
                parent = new GameObject("__HEXMAPRENDERER").transform;
                parent.SetParent(transform);
                parent.localPosition = Vector3.zero;
                parent.localScale = Vector3.one;
            }

            Resize(hexMap.Width, hexMap.Height);
            UpdateMap();
        }
        public virtual void OnEnable()
        {
            if (!hexMap)
                hexMap = GetComponent<HexMap>();

            parent = transform.Find("__HEXMAPRENDERER");
            if (parent == null)
            {
                parent = new GameObject("__HEXMAPRENDERER").transform;
                parent.SetParent(transform);
                parent.localPosition = Vector3.zero;
                parent.localScale = Vector3.one;
            }

            // Handlers are added here and removed with the same method groups in OnDisable, which
            // keeps exactly one subscription per enabled period.
            hexMap.OnResize += Resize;
            hexMap.OnTranslate += Translate;
            hexMap.OnUpdateTileAt += UpdateTileAt;
            hexMap.OnUpdateMap += UpdateMap;
            Resize(hexMap.Width, hexMap.Height);

            UpdateMap();
        }
        public virtual void OnDisable()
        {
            hexMap.OnResize -= Resize;
            hexMap.OnTranslate -= Translate;
            hexMap.OnUpdateTileAt -= UpdateTileAt;
            hexMap.OnUpdateMap -= UpdateMap;
        }

        public virtual void OnValidate()
        {
            UpdateMap();
        }

        public abstract void Resize(int width, int height);

        public abstract void Translate(int translateX, int translateY);
        public abstract void UpdateTileAt(HexCoordinates coords);
        /// <summary>
        /// Repaints by calling UpdateTileAt for every offset cell in the current map bounds.
        /// </summary>
        public virtual void UpdateMap()
        {
            for (int col = 0; col < hexMap.Width; col++)
            {
                for (int row = 0; row < hexMap.Height; row++)
                {
                    UpdateTileAt(HexCoordinates.FromOffsetCoordinates(col, row));
                }
            }
        }
        

        public void ClearChildren()
        {
            if (parent.childCount > 0)
            {
                // Destroy is deferred to the end of the frame, so iterating over the children
                // while destroying them is fine.
                if (Application.isPlaying) // destroy in playmode
                {
                    foreach (Transform child in parent)
                        Destroy(child.gameObject);
                }
                else // destroy in editormode
                {

                    // DestroyImmediate removes the child at once, so the loop keeps taking index 0
                    // until none are left.
                    while (parent.childCount > 0)
                        DestroyImmediate(parent.GetChild(0).gameObject);
                }
                
            }
        }
    }

}
