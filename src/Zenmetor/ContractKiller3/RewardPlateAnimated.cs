/*
 * Places a reward plate through RewardPlate.LoadPlate, then staggers each child animation by the
 * plate's slot index. It then has the amount label count up to the amount once the delay ends.
 */
using System.Collections.Generic;
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
    public class RewardPlateAnimated : RewardPlate {
        public float AnimationDelayPerReward;

        /// <summary>
        /// This is declared with new, so it hides RewardPlate.CreatePlate only when called through
        /// this class.
        /// </summary>
        public static new GameObject CreatePlate(ref int platePosition, List<Transform> rewardPlatesPositions, string prefabID, int amount) {
            GameObject plateObject = RewardPlate.LoadPlate(ref platePosition, rewardPlatesPositions, prefabID, amount);

            RewardPlateAnimated plate = plateObject.GetComponent<RewardPlateAnimated>();

            Zenmetor.UIAnimation.UIAnimation[] animations = plate.GetComponentsInChildren<Zenmetor.UIAnimation.UIAnimation>();
            float animationsDuration = 0f;
            foreach (Zenmetor.UIAnimation.UIAnimation animation in animations) {
                // platePosition was already incremented, so the slot index is platePosition - 1;
                // e.g. third plate with 0.2 delay adds 0.4 s. The counter runs after the last
                // animation's delay.
                animationsDuration = animation.delayAfterStart + (platePosition - 1) * plate.AnimationDelayPerReward;
                animation.delayAfterStart = animationsDuration;
            }
                
            // The counter waits for the last animation's adjusted delay, or starts at once if
            // there are no animations. Values show thousands separators and no decimals.
            UIAnimationPresets.SetCountAndAnimate(plate.rewardAmountLabel, amount, animationsDuration, (float f) => {
                return f.ToString("n0");
            });

            return plateObject;
        }
    }
}
