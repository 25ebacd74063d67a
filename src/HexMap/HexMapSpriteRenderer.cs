/*
 * Draws each occupied cell of the sibling HexMap as a SpriteRenderer on its own hidden child
 * object, kept in a flat array that mirrors the map's cell indexing. Sprite objects are created
 * lazily on the first tile and are deactivated rather than destroyed when a cell empties. Resize
 * and Translate throw away all children and the array, and the next UpdateMap recreates them.
 */
using UnityEngine;

namespace HexMap
{
    public class HexMapSpriteRenderer : HexMapRenderer
    {
        public Color color;
        public Material material;
        public string sortingLayer;
        public int orderInLayer;

        [SerializeField]
        private SpriteRenderer[] spriteMap;

        public override void Reset()
        {
            base.Reset();
            color = Color.white;
            // Assigns a fresh material built from the built-in Sprites/Default shader.
            material = new Material(Shader.Find("Sprites/Default"));
        }


        public override void Resize(int width, int height)
        {
            if (spriteMap != null)
            {
                // When only the shape changes but the cell count stays the same (e.g. 2x3 to 3x2),
                // the existing sprites are kept. UpdateMap then moves them because UpdateTileAt
                // always resets their position.
                if (width * height == spriteMap.Length)
                    return;
            }

            ClearChildren();
            spriteMap = new SpriteRenderer[hexMap.Width * hexMap.Height];
        }

        public override void Translate(int translateX, int translateY)
        {
            ClearChildren();
            spriteMap = new SpriteRenderer[hexMap.Width * hexMap.Height];
        }

        public override void UpdateTileAt(HexCoordinates coords)
        {
            // The index is built the same way as HexMap's cell index. Cells beyond the array,
            // possible after the map grows before Resize runs, are skipped.
            int index = coords.Col + hexMap.Width * coords.Row;
            if (index > spriteMap.Length)
                return;

            if (index >= spriteMap.Length)
                return;

            SpriteRenderer spriteRenderer = spriteMap[index];
            ScriptableHexTile tile = hexMap.GetTileAt(coords);


            // Empty cells without a sprite cost nothing, because objects are only created once a
            // tile appears.
            if (spriteRenderer == null && tile == null)
                return;

            if (spriteRenderer == null)
            {

                if (parent == null)
                    return;

                GameObject go = new GameObject($"[{coords.Col},{coords.Row}]");
                spriteRenderer = go.AddComponent<SpriteRenderer>();
                go.transform.parent = parent;
                go.transform.localScale = Vector3.one;
                go.transform.rotation = Quaternion.identity;
                // Sprite objects are hidden from the Hierarchy window and are only reachable
                // through spriteMap and the parent.
                go.hideFlags = HideFlags.HideInHierarchy;
                spriteMap[index] = spriteRenderer;
            }

            Vector3 pos = hexMap.HexToLocalPosition(coords);
            spriteRenderer.transform.localPosition = pos;

            // Clearing a tile only deactivates its object, so a later tile can reuse it.
            spriteRenderer.gameObject.SetActive(tile !=null);
            if (tile)
            {
                spriteRenderer.sprite = tile.GetSprite();
                spriteRenderer.color = color;
                spriteRenderer.material = material;
                // Each tile's order is added on top of the renderer's base order, letting tiles
                // layer within one sorting layer.
                spriteRenderer.sortingOrder = orderInLayer + tile.orderInLayer;
                spriteRenderer.sortingLayerName = sortingLayer;
            }

        }
    }
}
