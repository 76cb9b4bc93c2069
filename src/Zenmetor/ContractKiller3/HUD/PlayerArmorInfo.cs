/*
 * Shows the player's armor durability as a fraction bar, and hides the whole object while there is
 * no armor or its durability is zero.
 */
namespace Zenmetor.ContractKiller3.HUD
{
	public class PlayerArmorInfo : PlayerHealthInfo
	{
		public override void UpdateValue()
		{
			var armor = (_actor.destructible as ArmoredDestructible).GetArmor();

			if ((armor != null) && (armor.GetDurability() > 0))
			{
				gameObject.SetActive(true);
				SetValue(armor.GetDurability(), armor.GetMaxDurability());
			}
			else
			{
				gameObject.SetActive(false);
			}
		}
	}
}
