/*
 * Init fills the labels and the find button's price from the game state. OnFindTapped logs the
 * matchmaking start, then checks energy before anything else. With energy it shows the wait modal,
 * and TryToFindOpponent calls one of two callbacks: one with the chosen currency, price and
 * conversion flag, which calls FindOpponent, or one for the failure path. Both callbacks hide the
 * modal before doing anything else.
 */
using UnityEngine;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The PvP panel of the PvP hub: the player's name and victory points and the button that
	/// pays for a random opponent and opens the matchup with it.
	/// </summary>
	public class PVPPanel : MonoBehaviour
	{
		public LabelLocalization Nickname;
		public LabelLocalization VictoryPoints;
		public StoreBuyButton FindButton;

		public void Init()
		{
			var rules = Env.play.rules;
			Nickname.nonLocalizedText = rules.gameState.nickname;
			VictoryPoints.nonLocalizedText = rules.gameState.pvpWinPoints.ToString("n0");
			FindButton.InitRegular(rules.GetPvpFindCurrency(), rules.GetPvpFindPrice(), 0, OnFindTapped);
		}

		public void OnFindTapped()
		{
			Env.kontagent.PROG__MATCH_MAKING(false);
			// Without energy it returns before the wait modal or any opponent search.
			if (!Env.play.rules.CanConsumeEnergy())
			{
				Env.kontagent.PROG__MATCH_MAKING_FAIL(Analytics.Calculator.FindOpponentFailReason.NO_ENERGY);
				EnergyDialog.Create();
				return;
			}
			DialogWait.ShowModal();
			Env.play.TryToFindOpponent(
				(currency, price, withConversion) => Env.play.FindOpponent(null, currency, price, withConversion, response =>
				{
					DialogWait.HideModal();
					// A null opponentStats means no opponent was found, so the player stays on the
					// hub with an OK dialog.
					if (response.opponentStats == null)
					{
						Env.kontagent.PROG__MATCH_MAKING_FAIL(Analytics.Calculator.FindOpponentFailReason.OPP_NOT_FOUND);
						StandardDialog.CreateOK(Strings.GetString("LID_CANNOT_FIND_OPPONENT_TITLE"), Strings.GetString("LID_CANNOT_FIND_OPPONENT_MESSAGE"));
						return;
					}
					ScreensManager.Instance.SwitchTo<PVPMatchupScreen>(s => (s as PVPMatchupScreen).Setup(response));
				}),
				() =>
				{
					// This callback shows no dialog of its own; it only clears the modal and logs
					// the reason.
					DialogWait.HideModal();
					Env.kontagent.PROG__MATCH_MAKING_FAIL(Analytics.Calculator.FindOpponentFailReason.NOT_ENOUGH_MONEY);
				});
		}
	}
}
