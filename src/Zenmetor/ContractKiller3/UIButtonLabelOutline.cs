using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Plays a short flash on a label when its button is pressed. On press, and only if the
    /// component is enabled, has a target and no outline tween is already running on it, it starts
    /// two tweens. One takes alpha toward 0.15 and back. The other sweeps the label outline out to
    /// outlineX and back in a faded colour.
    /// </summary>
    public class UIButtonLabelOutline : MonoBehaviour
    {
        public UILabel target;
        public float outlineX = 50f;
        public float speedFactor = 1.5f;

        /// <summary>
        /// Only the press-down event starts the effect; release is ignored. Durations are divided
        /// by speedFactor; with the default 1.5, the alpha tween lasts about 0.167 and the outline
        /// tween about 0.233.
        /// </summary>
        void OnPress(bool isPressed)
        {
            if (enabled && isPressed && target != null)
            {
                if (!TweenLabelOutline.IsRunning(target.gameObject))
                {
                    TweenAlpha tweenAlpha = TweenAlpha.Begin(target.gameObject, 0.25f / speedFactor, 0.15f);
                    tweenAlpha.from = target.color.a;
                    // The curve rises from 0 to 1 at the midpoint and falls back to 0, so the
                    // alpha reaches its target halfway and returns to where it started.
                    tweenAlpha.animationCurve = new AnimationCurve(
                        new Keyframe(0, 0),
                        new Keyframe(0.5f, 1, 1f, 1),
                        new Keyframe(1, 0));

                    Color toColor = target.color;
                    // The outline colour is the label's colour at alpha 0.2.
                    toColor.a = 0.2f;

                    TweenLabelOutline tween = TweenLabelOutline.Begin(target.gameObject, 0.35f / speedFactor, new Vector2(outlineX, 0), toColor);
                    tween.animationCurve = new AnimationCurve(
                            new Keyframe(0, 0),
                            new Keyframe(0.5f, 1),
                            new Keyframe(1, 0));
                    tween.style = UITweener.Style.Once;
                    tween.method = UITweener.Method.EaseOut;
                }
            }
        }

    }

}
