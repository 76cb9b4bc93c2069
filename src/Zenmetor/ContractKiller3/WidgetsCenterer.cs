using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Lays out widgets side by side, the row centred on this object.
	/// </summary>
	public class WidgetsCenterer : MonoBehaviour
	{
		public List<UIWidget> Widgets = new List<UIWidget>();
		public float Spacing;

		public void Center()
		{
			float total = -Spacing;
			foreach (var widget in Widgets)
			{
				total += widget.width + Spacing;
			}
			float x = -total / 2;
			foreach (var widget in Widgets)
			{
				var pos = widget.transform.localPosition;
				pos.x = x + widget.width / 2f;
				widget.transform.localPosition = pos;
				x += widget.width + Spacing;
			}
		}
	}
}
