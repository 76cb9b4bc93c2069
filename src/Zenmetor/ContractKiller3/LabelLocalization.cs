using UnityEngine;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Sets the text of the UILabel beside it, either as given or from a localized string.
	/// </summary>
	[RequireComponent(typeof(UILabel))]
	public class LabelLocalization : MonoBehaviour
	{
		private UILabel _label;

		public UILabel label
		{
			get
			{
				if (_label == null)
				{
					_label = GetComponent<UILabel>();
				}
				return _label;
			}
		}

		public string nonLocalizedText
		{
			get { return label.text; }
			set { label.text = value; }
		}

		public LocalizedString localizedText
		{
			set { label.text = value.ToString(); }
		}
	}
}
