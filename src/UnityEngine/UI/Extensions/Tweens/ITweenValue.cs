/*
 * Internal tween target: takes a progress float, reports duration and time-scale use, validates
 * and finishes.
 */
namespace UnityEngine.UI.Extensions.Tweens
{
    internal interface ITweenValue
    {
        void TweenValue(float floatPercentage);

        bool ignoreTimeScale { get; }
        float duration { get; }

        bool ValidTarget();
        void Finished();
    }
}
