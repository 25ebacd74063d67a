using UnityEngine;

namespace HexMap
{
    /// <summary>
    /// The one concrete map tile. The game reads a tile's terrain from its name (e.g. "Clear",
    /// "Sand", "Fort_Capuzzo"), so a tile is its name plus the art that draws it.
    /// </summary>
    public class HexTile : ScriptableHexTile
    {
        public Sprite sprite;
        public Texture2D icon;

        public override Sprite GetSprite()
        {
            return sprite;
        }

        public override Texture2D GetIcon()
        {
            return icon;
        }
    }
}
