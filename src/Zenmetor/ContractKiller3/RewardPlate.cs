using System;
using System.Collections.Generic;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
    public class RewardPlate : MonoBehaviour {
        public LabelLocalization rewardAmountLabel;

        /// <summary>
        /// Places the plate at the next free slot and shows the amount as plain integer text.
        /// </summary>
        public static GameObject CreatePlate(ref int platePosition, List<Transform> rewardPlatesPositions, string prefabID, int amount) {
            GameObject plate = LoadPlate(ref platePosition, rewardPlatesPositions, prefabID, amount);
            plate.GetComponent<RewardPlate>().rewardAmountLabel.nonLocalizedText = amount.ToString();
            
            return plate;
        }

        public static GameObject LoadPlate(ref int platePosition, List<Transform> rewardPlatesPositions, string prefabID, int amount) {
            // platePosition is the index of the next free slot and must stay below the slot count;
            // it is advanced by one per plate.
            Assertion.Check(platePosition < rewardPlatesPositions.Count);

            var plate = Utils.LoadAndInstantiate(prefabID);
            Utils.PlaceUnder(plate, rewardPlatesPositions[platePosition]);
            platePosition++;

            return plate;
        }
    }
}
