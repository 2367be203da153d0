// Stand-in for DOTween: tweens run over the host's frames after their delay, linearly, and call OnComplete at their end.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum Ease { Linear, InQuad, OutQuad, InOutQuad }

    public class Tween
    {
        internal object target;
        internal float duration, delay, elapsed;
        internal Action start;
        internal Action<float> apply;
        internal TweenCallback onComplete;
        bool _started;

        public Tween SetDelay(float seconds) { delay = seconds; return this; }
        public Tween SetEase(Ease ease) { return this; }
        public Tween Play() { return this; }
        public Tween OnComplete(TweenCallback action) { onComplete = action; return this; }

        /// <summary>False once it has ended.</summary>
        internal bool Advance(float deltaTime)
        {
            elapsed += deltaTime;
            if (elapsed < delay) return true;
            if (!_started) { _started = true; start(); }
            float t = duration <= 0 ? 1 : Mathf.Clamp01((elapsed - delay) / duration);
            apply(t);
            return t < 1;
        }
    }

    public delegate void TweenCallback();

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        public static int KillAll(bool complete = false)
        {
            int count = tweens.Count;
            tweens.Clear();
            return count;
        }

        internal static int Kill(object target) { return tweens.RemoveAll(t => t.target == target); }

        internal static Tween To<T>(object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
        {
            T from = default(T);
            var tween = new Tween { target = target, duration = duration };
            tween.start = () => from = get();
            tween.apply = t => set(t >= 1 ? end : lerp(from, end, t));
            tweens.Add(tween);
            return tween;
        }

        internal static void Tick(float deltaTime)
        {
            foreach (var tween in tweens.ToList())
            {
                if (!tweens.Contains(tween)) continue;
                if (tween.target is UnityEngine.Object o && !o) { tweens.Remove(tween); continue; }
                if (tween.Advance(deltaTime)) continue;
                tweens.Remove(tween);
                tween.onComplete?.Invoke();
            }
        }
    }

    public static class ShortcutExtensions
    {
        static float Lerp(float a, float b, float t) { return a + (b - a) * t; }

        public static Tween DOScale(this Transform target, Vector3 end, float duration)
        {
            return DOTween.To(target, () => target.localScale, v => target.localScale = v, end, duration, Vector3.Lerp);
        }

        public static Tween DOFillAmount(this Image target, float end, float duration)
        {
            return DOTween.To(target, () => target.fillAmount, v => target.fillAmount = v, end, duration, Lerp);
        }

        public static Tween DOFade(this Image target, float end, float duration)
        {
            return DOTween.To(target, () => target.color.a, v => target.color.a = v, end, duration, Lerp);
        }

        public static Tween DOFade(this AudioSource target, float end, float duration)
        {
            return DOTween.To(target, () => target.volume, v => target.volume = v, end, duration, Lerp);
        }

        public static Tween DOColor(this Text target, Color end, float duration)
        {
            return DOTween.To(target, () => target.color, v => target.color = v, end, duration, Color.Lerp);
        }

        public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target); }
    }
}
