/*
 * Hosts the settings screen: it initialises the settings selectors from saved game settings and
 * opens scrollable dialogs for help, about, credits and secret info. It also opens support,
 * privacy and licenses URLs taken from reference data. A badge shows the customer-care
 * notification count and is refreshed on activation and after customer care opens.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class SettingsScreen : BaseScreen
	{
		public SettingsSelectors SettingsSelectors;

		public GameObject	HelpShiftBadge;
		public LabelLocalization HelpShiftBadgeLabel;

		public override string TopPanelTitle { get { return "LID_SETTINGS_SCREEN_TITLE"; } }
		public override BottomBoard.Category BottomBoardCategory { get { return BottomBoard.Category.None; } }

		public void OnHelpTapped()
		{
			ScrollableDialog.Create(Strings.GetString("LID_HELP_TITLE"), Strings.GetString("LID_HELP_MESSAGE"), null);
		}

		public void OnAboutTapped()
		{
			// The build tag is added to the localized message before string.Format inserts the
			// version name into it.
			ScrollableDialog.Create(
				Strings.GetString("LID_ABOUT_TITLE"), 
				string.Format(CustomAndroidUtils.Instance.AddAndroidBuildTag(Strings.GetString("LID_ABOUT_MESSAGE")), AJavaTools.GameInfo.GetVersionName()),
				null
				);
		}

		public void OnCustomerCareTapped()
		{
			ACS_Wrapper.Instance.LaunchCustomerCare();
			// The count is reset once customer care opens, so the badge refresh that follows hides
			// the badge.
			ACS_Wrapper.Instance.NotificationCount = 0;
			SetHelpShiftNotification();
		}

		public void OnCreditsTapped()
		{
			ScrollableDialog.Create(
				Strings.GetString("LID_CREDITS_TITLE"), 
				CustomAndroidUtils.Instance.AddAndroidCredits(Strings.GetString("LID_CREDITS_MESSAGE")),
				null
				);
		}

		public void OnSupportTapped()
		{
			Application.OpenURL(RefUtils.GetString(Env.play.reference, "url_support"));
		}

		public void OnPrivacyTapped()
		{
			Application.OpenURL(RefUtils.GetString(Env.play.reference, "url_privacy"));
		}

		public void OnLicensesTapped()
		{
			string url = RefUtils.GetString(Env.play.reference, "url_licenses");
			// The fragment is appended only when it appears nowhere in the URL, e.g.
			// ".../licenses" becomes ".../licenses#contractkiller3" and a URL that already has it
			// stays as it is.
			if (url.Contains("#contractkiller3") == false)
				url += "#contractkiller3";
			Application.OpenURL(url);
		}

		public void OnSecretTapped()
		{
			ScrollableDialog.Create(Strings.GetString("LID_SECRET_TITLE"), Strings.GetString(Env.ids.SecretInfoText), null);
		}

		void Awake()
		{
			SettingsSelectors.Init(Env.play.rules.gameState.gameSettingsData);
		}

		public void SetHelpShiftNotification()
		{
			// The badge is visible only for a positive count, but the label text is updated in
			// either case.
			HelpShiftBadge.SetActive(ACS_Wrapper.Instance.NotificationCount > 0);
			HelpShiftBadgeLabel.nonLocalizedText = 
				string.Format("{0}", ACS_Wrapper.Instance.NotificationCount);
		}

		protected override void OnActivate()
		{
			base.OnActivate();
			SetHelpShiftNotification();
		}
	}
}
