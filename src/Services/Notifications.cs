/*
 * Schedules and clears device local notifications around the app's pause cycle, and stores whether
 * the player has opted in. On startup and resume every active and scheduled notification is
 * cleared. On pause, once the play state is loaded, they are cleared and a fresh set is built from
 * live game state: the earliest weapon and base upgrade finish, supply and energy refill,
 * timer-locked missions, and fixed reminders at 3, 7, 14 and 21 days. The opt-in is an int in
 * PlayerPrefs, and local notifications also need the game-settings flag. A yes/no popup asks for
 * opt-in after chosen missions, at most once per mission.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Services
{
	public class Notifications: Service
	{
		const string NOTIFICATIONS_PREFS_KEY = "notifications_enabled";
		public Notifications()
		{
		}
		
		public override void StartUp()
		{
			base.StartUp();
			ClearAllDeviceLocalNotifications();
		}

		public override void OnApplicationPause(bool pause)
		{
			base.OnApplicationPause(pause);
		
			if (pause)
			{
				// Scheduling reads play rules and reference data, so it is skipped until the play
				// state is loaded.
				if (Env.flags.Has(EnvFlags.PlayStateLoaded))
				{
					// Clearing before creating keeps each pause from stacking a duplicate set on
					// top of the previous one.
					ClearAllDeviceLocalNotifications();
					CreateAllLocalDeviceNotifications();
				}
			}
			else
			{
				// On resume nothing stays pending; the next pause rebuilds the set.
				ClearAllDeviceLocalNotifications();						
			}			
		}
		
		public string pushToken { get { return "Not assigned"; } }
		
		public bool anyNotificationsEnabled
		{
			// The default of 0 means a player who never answered counts as opted out.
			get { return PlayerPrefs.GetInt(NOTIFICATIONS_PREFS_KEY, 0) > 0; }		
			set
			{
				// Only enabling touches the game settings; disabling writes just this pref, which
				// is enough to stop future scheduling because localNotificationsEnabled requires
				// it.
				PlayerPrefs.SetInt(NOTIFICATIONS_PREFS_KEY, value ? 1 : 0);
				if (value)
				{
					Env.play.rules.gameState.gameSettingsData.NotificationsEnabled = true;
					Env.play.SetGameSettings(Env.play.rules.gameState.gameSettingsData);
					Env.playhaven.InitPushNotifications();
					CreateAllLocalDeviceNotifications();
				}				
			}
		}

		public bool localNotificationsEnabled
		{
			// Both the PlayerPrefs opt-in and the game-settings flag must be set.
			get { return anyNotificationsEnabled && Env.play.rules.gameState.gameSettingsData.NotificationsEnabled; }
		}
		
		public bool pushNotificationsEnabled
		{
			get { return anyNotificationsEnabled; }			
		}	

		private void CreateAllLocalDeviceNotifications()
		{
			if (! localNotificationsEnabled)
				return;
			DateTime now = Env.serverTime.UtcNow;
			
			IReference reference = Env.play.reference;
			
			// Upgrades notification
			string[] itemIds = Env.play.GetUpgradesStartedWithTimer();
			if (itemIds != null && itemIds.Length > 0)
			{
				// -1 marks "no value yet"; any later upgrade replaces a negative minimum, so a
				// time already past never blocks a later one.
				float minWeaponTimeLeft = -1;
				float minBaseTimeLeft = -1;
				for (int i = 0; i < itemIds.Length; i++)
				{
					string itemId = itemIds[i];
					if (string.IsNullOrEmpty(itemId)) { continue; }
					
					StoreItemRef storeItemRef = Env.play.reference.Find<StoreItemRef>(itemId);
					if (storeItemRef == null) { continue; }

					
					WatchdogItem item = Env.watchdog.GetItem(storeItemRef.id);
					
					if (item != null)
					{						
						// Seconds until this upgrade's watchdog timer expires; negative if it has
						// already expired.
						float timeLeft = (float)(item.ExpirationTime - Env.serverTime.UtcNow).TotalSeconds;
					
						UpgradeRef upgradeRef = Env.play.reference.Find<UpgradeRef>(storeItemRef.Get_item_id());
						if(upgradeRef!=null)
						{
							if (upgradeRef is WeaponUpgradeRef)
							{
								if (minWeaponTimeLeft < 0 || minWeaponTimeLeft > timeLeft)
								{
									minWeaponTimeLeft = timeLeft;
								}
							}
							if (upgradeRef is BaseUpgradeRef)
							{
								if (minBaseTimeLeft < 0 || minBaseTimeLeft > timeLeft)
								{
									minBaseTimeLeft = timeLeft;
								}
							}						
						}
					}				
				}
				
				// Only the shortest weapon and base timers are scheduled, one notification each.
				// For example, weapon timers of 300 s and 120 s give a single notification at 120
				// s, and a non-positive minimum gives none.
				if (minWeaponTimeLeft > 0)
					CreateLocalDeviceNotification(Strings.GetParticularString("Local notification", "LID_YOUR_WEAPON_UPGRADE_HAS_COMPLETED!"), new TimeSpan(0, 0, (int)minWeaponTimeLeft));
				
				if (minBaseTimeLeft > 0)
					CreateLocalDeviceNotification(Strings.GetParticularString("Local notification", "LID_YOUR_BASE_HAS_BEEN_UPGRADED_SUCCESSFULLY!"), new TimeSpan(0, 0, (int)minBaseTimeLeft));
			}						
			
			if (! (Env.supplyCollector.full))
			{
				BaseDescriptor equippedBase = Env.play.GetEquippedBaseDescriptor();
				// Time to fill the supply is the missing share of the cap divided by the
				// per-second rate. For example, 25% full, a cap of 1000 and 360 per hour give 750
				// / 0.1 = 7500 seconds.
				float supplyToEmpty = (1 - Env.supplyCollector.supplyPercent) * equippedBase.supply_cap;
				int timeToEmpty = (int)(supplyToEmpty / (equippedBase.tc_generation_per_hour/3600f));
				CreateLocalDeviceNotification(Strings.GetParticularString("Local notification", "LID_3C_SUPPLY_IS_FULL"), new TimeSpan(0, 0, timeToEmpty));
			}			
			if (! Env.energy.Full)
			{							
				int maxEnergyBars = RefUtils.GetInt(reference, "energy_max_bars");
				int restoreTime = RefUtils.GetInt(reference, "energy_restore_time");
				int timeLeft = Env.energy.SecondsBeforeRestoring;
				// The countdown covers only the next bar, so each further missing bar adds a full
				// restore period. For example, 5 max bars, 2 held, 100 s to the next bar and a 600
				// s restore give 100 + 2×600 = 1300 seconds.
				if (maxEnergyBars - Env.play.rules.gameState.PlayerData.EnergyBars > 1)
					timeLeft = timeLeft + (maxEnergyBars - Env.play.rules.gameState.PlayerData.EnergyBars - 1)*restoreTime;
				CreateLocalDeviceNotification(Strings.GetParticularString("Local notification", "LID_ENERGY_IS_FULL"), new TimeSpan(0, 0, timeLeft));					
			}
			List<MissionRef> missionRefs = Env.play.reference.GetAll<MissionRef>().FindAll(m => !m.hidden);
			if (missionRefs.Count > 0)
			{
				for (int i = 0; i < missionRefs.Count; i++)
				{
					// Each visible mission that is locked by a timer gets its own notification at
					// its reset time, so several can be scheduled.
					if (Env.play.IsMissionShown(missionRefs[i].id) && Env.play.rules.IsMissionLockedByTimer(missionRefs[i].id, now))
					{
						int timeLeft = (int)(Env.play.GetTimeWhenMissionResets(missionRefs[i]) - now).TotalSeconds;
						CreateLocalDeviceNotification(Strings.GetParticularString("Local notification", "LID_NEW_CONTRACTS_ARE_AVAILABLE"), new TimeSpan(0, 0, timeLeft));
					}
				}				
			}
			// These re-engagement reminders are always scheduled, counted in days from the pause.
			CreateLocalDeviceNotification(Strings.GetParticularString("Local notification", "LID_STREETS_ARE_UNSAFE"), new TimeSpan(3, 0, 0, 0));
			CreateLocalDeviceNotification(Strings.GetParticularString("Local notification", "LID_YOU_HAVE_MISSIONS"), new TimeSpan(7, 0, 0, 0));
			CreateLocalDeviceNotification(Strings.GetParticularString("Local notification", "LID_HELP_US"), new TimeSpan(14, 0, 0, 0));
			CreateLocalDeviceNotification(Strings.GetParticularString("Local notification", "LID_WHERE_DID_YOU_GO"), new TimeSpan(21, 0, 0, 0));
			
			RegisterAllCreatedLocalDeviceNotification();
		}
	
		private void CreateLocalDeviceNotification(string message, TimeSpan span)
		{
			// Convert.ToInt32 rounds the fractional seconds to the nearest whole second.
			ANM_Wrapper.Instance.SendNotificationSecsFromNow(System.Convert.ToInt32(span.TotalSeconds), message, null);
		}
	
		private void RegisterAllCreatedLocalDeviceNotification()
		{
		}
		
		public void ClearAllDeviceLocalNotifications()
		{
			ANM_Wrapper.Instance.ClearActive();
			ANM_Wrapper.Instance.ClearScheduled();
		}
		
		public void ClearNotificationsCount()
		{
		}
		
		private readonly static string UN_POPUP_LAST_MISSION_KEY = "notifications_popup_last_mission";
		public void TryShowEnableAnyNotificationsPopup()
		{
			if (anyNotificationsEnabled)
				return;
			List<string> last_mission_ids = RefUtils.GetListOfString(Env.play.reference, "push_popup_after_missions");
			String curMissionId = Env.play.rules.gameState.LastPlayedMissionID;
			// Recording the mission id before showing the dialog means a "no" answer still stops a
			// repeat prompt for the same mission.
			if (curMissionId != PlayerPrefs.GetString(UN_POPUP_LAST_MISSION_KEY, string.Empty) && last_mission_ids.Contains(curMissionId))
			{
				PlayerPrefs.SetString(UN_POPUP_LAST_MISSION_KEY, curMissionId);
				StandardDialog.CreateYesNo(Strings.GetString("LID_PUSH_NOTIFICATIONS"), Strings.GetString("LID_PUSH_NOTIFICATIONS_ENABLE_TEXT"), delegate()
				{
					anyNotificationsEnabled = true;
				}
				, delegate()
				{
				}
				);
			}
		}
	}
}
