// Stands in for DOTween: tweens that the engine stand-in advances each frame, the spiral plugin behind
// DOSpiral, and the inspector-set DOTweenAnimation on the time label.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins;
using UnityEngine;

namespace DG.Tweening
{
    public enum SpiralMode
    {
        Expand,
        ExpandThenContract
    }

    /// <summary>
    /// A tween that runs in scaled time until its duration.
    /// </summary>
    public abstract class Tween
    {
        public object target;
        internal float elapsed;
        internal float duration;

        internal abstract void Apply();
    }

    public abstract class Tweener : Tween
    {
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        static DOTween()
        {
            Engine.frame += () =>
            {
                foreach (var tween in tweens.ToArray())
                {
                    tween.elapsed = Math.Min(tween.elapsed + Time.deltaTime, tween.duration);
                    tween.Apply();
                    if (tween.elapsed >= tween.duration) tweens.Remove(tween);
                }
            };
        }

        public static TweenerCore<T1, T2, TPlugOptions> To<T1, T2, TPlugOptions>(ABSTweenPlugin<T1, T2, TPlugOptions> plugin, Func<T1> getter, Action<T1> setter, T2 endValue, float duration)
        {
            var tween = new TweenerCore<T1, T2, TPlugOptions> { plugin = plugin, setter = setter, startValue = getter(), endValue = endValue, duration = duration };
            tweens.Add(tween);
            return tween;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetTarget<T>(this T tween, object target) where T : Tween
        {
            tween.target = target;
            return tween;
        }
    }

    /// <summary>
    /// The animation set in the inspector: a pulse of the object's scale from endValue back to its own scale.
    /// DORestart plays it again from its start.
    /// </summary>
    public class DOTweenAnimation : MonoBehaviour
    {
        public Vector3 endValue = new Vector3(1.5f, 1.5f, 1.5f);
        public float duration = 0.5f;
        Vector3 scale;
        float elapsed = float.PositiveInfinity;

        void Awake() => scale = transform.localScale;

        void Update()
        {
            elapsed += Time.deltaTime;
            transform.localScale = Vector3.Lerp(endValue, scale, elapsed / duration);
        }

        public void DORestart(bool fromHere) => elapsed = 0;
    }
}

namespace DG.Tweening.Core
{
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener
    {
        public TPlugOptions plugOptions;
        internal ABSTweenPlugin<T1, T2, TPlugOptions> plugin;
        internal Action<T1> setter;
        internal T1 startValue;
        internal T2 endValue;

        internal override void Apply() => setter(plugin.Evaluate(plugOptions, startValue, endValue, elapsed, duration));
    }
}

namespace DG.Tweening.Plugins
{
    using DG.Tweening.Plugins.Options;

    public abstract class ABSTweenPlugin<T1, T2, TPlugOptions>
    {
        internal abstract T1 Evaluate(TPlugOptions options, T1 start, T2 end, float elapsed, float duration);
    }

    /// <summary>
    /// Turns about the axis (the tween's end value) through the start: frequency turns a second, the radius
    /// growing speed units a second (shrinking again after half the duration with ExpandThenContract), and
    /// depth units a second along the axis; snapping rounds to whole units.
    /// </summary>
    public class SpiralPlugin : ABSTweenPlugin<Vector3, Vector3, SpiralOptions>
    {
        static SpiralPlugin plugin;

        public SpiralPlugin() => plugin = this;

        public static SpiralPlugin Get() => plugin;

        internal override Vector3 Evaluate(SpiralOptions options, Vector3 start, Vector3 axis, float elapsed, float duration)
        {
            var forward = axis * (1 / axis.magnitude);
            var side = Cross(forward, MathF.Abs(forward.y) < 0.9f ? Vector3.up : new Vector3(1, 0, 0));
            side = side * (1 / side.magnitude);
            var angle = 2 * MathF.PI * options.frequency * elapsed;
            var radius = options.speed * (options.mode == SpiralMode.ExpandThenContract ? Math.Min(elapsed, duration - elapsed) : elapsed);
            var position = start + (side * MathF.Cos(angle) + Cross(forward, side) * MathF.Sin(angle)) * radius + forward * (options.depth * elapsed);

            return options.snapping ? new Vector3(MathF.Round(position.x), MathF.Round(position.y), MathF.Round(position.z)) : position;
        }

        static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct SpiralOptions
    {
        public SpiralMode mode;
        public float speed;
        public float frequency;
        public float depth;
        public bool snapping;
    }
}
