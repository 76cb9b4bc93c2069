/*
 * Drives the sale presentation shared by store item plates. Init stores the item and calls the
 * virtual Refresh, which subclasses extend and which ends in RefreshSale. RefreshSale asks the
 * game state whether the item is on sale or badged, finds when the price patches end, and turns
 * that into a seconds countdown that Update decrements each frame. Start subscribes to
 * override-changed and purchase messages so that both re-run Refresh, and OnDestroy drops every
 * subscription.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class BaseItemPlate : UIElement, Message.ISubscriber, MessageIAPPurchaised.ISubscriber, MessageOverrideChanged.ISubscriber
	{
		public int CellWidth;

		public GameObject        Sale;
		public UITimerLabel      SaleTimer;
		public LabelLocalization SaleLabel;

		protected int _level;

		/// <summary>
		/// Cached by RefreshSale so that subclasses can read the sale state without querying the
		/// game state again.
		/// </summary>
		protected bool _isOnSale;
		protected bool _isWithBadge;
		/// <summary>
		/// Seconds left on the sale countdown. It is written only when a timer is needed, so it has
		/// meaning only while SaleTimer is shown.
		/// </summary>
		private double _timerSeconds;

		public StoreItemRef Item { get; private set; }

		virtual public void Init(StoreItemRef itemRef, int level = -1)
		{
			Item = itemRef;
			_level = level;

			// Refresh is virtual, so a subclass must have everything its override needs ready
			// before it calls this Init.
			Refresh();
		}

		public void OnOverrideChanged()
		{
			Refresh();
		}

		public void OnIAPPurchaised()
		{
			Refresh();
		}

		virtual public void Refresh()
		{
			RefreshSale();
		}

		/// <summary>
		/// The timer end is the earliest end among the item's patches on the three price
		/// properties. For example, with an end at 10:00, a zero override delta and a server time
		/// of 09:58, _timerSeconds becomes 120.
		/// </summary>
		virtual public void RefreshSale()
		{
			_isOnSale = Env.play.IsOnSale(Item);
			_isWithBadge = Env.play.IsWithItemBadge(Item);

			if (SaleLabel != null)
			{
				if (_isWithBadge)
				{
					SaleLabel.nonLocalizedText = Zenmetor.Localization.Strings.GetStringFormat(Item.Get_lid_badge_text(), Item.Get_sale_percent());
				}

				SaleLabel.gameObject.SetActive(_isWithBadge);
			}

			bool needSaleTimer = false;
			if (_isOnSale)
			{
				// MaxValue marks that no patch was found. It stays MaxValue only when none of the
				// three lookups return a patch, and then no timer is shown.
				System.DateTime saleFinishDate = System.DateTime.MaxValue;
				PatchingSchedule<Reference.Patch>.OngoingPatch patchSC = Env.play.reference.GetPatchForProperty(Item.id, "new_price_SC");
				if (patchSC != null)
				{
					saleFinishDate = patchSC.timeRange.end;
				}
				PatchingSchedule<Reference.Patch>.OngoingPatch patchHC = Env.play.reference.GetPatchForProperty(Item.id, "new_price_HC");
				if (patchHC != null)
				{
					saleFinishDate = LangUtils.GetEarliestDateTime(saleFinishDate, patchHC.timeRange.end);
				}
				PatchingSchedule<Reference.Patch>.OngoingPatch patchTC = Env.play.reference.GetPatchForProperty(Item.id, "new_price_TC");
				if (patchTC != null)
				{
					saleFinishDate = LangUtils.GetEarliestDateTime(saleFinishDate, patchTC.timeRange.end);
				}

				needSaleTimer = (saleFinishDate != System.DateTime.MaxValue);

				if (needSaleTimer)
				{
					// Env.overrides.Delta shifts the patch end before it is compared with server
					// time.
					System.TimeSpan delta = saleFinishDate + Env.overrides.Delta - Env.serverTime.UtcNow;

					_timerSeconds = delta.TotalSeconds;
				}
			}
			if (SaleTimer != null)
			{
				SaleTimer.gameObject.SetActive(needSaleTimer);
			}

			if (Sale != null)
			{
				// The sale root stays visible if either the badge or the timer has something to
				// show.
				Sale.SetActive(_isWithBadge || needSaleTimer);
			}
		}

		virtual protected void Start()
		{
			// Subscriptions start in Start, so messages sent before this plate's first frame don't
			// reach it.
			GameMessenger.Get<MessageOverrideChanged>().Subscribe(this);
			GameMessenger.Get<MessageIAPPurchaised>().Subscribe(this);
		}

		virtual protected void Update()
		{
			// The countdown runs only while the timer is visible in the hierarchy, so a hidden
			// timer keeps its last value.
			if (SaleTimer != null && SaleTimer.gameObject.activeInHierarchy)
			{
				_timerSeconds -= UnityEngine.Time.deltaTime;
				// The int cast truncates the seconds, for example 119.7 becomes 119.
				SaleTimer.UpdateTimer((int)_timerSeconds);
			}
		}

		virtual protected void OnDestroy()
		{
			GameMessenger.UnsubscribeFromAll(this);
		}
	}
}
