using System;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A mission on the campaign map: its name, a boss mark and a done mark; a tap starts it.
	/// </summary>
	public class PVECampaignMissionPlate : MonoBehaviour
	{
		public const string RESOURCE_PATH = "GUI/Menu/Prefabs/Campaign/MissionPlate";

		public LabelLocalization Name;
		public GameObject Boss;
		public GameObject Completed;

		private Action _onClick;

		public void Init(MissionRef mission, Action onClick)
		{
			_onClick = onClick;
			Name.nonLocalizedText = Strings.GetString(mission.lid);
			Boss.SetActive(mission.mission_type == MissionType.boss);
			Completed.SetActive(Env.play.rules.IsMissionCompleted(mission.id));
		}

		private void OnClick()
		{
			LangUtils.InvokeEvent(_onClick);
		}
	}
}
