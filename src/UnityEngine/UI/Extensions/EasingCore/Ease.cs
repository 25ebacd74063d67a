/*
 * Names the easing curves: Linear at 0, then the same ten shapes in In, Out and InOut order, so
 * each family keeps its offset; InBack is 1, OutBack 11, InOutBack 21.
 */
namespace UnityEngine.UI.Extensions.EasingCore
{
    public enum Ease
    {
        Linear,

        InBack,
        InBounce,
        InCirc,
        InCubic,
        InElastic,
        InExpo,
        InQuad,
        InQuart,
        InQuint,
        InSine,

        OutBack,
        OutBounce,
        OutCirc,
        OutCubic,
        OutElastic,
        OutExpo,
        OutQuad,
        OutQuart,
        OutQuint,
        OutSine,

        InOutBack,
        InOutBounce,
        InOutCirc,
        InOutCubic,
        InOutElastic,
        InOutExpo,
        InOutQuad,
        InOutQuart,
        InOutQuint,
        InOutSine
    }
}
