/*
 * Delegate shape for an easing curve, mapping a float t to a float.
 */
using UnityEngine;

namespace UnityEngine.UI.Extensions.EasingCore
{
    public delegate float EasingFunction(float t);
}
