/*
 * Hosts the PvP landing screen, which initialises its common and event panels each time it
 * activates. It also starts and stops the event panel with the screen, and shows a nickname dialog
 * first when the nickname has never been changed.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class PVPLandingScreen : BaseScreen
	{
		public PVPPanel CommonPanel;
		public PVPEventPanel EventPanel;

		public override string TopPanelTitle { get { return "LID_PVP_LANDING_SCREEN_TITLE"; } }
		public override BottomBoard.Category BottomBoardCategory { get { return BottomBoard.Category.PVP; } }

		void Start()
		{
			// InitPanels is passed as the dialog's callback, so the panels are initialised again
			// once the nickname flow hands control back.
			if (Env.play.rules.gameState.nicknameChanged == false)
				NicknameDialog.Create(InitPanels);
		}

		protected override void OnActivate()
		{
			InitPanels();
			EventPanel.OnActivate();
			Env.play.TryToShowCVAOffer();
		}

		protected override void OnDeactivate()
		{
			EventPanel.OnDeactivate();
		}

		void InitPanels()
		{
			CommonPanel.Init();
			EventPanel.Init();
		}
	}
}
