/*
 * Base asset type for map tiles, supplying a sprite, an icon and a sorting offset.
 */
using UnityEngine;

namespace HexMap
{
    public abstract class ScriptableHexTile : ScriptableObject
    {
        public int orderInLayer;

        public abstract Sprite GetSprite();
        public abstract Texture2D GetIcon();
    }
}
