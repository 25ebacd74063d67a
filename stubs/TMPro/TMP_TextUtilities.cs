// Stand-in for TextMeshPro's TMP_TextUtilities: the link hit test.
using UnityEngine;

namespace TMPro
{
    public static class TMP_TextUtilities
    {
        // The index of the link under the point, -1 for none. The stand-in lays out no
        // characters, so no point is over a link.
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            return -1;
        }
    }
}
