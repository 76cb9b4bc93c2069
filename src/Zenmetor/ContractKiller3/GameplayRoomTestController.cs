/*
 * Fails an assertion as soon as the component starts.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class GameplayRoomTestController : MonoBehaviour 
	{
		private void Start()
		{
            Assertion.Fail("GameplayRoomTestController in release build");
        }
	}
}
