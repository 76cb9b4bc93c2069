/*
 * Drives the top HUD bar: player level and experience bar, three currency counters with a bar for
 * the third currency against its vault maximum, an energy timer, a screen title, a back button and
 * a bank button. Screens call Init to set their title and back action, and the slide and fade
 * entry animations are added only on the first Init. Start fills the counters from Env.play once
 * game services are running, then subscribes to messenger events that push later changes.
 * OnDestroy releases those subscriptions. The back button is shown only when it is enabled and an
 * action is set.
 */
using System;
using Zenmetor;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
    public class TopBoard : MonoBehaviour, 
        Message.ISubscriber,
        MessageBaseUpgraded.ISubscriber,
        MessageCountableAmountChanged.ISubscriber,
        MessageEnergyChanged.ISubscriber,
        MessageEnergyRestoreTimeRemaining.ISubscriber,
        MessageExperienceChanged.ISubscriber
    {
        public LabelLocalization LvlLabel;
        public UISlider ExpProgressBar;
        public LabelLocalization Title;
        public LabelLocalization SoftCurrencyLabel;
        public LabelLocalization HardCurrencyLabel;
        public LabelLocalization ThirdCurrencyLabel;
        public LabelLocalization ThirdCurrencyMaxLabel;
        public GameObject ThirdCurrencyIcon;
        public UISlider ThirdCurrencyBar;
        public UITimerLabel EnergyTimer;
        public GameObject BackButton;
        public LockableButton BankButton;

        /// <summary>
        /// Gates both the back button's visibility in SetBackAction and whether OnBackTapped runs
        /// the action.
        /// </summary>
        bool _backButtonEnabled;
        Action _onBackEvent;
        /// <summary>
        /// Set on the first Init, so later Init calls from other screens do not add or replay the
        /// entry animations.
        /// </summary>
        bool _activated;

        public void Init(Action onBack, string titleLid) {
            // Enabling must come first, because SetBackAction hides the button whenever the flag
            // is false.
            SetBackButtonEnabled(true);
            SetBackAction(onBack);
            SetTitle(titleLid);
            UpdateExp();

            if(!_activated) {
                _activated = true;
                // Animations are added only when the quality setting's UI animation level is above
                // zero; AddMissingComponent reuses a component that is already attached.
                if(Env.qualitySettings.Quality.currentQuality.uiAnimationsLod > 0) {
                    NGUITools.AddMissingComponent<UIAnimation.UIAnimationMoveHere>(gameObject).Setup(0, 180, 0, 0.5f, UIAnimation.Interpolators.EasingType.CircularOut).ForcePlay();
                    NGUITools.AddMissingComponent<UIAnimation.UIAnimationAlphaPanel>(gameObject).Setup(0, 1f, 0, 0.3f, UIAnimation.Interpolators.EasingType.Linear).ForcePlay();
                }
            }

            // The bank lock is re-applied on every Init, so a change in tutorial state shows up
            // the next time a screen uses the bar.
            BankButton.SetLocked(TutorialProps.BankDisabled);
        }

        public void SetBackButtonEnabled(bool buttonEnabled) {
            _backButtonEnabled = buttonEnabled;
            // Disabling also clears the stored action, so re-enabling later leaves the button
            // hidden until SetBackAction is called again with an action.
            if(!_backButtonEnabled) {
                SetBackAction(null);
            }
        }

        public void SetBackAction(Action onBack) {
            _onBackEvent = onBack;
            // For example, with the flag enabled and onBack null the button hides; with the flag
            // disabled it hides even when an action is given.
            bool activate = (_onBackEvent != null);
            if(!_backButtonEnabled) {
                activate = false;
            }
            BackButton.SetActive(activate);
        }

        public void SetTitle(string titleLid) {
            Title.nonLocalizedText = Strings.GetString(titleLid);
        }

        // start IAB process if not done yet, then show the bank dialog
        public static void OpenBank() {
            // Products already validated open the bank at once; otherwise a wait dialog stays up
            // while IAPs start, and the second callback only hides that dialog without opening the
            // bank.
            if(IAP.validatedProducts != null && IAP.validatedProducts.Count > 0) {
                ShowBankDialog();
            }
            else {
                DialogWaitClosable.ShowModal(null);
                Env.iaps.BeginIAPs(OnProductsValidated, DialogWaitClosable.HideModal);
            }
        }

        // MonoBehaviour BEGIN
        void Start() {
            // Each refresh reads values only after GameServicesStarted, so until then the currency
            // labels keep their existing text.
            UpdateSC();
            UpdateHC();
            UpdateTC();
            UpdateEnergy();
            UpdateExp();

            // Later updates arrive through these handlers; OnDestroy removes this instance from
            // every messenger.
            GameMessenger.Get<MessageCountableAmountChanged>().Subscribe(this);
            GameMessenger.Get<MessageEnergyChanged>().Subscribe(this);
            GameMessenger.Get<MessageEnergyRestoreTimeRemaining>().Subscribe(this);
            GameMessenger.Get<MessageExperienceChanged>().Subscribe(this);
            GameMessenger.Get<MessageBaseUpgraded>().Subscribe(this);

            if(AAds_Wrapper.Instance.IsGiftingSupported) {
                AAds_Wrapper.Instance.InitGiftingButton();
            }
        }

        void OnDestroy() {
            GameMessenger.UnsubscribeFromAll(this);
        }
        // MonoBehaviour END

        public void OnBackTapped() {
            if(_backButtonEnabled) {
                _onBackEvent();
            }
        }

        public void OnCountableAmountChanged(string id, int amount) {
            // The id is matched against the three currency types, and any other countable item is
            // ignored.
            if(id == CountableItem.id(CountableItem.Type.sc)) {
                UpdateSC(amount);
            }
            else if(id == CountableItem.id(CountableItem.Type.hc)) {
                UpdateHC(amount);
            }
            else if(id == CountableItem.id(CountableItem.Type.tc)) {
                UpdateTC(amount);
            }
        }

        public void OnEnergyChanged(int amount) {
            UpdateEnergy(amount);
        }

        public void OnEnergyRestoreTimeRemaining(int time) {
            // Negative times are skipped, leaving the timer at its last value.
            if(time >= 0) {
                EnergyTimer.UpdateTimer(time);
            }
        }

        public void OnExperienceChanged(int exp) {
            // Level and progress are read again from Env.play instead of from the message value.
            UpdateExp();
        }

        /// <summary>
        /// UpdateTC also redraws the vault maximum and the bar ratio, both of which depend on
        /// maxVaultForSupply.
        /// </summary>
        public void OnBaseUpgraded() {
            UpdateTC();
        }

        public void OnEnergyPressed() {
            if(!TutorialProps.IgnoreEnergyButton) {
                EnergyDialog.Create();
            }
        }

        public void OnPlusPressed() {
            OpenBank();
        }

        void UpdateExp() {
            // Before game services start, the label shows level -1 and the bar sits half full.
            int playerLvl = -1;
            float progress = 0.5f;

            if(Env.flags.Has(EnvFlags.GameServicesStarted)) {
                playerLvl = Env.play.rules.GetPlayerLevel();
                progress = Env.play.GetLevelProgress();
            }
            ExpProgressBar.value = progress;
            LvlLabel.nonLocalizedText = Strings.GetStringFormat("LID_PLAYER_LEVEL", playerLvl);
        }

        void UpdateSC() {
            if(Env.flags.Has(EnvFlags.GameServicesStarted)) {
                UpdateSC(Env.play.rules.SoftCurrency);
            }
        }

        void UpdateHC() {
            if(Env.flags.Has(EnvFlags.GameServicesStarted)) {
                UpdateHC(Env.play.rules.HardCurrency);
            }
        }

        void UpdateTC() {
            if(Env.flags.Has(EnvFlags.GameServicesStarted)) {
                UpdateTC(Env.play.rules.ThirdCurrency);
            }
        }

        void UpdateEnergy() {
            if(Env.flags.Has(EnvFlags.GameServicesStarted)) {
                UpdateEnergy(Env.play.rules.GetEnergy());
            }
        }

        void UpdateSC(int amount) {
            UIAnimation.UIAnimationPresets.SetCountAndAnimate(SoftCurrencyLabel, amount, f => f.ToString("n0"));
        }

        void UpdateHC(int amount) {
            UIAnimation.UIAnimationPresets.SetCountAndAnimate(HardCurrencyLabel, amount, f => f.ToString("n0"));
        }

        void UpdateTC(int amount) {
            UIAnimation.UIAnimationPresets.SetCountAndAnimate(ThirdCurrencyLabel, amount, 0.3f, 1f, f => f.ToString("n0"));
            // The fill is the amount divided by the vault maximum as floats, so 250 of 1000 gives
            // 0.25.
            UIAnimation.UIAnimationPresets.SetValueAndAnimate(ThirdCurrencyBar, (float)amount / (float)Env.supplyCollector.maxVaultForSupply, 0.3f, 1f);
            UIAnimation.UIAnimationPresets.SetCountAndAnimate(ThirdCurrencyMaxLabel, Env.supplyCollector.maxVaultForSupply, 0.3f, 1f, f => f.ToString("n0"));
        }

        void UpdateEnergy(int amount) {
            // Only the full case writes the label; below the maximum the text comes from
            // EnergyTimer.UpdateTimer.
            bool isFull = (amount >= Env.play.rules.GetMaxEnergy());
            if(isFull) {
                EnergyTimer.Label.nonLocalizedText = Strings.GetString("LID_FULL");
            }
        }

        /// <summary>
        /// This is the success callback from BeginIAPs. It closes the wait dialog before opening
        /// the bank.
        /// </summary>
        static void OnProductsValidated() {
            DialogWaitClosable.HideModal();
            ShowBankDialog();
        }

        static void ShowBankDialog() {
            BankDialog.Create();
        }
    }
}
