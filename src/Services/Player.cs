using System.Collections.Generic;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Services
{
	/// <summary>
	/// The player's own weapons: for each owned weapon a descriptor with the upgrades the inventory
	/// holds for it.
	/// </summary>
	public class Player : Service
	{
		private readonly List<string> _weapons = new List<string>();
		private Reference _reference;
		private GameState _gameState;

		public void Restart()
		{
			_weapons.Clear();
			_reference = null;
			_gameState = null;
		}

		public void Init(Reference reference, GameState gameState)
		{
			_reference = reference;
			_gameState = gameState;
			foreach (string id in gameState.Inventory.GetAllWeapons())
			{
				AddWeapon(reference, reference.Get<PlayerWeaponRef>(id));
			}
		}

		public void AddWeapon(Reference reference, PlayerWeaponRef weapon)
		{
			if (!_weapons.Contains(weapon.id))
			{
				_weapons.Add(weapon.id);
			}
		}

		/// <summary>
		/// The descriptor of an owned weapon with its current upgrades, or null if not owned.
		/// </summary>
		public PlayerWeaponDescriptor GetWeapon(string id)
		{
			if (!_weapons.Contains(id))
			{
				return null;
			}
			List<WeaponUpgradeRef> upgrades = InventoryUtils.GetUpgradesRef<WeaponUpgradeRef>(_reference, _gameState.Inventory.GetWeaponUpgrades(), id);
			return new PlayerWeaponDescriptor(id, upgrades);
		}
	}
}
