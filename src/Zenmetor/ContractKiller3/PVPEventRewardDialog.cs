/*
 * Shows a PVP event reward in one of two forms: a rank reward as a list of store-item plates, or a
 * score reward as a single currency amount. Both factories go through CreateCommon, which loads
 * the prefab and stores the claim callback. Each factory then toggles its own section, fills the
 * message and calls Init. OnClaimTapped flushes the pending network operations before closing and
 * invoking the callback.
 */
using System;
using UnityEngine;

using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3
{
    public class PVPEventRewardDialog : ModalDialogContent
    {
        private const string RESOURCE_PATH = "GUI/Common/Prefabs/PVPEventRewardDialog";
        private const string PLATE_RESOURCE_PATH = "GUI/Menu/Prefabs/PVPEventRewardPlateLarge";

        public LabelLocalization Message;
        public GameObject RewardForScore;
        public GameObject SCGroup;
        public GameObject HCGroup;
        public GameObject TCGroup;
        public LabelLocalization SCAmount;
        public LabelLocalization HCAmount;
        public LabelLocalization TCAmount;
        public PVPEventRewards RewardForRank;

        private Action _onClaimTapped;

        /// <summary>
        /// The rank is formatted into the LID_EARNED_RANK_DIGIT message, and the reward's
        /// store_item_ids are drawn as large plates. The score section is hidden.
        /// </summary>
        public static PVPEventRewardDialog CreateForRank(PVPEventRewardRef rewardRef, long rank, Action onClaimTapped = null)
        {
            var menu = CreateCommon(onClaimTapped);
            menu.RewardForRank.gameObject.SetActive(true);
            menu.Message.nonLocalizedText = Strings.GetStringFormat("LID_EARNED_RANK_DIGIT", rank);
            menu.RewardForRank.Init(rewardRef.store_item_ids, PLATE_RESOURCE_PATH);
            menu.RewardForScore.SetActive(false);
            menu.Init();
            return menu;
        }

        /// <summary>
        /// Only one currency group is shown. The SC amount is always animated, then TC replaces it
        /// if positive, otherwise HC replaces it if positive. For example, sc=100, hc=5, tc=3 shows
        /// only the TC group with 3. The SC label is still animated but its group is hidden.
        /// </summary>
        public static PVPEventRewardDialog CreateForScore(PVPEventRewardRef rewardRef, Action onClaimTapped = null)
        {
            var menu = CreateCommon(onClaimTapped);
            menu.RewardForScore.SetActive(true);
            menu.Message.nonLocalizedText = Strings.GetStringFormat("LID_EARNED_SCORE_DIGIT", rewardRef.score);
            var type = CountableItem.Type.sc;
            int count = rewardRef.sc;
            UIAnimationPresets.SetCountAndAnimate(menu.SCAmount, count, f => { return f.ToString("n0"); }); 
            if (rewardRef.tc > 0)
            {
                type = CountableItem.Type.tc;
                count = rewardRef.tc;
                UIAnimationPresets.SetCountAndAnimate(menu.TCAmount, count, f => { return f.ToString("n0"); });
            }
            else if (rewardRef.hc > 0)
            {
                type = CountableItem.Type.hc;
                count = rewardRef.hc;
                UIAnimationPresets.SetCountAndAnimate(menu.HCAmount, count, f => { return f.ToString("n0"); });
            }

            menu.SCGroup.SetActive(type == CountableItem.Type.sc);
            menu.HCGroup.SetActive(type == CountableItem.Type.hc);
            menu.TCGroup.SetActive(type == CountableItem.Type.tc);
            menu.RewardForRank.gameObject.SetActive(false);
            menu.Init();
            return menu;
        }

        /// <summary>
        /// Shared by both factories. It only loads the prefab and keeps the claim callback; Init is
        /// left to the caller.
        /// </summary>
        private static PVPEventRewardDialog CreateCommon(Action onClaimTapped)
        {
            var rewardDialog = (ModalDialog.CreateFrom(RESOURCE_PATH) as PVPEventRewardDialog);
            rewardDialog._onClaimTapped = onClaimTapped;
            return rewardDialog;
        }

        /// <summary>
        /// A wait dialog covers the screen until the operations queue is flushed. The callback then
        /// hides the wait dialog, destroys this dialog and invokes the stored claim action, in that
        /// order.
        /// </summary>
        public void OnClaimTapped()
        {
            DialogWait.ShowModal();
            Env.netflow.FlushOperationsQueue(() =>
            {
                DialogWait.HideModal();
                Destroy();
                _onClaimTapped.InvokeEvent();
            });
        }
    }
}
