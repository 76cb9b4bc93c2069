/*
 * An empty MonoBehaviour that exists only so CoroutineStarter has a component to run coroutines
 * on.
 */
using UnityEngine;

namespace Zenmetor.AsyncOperations.Coroutines.Internals 
{
	internal class CoroutineHost : MonoBehaviour 
	{
	}
}
