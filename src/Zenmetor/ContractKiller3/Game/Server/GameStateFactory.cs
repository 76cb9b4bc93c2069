/*
 * Builds a new player's GameState from reference keys: the three currencies, every starting weapon
 * added and equipped, one base unit set added and equipped, a random base room set, full energy
 * bars, three timers set to now, and the starting nickname. The version is set to NewestVersion,
 * so ConvertToNewest skips conversion for this state.
 */
using System;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// The state of a new player, from the reference's start_* common keys.
	/// </summary>
	public static class GameStateFactory
	{
		public static GameState CreateInitial(IReference reference)
		{
			// One timestamp is read once, so the energy, supply and PvP timers all start at the
			// same instant.
			DateTime now = DateTime.UtcNow;
			GameState state = new GameState();
			state.version = GameStateVersioning.NewestVersion;
			state.Inventory.SoftCurrency = RefUtils.GetInt(reference, "start_sc");
			state.Inventory.HardCurrency = RefUtils.GetInt(reference, "start_hc");
			state.Inventory.ThirdCurrency = RefUtils.GetInt(reference, "start_tc");
			foreach (string weapon in RefUtils.GetListOfString(reference, "start_weapons"))
			{
				state.Inventory.AddWeapon(weapon);
				state.Inventory.EquipWeapon(weapon);
			}
			string unitSet = RefUtils.GetString(reference, "start_base_unit_set");
			state.Inventory.AddBaseUnitSet(unitSet);
			state.Inventory.EquipBaseUnitSet(unitSet);
			state.Inventory.SetBaseRoomSet(RefUtils.GetRandomBaseRoomSetId(reference, state.Inventory.GetBaseUpgrades()));
			state.PlayerData.EnergyBars = RefUtils.GetInt(reference, "energy_max_bars");
			state.PlayerData.LastEnergyWaistOrRestore = now;
			state.PlayerData.LastTimeOfCollectSupply = now;
			// Setting the unblock time to now means the new base can be attacked right away.
			state.PlayerData.pvpUnBlockTime = now;
			state.nickname = RefUtils.GetString(reference, "start_nickname");
			return state;
		}
	}
}
