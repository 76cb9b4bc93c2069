/*
 * Declares an empty abstract MonoBehaviour base for camera controller components.
 */
using UnityEngine;
using Zenmetor.CalcUtil;

namespace Zenmetor.ContractKiller3
{
	public abstract class CameraController : MonoBehaviour
	{
	}
}
