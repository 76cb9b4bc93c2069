/*
 * Builds a PVP event rewards page. Init loads the event's rewards and destroys the previous score
 * plates. It sets the points label and slider against the highest score that carries a currency
 * reward, and lays one score plate along the bar for each reward with a positive score. OnEnable
 * refills the scroll grid with a plate for each reward that has no score. It uses a weapon plate
 * when the reward is a single store item whose entity is a weapon, and a general rewards plate
 * otherwise. OnEnable and Start read fields that only Init sets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3 {
    public class RewardsPage : MonoBehaviour {
        public LabelLocalization PointsLabel;
        public UISlider Slider;
        public Transform Progress;

        private const string SCORE_PLATE_RESOURCE_PATH = "GUI/Menu/Prefabs/PVPEventScoreRewardPlate";
        private const string WEAPON_PLATE_RESOURCE_PATH = "GUI/Menu/Prefabs/PVPEventWeaponRewardPlate";
        private const string REWARDS_PLATE_RESOURCE_PATH = "GUI/Menu/Prefabs/PVPEventRewardsPlate";

        /// <summary>
        /// Placement rewards (score 0 or less) go to the grid; positive-score rewards become plates
        /// on the bar.
        /// </summary>
        private List<PVPEventRewardRef> _rewards;
        /// <summary>
        /// Score plates made by Init and destroyed by the next Init; the grid's plates are not
        /// tracked here.
        /// </summary>
        private List<PVPEventScoreRewardPlate> _plates;
        private UIScrollView _scrollView;
        private UIGrid _uiGrid;
        /// <summary>
        /// Highest score among rewards with a currency amount; the slider fill and plate positions
        /// are fractions of it.
        /// </summary>
        private long _maxScore;

        #region Monobehaviour

        void Start() {
            _uiGrid.Reposition();
            _scrollView.ResetPosition();
        }

        /// <summary>
        /// Rewards with no score are placement rewards; each enable replaces the grid's plates with
        /// one plate for each.
        /// </summary>
        void OnEnable() {
            // DestroyImmediate lowers childCount at once; with a deferred Destroy the count would
            // not drop and the loop would not end.
            while (_uiGrid.transform.childCount > 0) {
                DestroyImmediate(_uiGrid.transform.GetChild(0).gameObject);
            }
            foreach (PVPEventRewardRef reward in _rewards) {
                if (reward.score <= 0L) {
                    PlayerWeaponRef weapon = null;
                    StoreItemRef storeItem = null;
                    // Only a reward with exactly one store item can become a weapon plate; the
                    // cast gives null when the item is not a weapon.
                    if (reward.store_item_ids.Count == 1) {
                        storeItem = Env.play.reference.Get<StoreItemRef>(reward.store_item_ids[0]);
                        EntityRef item = Env.play.reference.Get<EntityRef>(storeItem.Get_item_id());
                        weapon = item as PlayerWeaponRef;
                    }

                    if (weapon != null) {
                        CreateWeaponPlate(weapon, storeItem, reward.place_from, reward.place_to);
                    }
                    else {
                        CreateRewardsPlate(reward);
                    }
                    // The grid is repositioned after each plate is added, not once at the end.
                    _uiGrid.Reposition();
                }
            }
            _scrollView.ResetPosition();
        }

        #endregion

        #region Public

        public void Init(string id, UIScrollView scrollView, UIGrid uiGrid) {
            _rewards = Env.play.rules.GetRewardsForEvent(id);
            _scrollView = scrollView;
            _uiGrid = uiGrid;

            _maxScore = 0L;

            if (_plates != null) {
                // Removing from index 0 until the list is empty destroys every old plate.
                while (_plates.Count > 0) {
                    GameObject plateObject = _plates[0].gameObject;
                    DestroyImmediate(plateObject);
                    _plates.RemoveAt(0);
                }
            }
            else {
                _plates = new List<PVPEventScoreRewardPlate>();
            }

            foreach (PVPEventRewardRef reward in _rewards) {
                // Only rewards with some sc, hc or tc count, so a higher score with no currency
                // does not stretch the bar.
                if (reward.sc > 0 || reward.hc > 0 || reward.tc > 0) {
                    if (reward.score > _maxScore)
                        _maxScore = reward.score;
                }
            }

            // AP is the player's current score for the event; for example, AP 250 against a max of
            // 1000 fills a quarter of the slider.
            int currentScore = Env.play.rules.gameState.AP;

            PointsLabel.nonLocalizedText = Strings.GetStringFormat("LID_POINTS_NUMBER", currentScore);
            // If no currency reward exists, _maxScore stays 0 and the bar stays empty.
            Slider.value = _maxScore > 0L ? currentScore / (float)_maxScore : 0f;

            // Every positive score gets a plate, including ones with no currency. Such a plate has
            // type sc and amount 0, and sits past the bar's end if its score exceeds _maxScore.
            foreach (PVPEventRewardRef reward in _rewards) {
                if (reward.score > 0L)
                    _plates.Add(CreateScorePlate(reward));
            }
        }

        #endregion

        #region Private

        private PVPEventScoreRewardPlate CreateScorePlate(PVPEventRewardRef reward) {
            CountableItem.Type type = CountableItem.Type.sc;
            int amount = 0;
            // The order of priority is tc, then hc, then sc; for example, a reward with hc 5 and
            // sc 100 shows 5 hc.
            if(reward.tc > 0) {
                type = CountableItem.Type.tc;
                amount = reward.tc;
            }
            else if(reward.hc > 0) {
                type = CountableItem.Type.hc;
                amount = reward.hc;
            }
            else if(reward.sc > 0) {
                type = CountableItem.Type.sc;
                amount = reward.sc;
            }
            GameObject plateObject = Utils.LoadAndInstantiate(SCORE_PLATE_RESOURCE_PATH);
            Transform plateTransform = plateObject.transform;
            // Plates are children of Progress, so their x is measured from its centre.
            plateTransform.parent = Progress;

            var newPosition = Vector3.zero;
            // Plates sit along the bar centred on Progress; e.g. width 400 and half the max score
            // gives x = 0, the max score gives x = 200. With no max score they sit at the end.
            float normalizedScore = _maxScore > 0L ? reward.score / (float)_maxScore : 1f;
            newPosition.x = Mathf.RoundToInt(Slider.foregroundWidget.width * (normalizedScore - 0.5f));
            plateTransform.localPosition = newPosition;
            plateTransform.localScale = Vector3.one;

            var plate = plateObject.GetComponent<PVPEventScoreRewardPlate>();
            // The last argument marks the plate whose score equals the max, which is the bar's
            // end.
            plate.Init(type, amount, reward.score, reward.score == _maxScore);

            return plate;
        }

        private void CreateWeaponPlate(PlayerWeaponRef weapon, StoreItemRef storeItem, long placeFrom, long placeTo) {
            GameObject plateObject = Utils.LoadAndInstantiate(WEAPON_PLATE_RESOURCE_PATH);
            Utils.PlaceUnderAndApplyLayer(plateObject, _uiGrid.transform);

            var plate = plateObject.GetComponent<PVPEventWeaponRewardPlate>();
            plate.Init(weapon, storeItem, placeFrom, placeTo, _scrollView);
        }

        private void CreateRewardsPlate(PVPEventRewardRef reward) {
            GameObject plateObject = Utils.LoadAndInstantiate(REWARDS_PLATE_RESOURCE_PATH);
            Utils.PlaceUnderAndApplyLayer(plateObject, _uiGrid.transform);

            var plate = plateObject.GetComponent<PVPEventRewardsPlate>();
            plate.Init(reward.store_item_ids, reward.place_from, reward.place_to, _scrollView);
        }

        #endregion
    }
}
