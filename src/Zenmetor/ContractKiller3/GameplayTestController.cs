/*
 * Destroys its own GameObject as soon as it wakes.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class GameplayTestController : MonoBehaviour
	{
        void Awake()
        {
            DestroyImmediate(gameObject);
        }
	}
}
