// A small working replacement for DOTween (DG.Tweening), the asset-store tweening library: only the
// shortcuts the scripts call. A tween moves its value linearly to the target in game time, stepped
// by a behaviour on a GameObject of its own; as in DOTween's safe mode, an exception thrown in a
// callback is printed and the other tweens go on.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public class Tween
    {
        readonly float duration;
        readonly Action<float> apply;
        double elapsed;
        TweenCallback onUpdate;
        TweenCallback onComplete;

        internal Tween(float duration, Action<float> apply)
        {
            this.duration = duration;
            this.apply = apply;
            TweenStepper.Instance.tweens.Add(this);
        }

        public Tween OnUpdate(TweenCallback action)
        {
            onUpdate = action;
            return this;
        }

        public Tween OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }

        /// <summary>Returns true once the tween has reached its target.</summary>
        internal bool Step(float deltaTime)
        {
            elapsed += deltaTime;
            var done = elapsed >= duration - 0.0001;
            apply(done ? 1 : (float)(elapsed / duration));
            Safe(onUpdate);
            if (done)
            {
                Safe(onComplete);
            }
            return done;
        }

        static void Safe(TweenCallback callback)
        {
            try
            {
                callback?.Invoke();
            }
            catch (Exception e)
            {
                MonoBehaviour.print("Tween callback failed: " + e.Message);
            }
        }
    }

    class TweenStepper : MonoBehaviour
    {
        static TweenStepper instance;
        internal readonly List<Tween> tweens = new List<Tween>();

        internal static TweenStepper Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameObject("[DOTween]").AddComponent<TweenStepper>();
                }
                return instance;
            }
        }

        void Update()
        {
            foreach (var tween in tweens.ToArray())
            {
                if (tween.Step(Time.deltaTime))
                {
                    tweens.Remove(tween);
                }
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tween DOFillAmount(this Image target, float endValue, float duration) => To(target.fillAmount, endValue, duration, v => target.fillAmount = v);

        public static Tween DOLocalMoveY(this Transform target, float endValue, float duration) => To(target.localPosition.y, endValue, duration, v => target.localPosition.y = v);

        public static Tween DOScale(this Transform target, float endValue, float duration) => To(target.localScale, new Vector3(endValue, endValue, endValue), duration, v => target.localScale = v);

        public static Tween DOScaleY(this Transform target, float endValue, float duration) => To(target.localScale.y, endValue, duration, v => target.localScale.y = v);

        public static Tween DOMove(this Transform target, Vector3 endValue, float duration) => To(target.position, endValue, duration, v => target.position = v);

        /// <summary>
        /// Each Euler angle moves straight from its 0..360 reading to the target, so 350 to 10
        /// turns back through 180; DOTween's default rotate mode takes the shortest way.
        /// </summary>
        public static Tween DORotate(this Transform target, Vector3 endValue, float duration) => To(target.rotation.eulerAngles, endValue, duration, v => target.rotation = Quaternion.Euler(v));

        public static Tween DOLocalRotate(this Transform target, Vector3 endValue, float duration) => To(target.localEulerAngles, endValue, duration, v => target.localEulerAngles = v);

        /// <summary>
        /// The start value is read here, when the shortcut is called, and the value moves linearly;
        /// DOTween reads it when the tween starts and eases with OutQuad unless told otherwise.
        /// </summary>
        static Tween To(float from, float to, float duration, Action<float> set) => new Tween(duration, f => set(from + (to - from) * f));

        static Tween To(Vector3 from, Vector3 to, float duration, Action<Vector3> set) => new Tween(duration, f => set(from + (to - from) * f));
    }
}
