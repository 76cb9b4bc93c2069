// Stands in for NGUI's widgets (UIRect, UIWidget, UILabel, UISprite, UIPanel): they hold values and draw nothing.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	/// <summary>An edge's offset in pixels from its anchor; nothing is laid out from it.</summary>
	public class AnchorPoint
	{
		public int absolute;
	}

	public AnchorPoint bottomAnchor = new AnchorPoint();

	public abstract float alpha { get; set; }
}

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	public Color color = Color.white;
	public Pivot pivot = Pivot.Center;
	public int width = 100;
	public int height = 100;

	public override float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}

	/// <summary>Offset of the pivot inside the rectangle: (0,0) bottom-left to (1,1) top-right.</summary>
	public Vector2 pivotOffset
	{
		get
		{
			int p = (int)pivot;
			return new Vector2((p % 3) * 0.5f, 1f - (p / 3) * 0.5f);
		}
	}
}

public class UILabel : UIWidget
{
	public string text = "";
	public bool applyGradient = true;
	public Color effectColor = Color.black;
	public Vector2 effectDistance = Vector2.one;
}

/// <summary>Size of a sprite as its atlas holds it.</summary>
public class UISpriteData
{
	public int width;
	public int height;
}

public class UISprite : UIWidget
{
	UISpriteData mSprite;

	/// <summary>No atlas is loaded: the sprite's size is the widget's size when first asked (as after MakePixelPerfect).</summary>
	public UISpriteData GetAtlasSprite()
	{
		if (mSprite == null) mSprite = new UISpriteData { width = width, height = height };
		return mSprite;
	}
}

public class UISpriteCustom : UISprite
{
	public Material overrideMaterial;
}

public class UIPanel : UIRect
{
	float mAlpha = 1f;
	public bool widgetsAreStatic;
	/// <summary>Size of the clipped area (0 = not clipped) and the offset of its centre.</summary>
	public float width;
	public float height;
	public Vector2 clipOffset;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public bool hasClipping { get { return width > 0f && height > 0f; } }

	/// <summary>Nothing is drawn, so there are no draw calls to rebuild.</summary>
	public void Refresh() { }
}
