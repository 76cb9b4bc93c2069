// Stands in for NGUI's layout and scrolling: UIGrid, UIScrollView, UIDragScrollView, SpringPanel.
// Positions are kept in the transforms; sizes come from the widgets and the panel's clip size.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	/// <summary>Cells on a line before the next line starts (0 = one line).</summary>
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = true;

	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform t = transform.GetChild(i);
			if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
		}
		return list;
	}

	public Transform GetChild(int index)
	{
		List<Transform> list = GetChildList();
		return index >= 0 && index < list.Count ? list[index] : null;
	}

	void Start()
	{
		Reposition();
	}

	/// <summary>Lays the children out in cells, left to right and top to bottom.</summary>
	public void Reposition()
	{
		int x = 0, y = 0;
		foreach (Transform t in GetChildList())
		{
			float z = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, -cellHeight * y, z)
				: new Vector3(cellWidth * y, -cellHeight * x, z);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
	}
}

/// <summary>Moves its content inside the panel's clip area; content smaller than the area stays at the top left.</summary>
[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted }

	public Movement movement = Movement.Horizontal;
	public float momentumAmount = 35f;
	public Vector3 currentMomentum;
	UIPanel mPanel;
	bool mPressed;

	public UIPanel panel
	{
		get
		{
			if (mPanel == null) mPanel = GetComponent<UIPanel>();
			return mPanel;
		}
	}

	/// <summary>True when the content is taller than the clip area.</summary>
	public bool shouldMoveVertically
	{
		get
		{
			Vector2 min, max;
			if (panel == null || !panel.hasClipping || !GetBounds(out min, out max)) return false;
			return Mathf.RoundToInt(max.y - min.y - panel.height) > 0;
		}
	}

	/// <summary>Rectangle of the active widgets below, in this object's space (rotation ignored).</summary>
	bool GetBounds(out Vector2 min, out Vector2 max)
	{
		min = new Vector2(float.MaxValue, float.MaxValue);
		max = new Vector2(float.MinValue, float.MinValue);
		bool any = false;
		foreach (UIWidget w in GetComponentsInChildren<UIWidget>(false))
		{
			if (w.gameObject == gameObject) continue;
			Vector2 p = w.pivotOffset;
			Vector3 a = ToLocal(w.transform, new Vector3(-p.x * w.width, -p.y * w.height, 0f));
			Vector3 b = ToLocal(w.transform, new Vector3((1f - p.x) * w.width, (1f - p.y) * w.height, 0f));
			min = new Vector2(Mathf.Min(min.x, a.x, b.x), Mathf.Min(min.y, a.y, b.y));
			max = new Vector2(Mathf.Max(max.x, a.x, b.x), Mathf.Max(max.y, a.y, b.y));
			any = true;
		}
		return any;
	}

	Vector3 ToLocal(Transform t, Vector3 p)
	{
		for (; t != null && t != transform; t = t.parent)
		{
			Vector3 s = t.localScale;
			p = new Vector3(p.x * s.x, p.y * s.y, p.z * s.z) + t.localPosition;
		}
		return p;
	}

	/// <summary>Offset that brings the content back into the clip area along the axes it moves on.</summary>
	Vector3 ConstrainOffset(bool toTopLeft)
	{
		Vector2 min, max;
		if (panel == null || !panel.hasClipping || !GetBounds(out min, out max)) return Vector3.zero;
		Vector2 c = panel.clipOffset;
		float left = c.x - panel.width * 0.5f, right = c.x + panel.width * 0.5f;
		float bottom = c.y - panel.height * 0.5f, top = c.y + panel.height * 0.5f;
		float x = 0f, y = 0f;
		if (toTopLeft || max.x - min.x <= right - left || min.x > left) x = left - min.x;
		else if (max.x < right) x = right - max.x;
		if (toTopLeft || max.y - min.y <= top - bottom || max.y < top) y = top - max.y;
		else if (min.y > bottom) y = bottom - min.y;
		if (movement == Movement.Vertical) x = 0f;
		if (movement == Movement.Horizontal) y = 0f;
		return new Vector3(x, y, 0f);
	}

	/// <summary>Moves the content by the given amount; the clip area stays where it is.</summary>
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		if (panel != null) panel.clipOffset -= new Vector2(relative.x, relative.y);
	}

	public bool RestrictWithinBounds(bool instant)
	{
		Vector3 offset = ConstrainOffset(false);
		if (offset.sqrMagnitude <= 0.1f) return false;
		if (instant)
		{
			MoveRelative(offset);
			currentMomentum = Vector3.zero;
		}
		else SpringPanel.Begin(gameObject, transform.localPosition + offset, 8f);
		return true;
	}

	public void ResetPosition()
	{
		DisableSpring();
		currentMomentum = Vector3.zero;
		MoveRelative(ConstrainOffset(true));
	}

	/// <summary>Keeps the content inside the clip area after the panel changed.</summary>
	public void UpdatePosition()
	{
		RestrictWithinBounds(true);
	}

	public void DisableSpring()
	{
		SpringPanel sp = GetComponent<SpringPanel>();
		if (sp != null) sp.enabled = false;
	}

	public void Press(bool pressed)
	{
		mPressed = pressed;
		if (pressed)
		{
			currentMomentum = Vector3.zero;
			DisableSpring();
		}
		else if (currentMomentum.sqrMagnitude < 0.0001f) RestrictWithinBounds(false);
	}

	public void Drag(Vector2 delta)
	{
		Vector3 offset = new Vector3(movement == Movement.Vertical ? 0f : delta.x, movement == Movement.Horizontal ? 0f : delta.y, 0f);
		currentMomentum = currentMomentum * 0.33f + offset * (0.0067f * momentumAmount);
		MoveRelative(offset);
	}

	void LateUpdate()
	{
		if (mPressed || currentMomentum.sqrMagnitude < 0.0001f) return;
		MoveRelative(currentMomentum);
		currentMomentum *= Mathf.Exp(-9f * Time.unscaledDeltaTime);
		if (currentMomentum.sqrMagnitude < 0.0001f)
		{
			currentMomentum = Vector3.zero;
			RestrictWithinBounds(false);
		}
	}
}

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;

	void Start()
	{
		if (scrollView == null) scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
	}

	void OnPress(bool pressed)
	{
		if (enabled && scrollView != null) scrollView.Press(pressed);
	}

	void OnDrag(Vector2 delta)
	{
		if (enabled && scrollView != null) scrollView.Drag(delta);
	}
}

/// <summary>Eases a scroll view's panel towards a position, then disables itself.</summary>
public class SpringPanel : MonoBehaviour
{
	public Vector3 target;
	public float strength = 10f;

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.AddMissingComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.enabled = true;
		return sp;
	}

	void Update()
	{
		Vector3 before = transform.localPosition;
		Vector3 after = Vector3.Lerp(before, target, 1f - Mathf.Exp(-strength * Time.unscaledDeltaTime));
		bool done = (target - after).sqrMagnitude < 0.01f;
		if (done) after = target;
		UIScrollView sv = GetComponent<UIScrollView>();
		if (sv != null) sv.MoveRelative(after - before);
		else transform.localPosition = after;
		if (done) enabled = false;
	}
}
