/*
 * Makes the EMP grenade button an action-button plate part with no extra behaviour.
 */
namespace Zenmetor.ContractKiller3.HUD
{
	public class EMPGrenadePlatePart : ActionButtonPlatePart
	{
	}
}
