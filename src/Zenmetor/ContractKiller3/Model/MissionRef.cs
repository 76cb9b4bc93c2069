using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
	public enum MissionType
	{
		open,
		challenge,
		trial,
		boss
	}

	public enum ObjectiveType
	{
		KillAll,
		KillBoss,
		KillBossOnly,
		KillBossThenMinions,
		KillMinionsThenBoss,
		KillBossWithHeadshot,
		PlantBomb,
		DestroyObject,
		InfiltrateExit
	}

	/// <summary>
	/// A mission; Parents must be completed first. A reset_timer above zero makes it repeatable.
	/// </summary>
	public class MissionRef : TreeNodeRef
	{
		public MissionType mission_type;
		public ObjectiveType objective;
		public string objective_parameter;
		public string objective_parameter2;
		public string lid_boss_name;
		public string icon_prefab_path_result;
		/// <summary>The scene of the mission's level; the default gameplay scene when not set.</summary>
		public string scene;
		public int intel;
		/// <summary>Seconds to complete the objective; secondary_time once a bomb is planted.</summary>
		public int time;
		public int secondary_time;
		/// <summary>Seconds before a completed repeatable mission opens again.</summary>
		public int reset_timer;
		public int order_number;
		public bool hidden;
		public bool block_cva;
		public WeaponType weapon_required;
		public int weapon_power_required;
		public string reward_id_win;
		public string reward_id_lose;
		public List<string> obsolete_missions_list = new List<string>();
		public MissionsSetRef missions_set_ref;
		public ChapterRef chapter_ref;
		public List<BaseRoomSetRef.RoomSet> room_wave_sets = new List<BaseRoomSetRef.RoomSet>();
		public List<OneTimeOfferRef> one_time_offer_refs = new List<OneTimeOfferRef>();
	}

	/// <summary>
	/// A PvP opponent played as a mission against a fixed base.
	/// </summary>
	public class PVPWalledGardenBotRef : MissionRef
	{
		public List<string> names = new List<string>();
		public int order;
		public int level;
		public int VP;
		public int power;
		public string unit_set_id;
		public string room_set_id;
	}

	/// <summary>
	/// Repeatable missions played in turn.
	/// </summary>
	public class MissionsSetRef : EntityRef
	{
		public List<MissionRef> missions = new List<MissionRef>();
	}

	public class ChapterRef : EntityRef, IPackRef
	{
		public string lid_badge_text;
		public string pack_id { get; set; }

		public string Get_lid_badge_text()
		{
			return Patched("lid_badge_text", lid_badge_text);
		}

		public DLC.AssetBundlePack.Status GetStatus()
		{
			return DLCDownloadManager.GetItemPackStatus(this as IPackRef);
		}
	}

	public class StoryDialogRef : EntityRef
	{
		public enum Placement
		{
			MissionStart
		}

		public string mission;
		public Placement placement;
		public string lid_title;
	}
}
