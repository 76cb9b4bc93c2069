/*
 * Decides whether offer popups should appear, and looks up when a limited-time offer ends.
 * One-time offers are tracked per id by a marker string in PlayerPrefs. A limited-time offer is
 * announced only when its id differs from the last one announced. The end time comes from the
 * watchdog item that refers to the offer.
 */
using System;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Services
{
	public class Offers: Service
	{
		// one time offers
		private const string OTO_VALUE = "showed";
		
		public Offers()
		{
			
		}
		
		// limited time offers
		public LimitedTimeOfferRef GetActiveLimitedTimeOffer()
		{
			return Env.play.GetActiveLimitedTimeOffer();			
		}
		
		public bool ShouldShowOneTimeOfferPopup(string id)
		{
			// A missing key reads as empty, so the popup is shown until OnOneTimeOfferPopupClosed
			// stores the marker.
			return PlayerPrefs.GetString(id) != OTO_VALUE;
		}
		
		public void OnOneTimeOfferPopupClosed(string id)
		{
			PlayerPrefs.SetString(id, OTO_VALUE);
		}
		
		public void TryShowLimitedTimeOfferPopup()
		{
			LimitedTimeOfferRef offer = GetActiveLimitedTimeOffer();
			if (offer == null)
				return;
			// Only one id is kept, so the same offer is announced once unless a different offer
			// was announced in between.
			if (offer.id != PlayerPrefs.GetString("last_lto_announced"))
			{				
				Env.kontagent.ECO__ITEM_RECOMMENDED(offer);
				PlayerPrefs.SetString("last_lto_announced", offer.id);
				LimitedTimeOfferDialog.Create(offer, true);
			}
		}
		
		public DateTime GetLimitedTimeOfferEndTime(LimitedTimeOfferRef offer)
		{			 
			PlayRules rules = Env.play.rules;
			
			// The scan runs from the end of the list, so the last matching item wins. Matching
			// uses reference equality with the offer object.
			for (int i = rules.gameState.WatchdogItems.Count - 1; i >= 0; i--)
			{
				WatchdogItem item = rules.gameState.WatchdogItems[i];
				EntityRef refEntity = rules.reference.Get<EntityRef>(item.Id);
				if (refEntity is LimitedTimeOfferRef && (refEntity as LimitedTimeOfferRef)==offer)
				{
					return item.ExpirationTime;
				}
			}
			// MinValue signals that no watchdog item belongs to the offer.
			return DateTime.MinValue;
		}
	}
}
