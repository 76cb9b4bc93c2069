/*
 * Declares a unit plate part that adds nothing to UnitPlatePart's behaviour.
 */
namespace Zenmetor.ContractKiller3.HUD
{
	public class AlertIcon : UnitPlatePart
	{
	}
}
