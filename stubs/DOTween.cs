// Stand-in for DOTween (DG.Tweening): the tweens and sequences that the game makes, run on the player loop in
// scaled time by a hidden "[DOTween]" object. A tween moves its value from where it stands when it starts to
// the end value along its ease, lands on it, then calls OnComplete; never inside the call that made it.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// This stub has only two eases, while real DOTween offers many more, such as Linear.
    /// </summary>
    public enum Ease { OutQuad, OutBack }

    public class Tween
    {
        internal Func<Action<float>> begin;
        internal float duration;
        internal Ease ease = Ease.OutQuad;
        internal Action onComplete;
        Action<float> apply;
        float elapsed = -1;

        // True once it has ended.
        internal virtual bool Update(float deltaTime)
        {
            if (elapsed < 0)
            {
                elapsed = 0;
                apply = begin != null ? begin() : null;
            }
            elapsed += deltaTime;
            float t = duration > 0 ? Math.Min(elapsed / duration, 1) : 1;
            if (apply != null)
            {
                apply(Evaluate(t));
            }
            if (t < 1)
            {
                return false;
            }
            if (onComplete != null)
            {
                onComplete();
            }
            return true;
        }

        float Evaluate(float t)
        {
            if (ease == Ease.OutBack)
            {
                const float s = 1.70158f;
                t -= 1;
                return t * t * ((s + 1) * t + s) + 1;
            }
            return -t * (t - 2);
        }
    }

    public class Sequence : Tween
    {
        List<Tween> parts = new List<Tween>();

        public Sequence Append(Tween tween)
        {
            DOTween.Runner.tweens.Remove(tween);
            parts.Add(tween);
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            parts.Add(new Tween { duration = interval });
            return this;
        }

        internal override bool Update(float deltaTime)
        {
            while (parts.Count > 0 && parts[0].Update(deltaTime))
            {
                parts.RemoveAt(0);
                deltaTime = 0;
            }
            return parts.Count == 0 && base.Update(0);
        }
    }

    public class DOTween : MonoBehaviour
    {
        static DOTween runner;
        internal List<Tween> tweens = new List<Tween>();

        internal static DOTween Runner
        {
            get
            {
                if (!runner)
                {
                    runner = new GameObject("[DOTween]").AddComponent<DOTween>();
                }
                return runner;
            }
        }

        public static Sequence Sequence() { return Add(new Sequence()); }

        internal static T Add<T>(T tween) where T : Tween
        {
            Runner.tweens.Add(tween);
            return tween;
        }

        internal static Tween To(float duration, Func<Action<float>> begin) { return Add(new Tween { duration = duration, begin = begin }); }

        void Update()
        {
            foreach (Tween tween in tweens.ToArray())
            {
                if (tween.Update(Time.deltaTime))
                {
                    tweens.Remove(tween);
                }
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            tween.ease = ease;
            return tween;
        }

        public static T OnComplete<T>(this T tween, Action action) where T : Tween
        {
            tween.onComplete = action;
            return tween;
        }

        static float Lerp(float from, float to, float t) { return from + (to - from) * t; }

        public static Tween DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            return DOTween.To(duration, () =>
            {
                float from = target.anchoredPosition.y;
                return t => target.anchoredPosition = new Vector2(target.anchoredPosition.x, Lerp(from, endValue, t));
            });
        }

        public static Tween DOFillAmount(this Image target, float endValue, float duration)
        {
            return DOTween.To(duration, () =>
            {
                float from = target.fillAmount;
                return t => target.fillAmount = Lerp(from, endValue, t);
            });
        }

        public static Tween DOScale(this Transform target, float endValue, float duration)
        {
            return DOTween.To(duration, () =>
            {
                Vector3 from = target.localScale;
                return t => target.localScale = new Vector3(Lerp(from.x, endValue, t), Lerp(from.y, endValue, t), Lerp(from.z, endValue, t));
            });
        }

        public static Tween DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return DOTween.To(duration, () =>
            {
                float from = target.localPosition.y;
                return t => target.localPosition = new Vector3(target.localPosition.x, Lerp(from, endValue, t), target.localPosition.z);
            });
        }

        // Shakes around where it stands, less and less, and comes back there.
        public static Tween DOShakePosition(this Transform target, float duration, float strength, int vibrato, float randomness, bool snapping, bool fadeOut)
        {
            // This stub ignores vibrato, randomness and snapping, and jumps to a fresh random
            // offset on each frame. Real DOTween uses vibrato for how often it shakes, randomness
            // for the spread of directions, and snapping to keep whole values.
            return DOTween.To(duration, () =>
            {
                Vector3 from = target.localPosition;
                return t => target.localPosition = from + new Vector3(UnityEngine.Random.Range(-100, 101), UnityEngine.Random.Range(-100, 101), 0) * (strength / 100 * (t < 1 ? (fadeOut ? 1 - t : 1) : 0));
            });
        }
    }
}
