// Stands in for NGUI's tweens (UITweener, TweenAlpha) and the label-outline tween built on them:
// they advance over the engine's virtual time and set the value each frame until the end.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseOut }
	public enum Style { Once }

	public Method method = Method.Linear;
	public Style style = Style.Once;
	/// <summary>Shapes the eased factor; none means linear.</summary>
	public AnimationCurve animationCurve;
	public float duration = 1f;
	float mFactor;

	/// <summary>Advances on unscaled time; at the end it sets the final value and disables itself.</summary>
	void Update()
	{
		mFactor = duration > 0f ? Mathf.Clamp01(mFactor + Time.unscaledDeltaTime / duration) : 1f;
		Sample(mFactor);
		if (mFactor >= 1f) enabled = false;
	}

	void Sample(float factor)
	{
		float val = method == Method.EaseOut ? Mathf.Sin(0.5f * Mathf.PI * factor) : factor;
		OnUpdate(animationCurve != null ? animationCurve.Evaluate(val) : val);
	}

	protected abstract void OnUpdate(float factor);

	/// <summary>Gets or adds the tween on the object and starts it from the beginning, once, linear; with no duration it ends at once.</summary>
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.AddMissingComponent<T>();
		comp.style = Style.Once;
		comp.method = Method.Linear;
		comp.animationCurve = null;
		comp.duration = duration;
		comp.mFactor = 0f;
		comp.enabled = true;
		return comp;
	}

	protected void FinishIfInstant()
	{
		if (duration > 0f) return;
		Sample(1f);
		enabled = false;
	}
}

/// <summary>Tweens the alpha of the widget or panel on its object.</summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	public float value
	{
		get { UIRect r = GetComponent<UIRect>(); return r != null ? r.alpha : 1f; }
		set { UIRect r = GetComponent<UIRect>(); if (r != null) r.alpha = value; }
	}

	protected override void OnUpdate(float factor)
	{
		value = Mathf.Lerp(from, to, factor);
	}

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = Begin<TweenAlpha>(go, duration);
		comp.from = comp.value;
		comp.to = alpha;
		comp.FinishIfInstant();
		return comp;
	}
}

/// <summary>Tweens the outline (effect distance and colour) of the label on its object.</summary>
public class TweenLabelOutline : UITweener
{
	public Vector2 fromDistance;
	public Vector2 toDistance;
	public Color fromColor;
	public Color toColor;

	protected override void OnUpdate(float f)
	{
		UILabel label = GetComponent<UILabel>();
		if (label == null) return;
		label.effectDistance = new Vector2(fromDistance.x + (toDistance.x - fromDistance.x) * f, fromDistance.y + (toDistance.y - fromDistance.y) * f);
		label.effectColor = new Color(fromColor.r + (toColor.r - fromColor.r) * f, fromColor.g + (toColor.g - fromColor.g) * f,
			fromColor.b + (toColor.b - fromColor.b) * f, fromColor.a + (toColor.a - fromColor.a) * f);
	}

	public static TweenLabelOutline Begin(GameObject go, float duration, Vector2 distance, Color color)
	{
		TweenLabelOutline comp = Begin<TweenLabelOutline>(go, duration);
		UILabel label = go.GetComponent<UILabel>();
		if (label != null)
		{
			comp.fromDistance = label.effectDistance;
			comp.fromColor = label.effectColor;
		}
		comp.toDistance = distance;
		comp.toColor = color;
		comp.FinishIfInstant();
		return comp;
	}

	public static bool IsRunning(GameObject go)
	{
		TweenLabelOutline t = go.GetComponent<TweenLabelOutline>();
		return t != null && t.enabled;
	}
}
