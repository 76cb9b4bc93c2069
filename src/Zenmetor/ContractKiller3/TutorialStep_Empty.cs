/*
 * A step with no behaviour: IsComplete always returns false, so it never reports completion.
 */
namespace Zenmetor.ContractKiller3
{
	public class TutorialStep_Empty : TutorialStep
	{
		public TutorialStep_Empty()
		{
		}

		protected override void OnStart()
		{
		}

		protected override void OnFinish()
		{
		}

		protected override bool IsComplete()
		{
			return false;
		}
	}
}
