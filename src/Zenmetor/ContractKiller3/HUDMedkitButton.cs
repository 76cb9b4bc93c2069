using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The HUD's medkit button: a tap spends a medkit and restores the protagonist's health.
	/// </summary>
	public class HUDMedkitButton : MonoBehaviour
	{
		void OnClick()
		{
			string medkit = CountableItem.id(CountableItem.Type.medkit);
			var protagonist = GameplayController.PlayerController.Protagonist;
			if (GameplayController.isGameplayActive && protagonist.IsAlive && Env.play.rules.GetAmount(medkit) > 0)
			{
				GameplayController.ConsumeItem(medkit);
				protagonist.Heal();
			}
		}
	}
}
