/*
 * An empty MonoBehaviour component with no fields or behaviour.
 */
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
    public class RulesPage : MonoBehaviour {
    }
}
