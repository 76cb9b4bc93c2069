/*
 * Makes the frag grenade button an action-button plate part with no extra behaviour.
 */
namespace Zenmetor.ContractKiller3.HUD
{
	public class FragGrenadePlatePart : ActionButtonPlatePart
	{
	}
}
