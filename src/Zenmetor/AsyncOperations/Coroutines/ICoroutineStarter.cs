using System.Collections;

namespace Zenmetor.AsyncOperations.Coroutines
{
	/// <summary>
	/// Runs coroutines for code that is not a MonoBehaviour.
	/// </summary>
	public interface ICoroutineStarter
	{
		object StartCoroutine(IEnumerator enumerator);
	}
}
