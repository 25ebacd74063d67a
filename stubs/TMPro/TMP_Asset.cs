// Stand-in for TextMeshPro's TMP_Asset and TMP_FontAsset: a font is only a named blank asset here.
using UnityEngine;

namespace TMPro
{
    public abstract class TMP_Asset : ScriptableObject
    {
    }

    public class TMP_FontAsset : TMP_Asset
    {
    }
}
