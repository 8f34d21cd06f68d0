// Stand-in for DOTween (DG.Tweening): only what the background modifiers call. Tweens advance by
// Time.deltaTime every frame, driven by a hidden component's Update, and move or scale a transform.
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public enum PathType
    {
        Linear,
        CubicBezier
    }

    public enum PathMode
    {
        Ignore,
        Full3D
    }

    public abstract class Tween
    {
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType;
        internal float elapsed;
        internal bool playing = true;
        internal bool killed;
        internal bool completed;
        internal bool autoKill = true;
        internal GameObject link;

        public TweenCallback onComplete;

        protected Tween(float duration)
        {
            this.duration = duration;
            TweenRunner.Add(this);
        }

        /// <summary>Puts the target where the tween is at t, 0 its start and 1 its end.</summary>
        protected abstract void Apply(float t);

        internal void Advance(float deltaTime)
        {
            if (!(link is null) && link == null)
            {
                killed = true;
            }

            if (killed || completed || !playing)
            {
                return;
            }

            elapsed += deltaTime;
            if (loops >= 0 && elapsed >= duration * loops)
            {
                Complete();
                return;
            }

            var loop = duration > 0 ? (int)(elapsed / duration) : 0;
            var t = duration > 0 ? elapsed / duration - loop : 1;
            Apply(loopType == LoopType.Yoyo && loop % 2 == 1 ? 1 - t : t);
        }

        /// <summary>To the end of the last loop; no effect on a tween that loops for ever.</summary>
        internal void Complete()
        {
            if (killed || completed || loops < 0)
            {
                return;
            }

            Apply(loopType == LoopType.Yoyo && loops % 2 == 0 ? 0 : 1);
            completed = true;
            onComplete?.Invoke();
            killed |= autoKill;
        }
    }

    public class Tweener : Tween
    {
        private readonly Action<float> _apply;

        internal Tweener(float duration, Action<float> apply) : base(duration) => _apply = apply;

        protected override void Apply(float t) => _apply(t);
    }

    public static class ShortcutExtensions
    {
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            var start = target.localScale;
            return new TweenerCore<Vector3, Vector3, VectorOptions>(duration, t => target.localScale = start + (endValue - start) * t);
        }

        /// <summary>CubicBezier: each waypoint is followed by its two control points; the path starts where the transform is.</summary>
        public static Tweener DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear,
            PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            var start = target.localPosition;
            var segments = path.Length / 3;
            return new Tweener(duration, t =>
            {
                var index = Math.Min((int)(t * segments), segments - 1);
                var u = t * segments - index;
                var from = index == 0 ? start : path[index * 3 - 3];
                var v = 1 - u;
                target.localPosition = from * (v * v * v) + path[index * 3 + 1] * (3 * v * v * u) + path[index * 3 + 2] * (3 * v * u * u) + path[index * 3] * (u * u * u);
            });
        }

        /// <summary>Random offsets within strength, vibrato a second, smaller towards the end with fadeOut; ends where it started.</summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90,
            bool snapping = false, bool fadeOut = true)
        {
            var start = target.localPosition;
            var shakes = Math.Max(1, (int)Math.Round(vibrato * duration));
            var points = new List<Vector3> { start };
            var angle = TweenRunner.Random.NextDouble() * 360;
            for (var i = 0; i < shakes; i++)
            {
                var size = strength * (fadeOut ? 1 - (float)i / shakes : 1);
                angle += 180 + (TweenRunner.Random.NextDouble() * 2 - 1) * randomness;
                var offset = new Vector3((float)Math.Cos(angle * Math.PI / 180), (float)Math.Sin(angle * Math.PI / 180)) * size;
                points.Add(snapping ? new Vector3((float)Math.Round(start.x + offset.x), (float)Math.Round(start.y + offset.y), start.z) : start + offset);
            }

            points.Add(start);
            return new Tweener(duration, t =>
            {
                var index = Math.Min((int)(t * (points.Count - 1)), points.Count - 2);
                var u = t * (points.Count - 1) - index;
                target.localPosition = points[index] + (points[index + 1] - points[index]) * u;
            });
        }
    }

    public static class TweenSettingsExtensions
    {
        /// <summary>The tween is killed when the object is destroyed.</summary>
        public static T SetLink<T>(this T tween, GameObject gameObject) where T : Tween
        {
            tween.link = gameObject;
            return tween;
        }

        /// <summary>-1 loops for ever; Yoyo plays every other loop backwards.</summary>
        public static T SetLoops<T>(this T tween, int loops, LoopType loopType) where T : Tween
        {
            tween.loops = loops;
            tween.loopType = loopType;
            return tween;
        }

        public static T SetAutoKill<T>(this T tween) where T : Tween
        {
            tween.autoKill = true;
            return tween;
        }
    }

    public static class TweenExtensions
    {
        public static T Pause<T>(this T tween) where T : Tween
        {
            tween.playing = false;
            return tween;
        }

        public static T Play<T>(this T tween) where T : Tween
        {
            tween.playing = true;
            return tween;
        }

        public static void Complete(this Tween tween) => tween.Complete();

        public static void Kill(this Tween tween, bool complete = false)
        {
            if (complete)
            {
                tween.Complete();
            }

            tween.killed = true;
        }

        /// <summary>True once the tween has ended; a killed tween, auto-killed at its end too, is invalid and answers false.</summary>
        public static bool IsComplete(this Tween tween) => !tween.killed && tween.completed;

        public static bool IsActive(this Tween tween) => !tween.killed;
    }

    /// <summary>The hidden component whose Update advances every live tween.</summary>
    internal class TweenRunner : MonoBehaviour
    {
        internal static readonly System.Random Random = new System.Random(0);
        private static readonly List<Tween> Tweens = new List<Tween>();
        private static TweenRunner _runner;

        internal static void Add(Tween tween)
        {
            if (_runner == null)
            {
                _runner = new GameObject("[DOTween]").AddComponent<TweenRunner>();
            }

            Tweens.Add(tween);
        }

        private void Update()
        {
            foreach (var tween in Tweens.ToList())
            {
                tween.Advance(Time.deltaTime);
            }

            Tweens.RemoveAll(t => t.killed);
        }
    }
}

namespace DG.Tweening.Core
{
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener
    {
        internal TweenerCore(float duration, Action<float> apply) : base(duration, apply)
        {
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct VectorOptions
    {
    }
}
