/*
 * Holds the visual side of a category tile: its name, badge colours and a staggered appear
 * animation. Awake collects the "appear" animations, staggers and speeds them up, and records the
 * prefab's badge colours as defaults. Init stores the click callback and name, PlayAppearAnimation
 * swaps in the highlight material when the longest animation finishes, and RefreshBadge shows or
 * hides the badge with parsed or default colours.
 */
using Zenmetor.Localization;
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class CategoryPlateVisual : MonoBehaviour
	{
		public LabelLocalization       Name;
		public UISpriteCustom          Icon;
		public LabelLocalization       BadgeLabel;
		public UIWidget                BadgeBack;

		public UnityEngine.Material    AtlasWithHighlight;

		private System.Action _onClick;

		private string _lid;

		/// <summary>
		/// These defaults are captured in Awake from the prefab, so an empty colour string restores
		/// the original colour.
		/// </summary>
		private UnityEngine.Color _defaultBadgeColor;
		private UnityEngine.Color _defaultBadgeTextColor;

		private UILabel _badgeLabel;

		private UIAnimationList _appearAnimations = new UIAnimationList(32);

		public void Init(System.Action onClick, string lid)
		{
			_onClick = onClick;
			_lid      = lid;

			Name.nonLocalizedText = Strings.GetString(_lid);
		}

		public void PlayAppearAnimation()
		{
			_appearAnimations.ForcePlay();

			// The onFinish handler is replaced on every call, so the material swap runs only once,
			// after the latest play.
			_appearAnimations.GetLongest().onFinish = delegate()
			{
				Icon.overrideMaterial = AtlasWithHighlight;
				// The panel is refreshed so that the new material is rebuilt into the widgets.
				GetComponent<UIPanel>().Refresh();
			};
		}

		public void OnClick()
		{
			LangUtils.InvokeEvent(_onClick);
		}

		private void Awake()
		{
			_appearAnimations.PopulateFrom(gameObject, true, a => a.id == "appear");

			// The delay depends on the tile's position. InverseLerp clamps x+y into 0..1 over
			// -1000..1000, and the result is inverted and scaled to 0..0.35 s. For example, x+y =
			// 0 gives 0.5 and then 0.175 s, and x+y = 1000 gives 0.
			float delay = 1 - Mathf.InverseLerp(-1000f, 1000f, transform.localPosition.x + transform.localPosition.y);
			delay *= 0.35f;
			delay = Mathf.Max(delay, 0);

			_appearAnimations.ForEach(a =>
			{
				a.delayAfterStart += delay;
				a.skipFramesAfterStart = 2;
			});

			_defaultBadgeColor = BadgeBack.color;

			_badgeLabel = BadgeLabel.gameObject.GetComponent<UILabel>();

			_defaultBadgeTextColor = _badgeLabel.color;

			// Every appear animation is shortened by a factor of 1.6, so 0.8 s becomes 0.5 s.
			_appearAnimations.ForEach(a => a.duration /= 1.6f);
		}

		public void RefreshBadge(string lidBadge, string badgeColor, string textColor)
		{
			if (!string.IsNullOrEmpty(lidBadge))
			{
				// ParseColor reads from offset 0 of the string. When the label is hidden, the
				// colours are left unchanged.
				BadgeBack.color = string.IsNullOrEmpty(badgeColor) ? _defaultBadgeColor : NGUIText.ParseColor(badgeColor, 0);
				_badgeLabel.color = string.IsNullOrEmpty(textColor) ? _defaultBadgeTextColor : NGUIText.ParseColor(textColor, 0);

				BadgeLabel.nonLocalizedText = Strings.GetString(lidBadge);
				BadgeLabel.gameObject.SetActive(true);
			}
			else
			{
				BadgeLabel.gameObject.SetActive(false);
			}
		}
	}
}
