// Stands in for NGUI's UIInput and UISlider: they hold a value; the input runs onSubmit when the text is submitted.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public enum KeyboardType { Default, ASCIICapable }
	public delegate char OnValidate(string text, int charIndex, char addedChar);

	public KeyboardType keyboardType;
	public OnValidate onValidate;
	/// <summary>PlayerPrefs key the value is kept under.</summary>
	public string savedAs;
	public bool isSelected;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	string mValue = "";

	public string value
	{
		get { return mValue; }
		set { mValue = value ?? ""; }
	}

	public void Submit()
	{
		EventDelegate.Execute(onSubmit);
	}

	public void LoadValue()
	{
		if (!string.IsNullOrEmpty(savedAs) && PlayerPrefs.HasKey(savedAs))
			value = PlayerPrefs.GetString(savedAs);
	}

	public void SaveValue()
	{
		if (string.IsNullOrEmpty(savedAs)) return;
		if (string.IsNullOrEmpty(mValue)) PlayerPrefs.DeleteKey(savedAs);
		else PlayerPrefs.SetString(savedAs, mValue);
	}
}

public class UISlider : MonoBehaviour
{
	public UIWidget foregroundWidget;
	float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set { mValue = Mathf.Clamp01(value); }
	}
}
