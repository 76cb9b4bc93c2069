using System.Linq;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Campaign map of the current chapter (the first one not completed): the missions the player
	/// may play, in order. A tap starts the mission; only PvP spends energy.
	/// </summary>
	public class PVECampaignScreen : BaseScreen
	{
		public LabelLocalization ChapterName;
		public UIGrid MissionsGrid;

		/// <summary>
		/// True while the map is being rebuilt, until its layout is done.
		/// </summary>
		public bool IsReorganizing { get; private set; }

		public override string TopPanelTitle { get { return "LID_CAMPAIGN_SCREEN_TITLE"; } }
		public override BottomBoard.Category BottomBoardCategory { get { return BottomBoard.Category.Campaign; } }

		protected override void OnActivate()
		{
			IsReorganizing = true;
			var chapters = Env.play.reference.GetAll<ChapterRef>();
			var chapter = chapters.FirstOrDefault(c => !Env.play.IsChapterCompleted(c)) ?? chapters.LastOrDefault();
			if (chapter == null)
			{
				return;
			}
			ChapterName.nonLocalizedText = Zenmetor.Localization.Strings.GetString(chapter.lid);
			var missions = Env.play.reference.GetAll<MissionRef>()
				.Where(m => m.chapter_ref == chapter && !m.hidden && Env.play.IsMissionShown(m.id))
				.OrderBy(m => m.order_number);
			foreach (var mission in missions)
			{
				var plate = Utils.LoadAndInstantiate(PVECampaignMissionPlate.RESOURCE_PATH).GetComponent<PVECampaignMissionPlate>();
				Utils.PlaceUnderAndApplyLayer(plate.gameObject, MissionsGrid.transform);
				var m = mission;
				plate.Init(m, () => StartMission(m));
			}
		}

		protected override void OnDeactivate()
		{
			MissionsGrid.transform.DestroyChilds();
		}

		public void StartMission(MissionRef mission)
		{
			PrototypeGame.Mission = MissionDescriptor.CreatePVE(mission);
			PrototypeGame.Start();
		}

		private void LateUpdate()
		{
			if (IsReorganizing)
			{
				MissionsGrid.Reposition();
				IsReorganizing = false;
			}
		}
	}
}
