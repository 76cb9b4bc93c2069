using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Home screen: the supply gathered for collection and the Play button that leads to the
	/// campaign.
	/// </summary>
	public class LandingScreen : BaseScreen, Message.ISubscriber, MessageSupplyChanged.ISubscriber
	{
		public LabelLocalization SupplyLabel;
		public GameObject SupplyFull;

		private static Action _oneTimeCollectAction;

		public override string TopPanelTitle { get { return "LID_LANDING_SCREEN_TITLE"; } }
		public override BottomBoard.Category BottomBoardCategory { get { return BottomBoard.Category.Home; } }

		public override Action Play
		{
			get { return () => ScreensManager.Instance.SwitchTo<PVECampaignScreen>(null, true, true); }
		}

		/// <summary>
		/// The next tap on Collect runs action too, once, on this screen or a later one.
		/// </summary>
		public void SetOneTimeCollectAction(Action action)
		{
			_oneTimeCollectAction = action;
		}

		/// <summary>
		/// Called from the Collect button.
		/// </summary>
		public void OnCollectTapped()
		{
			if (Env.play.collectingSupplyInProcess)
			{
				return;
			}
			var action = _oneTimeCollectAction;
			_oneTimeCollectAction = null;
			LangUtils.InvokeEvent(action);
			// The answer may come once the screen is gone; Unity's overloaded null check catches that.
			Env.play.CollectSupply(count =>
			{
				if (this != null)
				{
					RefreshSupply();
				}
			});
		}

		/// <summary>
		/// Called from the Settings button.
		/// </summary>
		public void OnSettingsTapped()
		{
			ScreensManager.Instance.SwitchTo<SettingsScreen>();
		}

		/// <summary>
		/// Called from the More Games button.
		/// </summary>
		public void OnMoreGamesTapped()
		{
			AIAP_Wrapper.Instance.LauchGetMoreGames();
		}

		public void OnSupplyChanged()
		{
			RefreshSupply();
		}

		protected override void OnActivate()
		{
			GameMessenger.Get<MessageSupplyChanged>().Subscribe(this);
			RefreshSupply();
		}

		protected override void OnDeactivate()
		{
			GameMessenger.UnsubscribeFromAll(this);
		}

		/// <summary>
		/// Adds the game-services buttons beside the Settings button, showing those of the
		/// player's sign-in state. Start runs once the screen this one replaced is destroyed, with
		/// the buttons it held.
		/// </summary>
		void Start()
		{
			ASocial_Wrapper.Instance.AndroidGameServices.InitASocialButtons();
			ASocial_Wrapper.Instance.AndroidGameServices.CheckASocialButtonStates();
		}

		void OnDestroy()
		{
			// A scene load destroys the screen without deactivating it.
			GameMessenger.UnsubscribeFromAll(this);
		}

		private void RefreshSupply()
		{
			SupplyLabel.nonLocalizedText = Mathf.FloorToInt(Env.supplyCollector.supplyPercent * 100f) + "%";
			SupplyFull.SetActive(Env.supplyCollector.full);
		}
	}
}
