/*
 * Adds DOSpiral extension methods that build spiral tweens over a Transform's local position or a
 * Rigidbody's position through SpiralPlugin. The static constructor instantiates the plugin once
 * before either method runs; both methods normalize speed and axis, create the tween with the axis
 * as end value, and copy the spiral settings into its options.
 */
namespace DG.Tweening
{
    using UnityEngine;
    using DG.Tweening.Core;
    using DG.Tweening.Plugins.Options;
    using DG.Tweening.Plugins;
    #pragma warning disable 1591

    public static class DOTweenProShortcuts
    {
        #region SpiralPlugin registration

        // On class constructor register SpiralPlugin
        static DOTweenProShortcuts() {
            new SpiralPlugin(); // Only one instantiation is enough
        }

        #endregion

        #region Transform

        public static Tweener DOSpiral(this Transform target, float duration, Vector3? axis = null, SpiralMode mode = SpiralMode.Expand, float speed = 1f, float frequency = 10f, float depth = 0f, bool snapping = false)
        {
            if (Mathf.Approximately(speed, 0)) speed = 1;
            if (axis == null || axis == Vector3.zero) axis = Vector3.forward;
            // Reads and writes localPosition, so the spiral is relative to the parent.
            TweenerCore<Vector3, Vector3, SpiralOptions> tween = DOTween.To(SpiralPlugin.Get(), () => target.localPosition, x => target.localPosition = x, (Vector3)axis, duration)
                .SetTarget(target);
            tween.plugOptions.mode = mode;
            tween.plugOptions.speed = speed;
            tween.plugOptions.frequency = frequency;
            tween.plugOptions.depth = depth;
            tween.plugOptions.snapping = snapping;
            return tween;
        }

        #endregion

        #region Rigidbody

        public static Tweener DOSpiral(this Rigidbody target, float duration, Vector3? axis = null, SpiralMode mode = SpiralMode.Expand, float speed = 1f, float frequency = 10f, float depth = 0f, bool snapping = false)
        {
            if (Mathf.Approximately(speed, 0)) speed = 1;
            if (axis == null || axis == Vector3.zero) axis = Vector3.forward;
            // Writes through MovePosition rather than setting position, so the body is moved
            // through the physics step and in world space.
            TweenerCore<Vector3, Vector3, SpiralOptions> tween = DOTween.To(SpiralPlugin.Get(), () => target.position, target.MovePosition, (Vector3)axis, duration)
                .SetTarget(target);
            tween.plugOptions.mode = mode;
            tween.plugOptions.speed = speed;
            tween.plugOptions.frequency = frequency;
            tween.plugOptions.depth = depth;
            tween.plugOptions.snapping = snapping;
            return tween;
        }

        #endregion
    }
}
