// Stands in for NGUI's UIButton and UICamera: a button runs its onClick list when the engine sends it OnClick.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();
	bool mEnabled = true;

	/// <summary>A disabled button ignores taps.</summary>
	public bool isEnabled
	{
		get { return enabled && mEnabled; }
		set { mEnabled = value; }
	}

	void OnClick()
	{
		if (isEnabled) EventDelegate.Execute(onClick);
	}
}

/// <summary>Input goes through the player, which sets the position of the last touch before it sends OnPress/OnClick/OnDrag.</summary>
public class UICamera : MonoBehaviour
{
	public static Vector2 lastTouchPosition;
}
