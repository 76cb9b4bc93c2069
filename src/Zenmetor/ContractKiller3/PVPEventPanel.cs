using System;
using UnityEngine;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The PvP event panel of the PvP hub: the running event's name, time left, the player's
	/// event points and its rewards; with no event it says so.
	/// </summary>
	public class PVPEventPanel : MonoBehaviour
	{
		public GameObject EventGroup;
		public GameObject NoEventGroup;
		public LabelLocalization Name;
		public LabelLocalization TimeLeft;
		public LabelLocalization Points;
		public RewardsPage Rewards;
		public UIScrollView ScrollView;
		public UIGrid Grid;

		private bool _active;
		private DateTime? _end;

		public void Init()
		{
			var pvpEvent = Env.leaderboards.GetCurrentEvent();
			EventGroup.SetActive(pvpEvent != null);
			NoEventGroup.SetActive(pvpEvent == null);
			if (pvpEvent == null)
			{
				return;
			}
			_end = Env.leaderboards.GetCurrentEventEndTime();
			Name.nonLocalizedText = Strings.GetString(pvpEvent.lid);
			Points.nonLocalizedText = Env.play.rules.gameState.AP.ToString("n0");
			Rewards.gameObject.SetActive(false);
			Rewards.Init(pvpEvent.id, ScrollView, Grid);
			Rewards.gameObject.SetActive(true);
		}

		public void OnActivate()
		{
			_active = true;
		}

		public void OnDeactivate()
		{
			_active = false;
		}

		private void Update()
		{
			if (_active && _end.HasValue)
			{
				TimeLeft.nonLocalizedText = Strings.GetStringFormat("LID_TIME_LEFT", UIUtil.ToStringStyle1(_end.Value - Env.serverTime.UtcNow));
			}
		}
	}
}
