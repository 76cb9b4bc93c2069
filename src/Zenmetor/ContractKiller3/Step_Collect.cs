/*
 * Runs the tutorial step that asks the player to collect. TutorialStep_Collect_Map binds the
 * Collect step to the landing screen. TutorialStep_Collect_WaitForButton leads the player back to
 * the landing screen's collect button and waits for a press. On start it shows the message and
 * story dialog, listens for each screen opening and points the arrow at the control that leads
 * toward collecting. The landing screen's one-time collect action sets the completion flag;
 * OnFinish reports the analytics step, unsubscribes and stops the blinking.
 */
using System;
using System.Collections.Generic;

using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    ///  This step corresponds to tutorial message Collect 3 Millions.
    /// </summary>
    public class TutorialStep_Collect_Map : TutorialStep_LandingScreen
    {
        public TutorialStep_Collect_Map()
            : base(TutorialData.Step.Collect)
        {
        }
    }

    public class TutorialStep_Collect_WaitForButton : TutorialStep
    {
        private bool _collectButtonPressed;
        private UISprite _collect;
        /// <summary>
        /// Maps each screen's exact runtime type to the arrow target for that screen: the collect
        /// button on the landing screen, the home button on store categories and upgrades, and the
        /// back button on the store and equipment store.
        /// </summary>
        private Dictionary<Type, Action> _screenActions = new Dictionary<Type, Action>();

        public TutorialStep_Collect_WaitForButton()
        {
            _screenActions[typeof(LandingScreen)] = FocusOnCollectButton;
            _screenActions[typeof(StoreCategoriesScreen)] = FocusOnHomeButton;
            _screenActions[typeof(StoreScreen)] = FocusOnBackButton;
            _screenActions[typeof(UpgradesScreen)] = FocusOnHomeButton;
            _screenActions[typeof(EquipmentStoreScreen)] = FocusOnBackButton;
        }

        protected override void OnStart()
        {
            hud.Message.ShowLocalized("LID_TM_TAP_TO_COLLECT");
            StoryDialog.Create("LID_STORY_COLLECT_TITLE", "LID_STORY_COLLECT_TEXT");

            BaseScreen.OnScreenOpened += OnScreenOpened;
            // Subscribing and then calling the handler directly gives the screen that is already
            // open the right arrow, since no open event will arrive for it.
            OnScreenOpened(ScreensManager.Instance.GetCurrentScreen());

            _collectButtonPressed = false;
            RegisterCollectHandler();
        }

        protected override void OnFinish()
        {
            Env.kontagent.tutorial.Process(TutorialAnalytics.Step.TUI_TC_COLLECT);

            BaseScreen.OnScreenOpened -= OnScreenOpened;
            hud.Message.Hide();
            UIAnimationPresets.StopTutorialBlinking(_collect);
        }

        protected override bool IsComplete()
        {
            return _collectButtonPressed;
        }

        private void OnScreenOpened(BaseScreen screen)
        {
            var type = screen.GetType();
            // The lookup uses GetType, so only these exact types match; a subclass of a listed
            // screen falls into the error branch and gets no arrow. For example, opening
            // StoreScreen runs FocusOnBackButton, which points at the top board back button from
            // its bottom right.
            if (_screenActions.ContainsKey(type))
            {
                _screenActions[type]();
            }
            else
            {
                AppLogger.Error("Cannot find action for passed screen type = ", type);
            }
        }

        private void OnCollectButtonPressed()
        {
            hud.Arrow.Hide();
            _collectButtonPressed = true;
        }

        private void RegisterCollectHandler()
        {
            // A LandingScreen must exist in the scene when this runs, because the cast result is
            // used without a check; the action is one-time, so a single press completes the step.
            var landingScreen = FindObjectOfType(typeof (LandingScreen)) as LandingScreen;
            landingScreen.SetOneTimeCollectAction(OnCollectButtonPressed);
        }

        private void FocusOnCollectButton()
        {
            // _collect is assigned only here, so OnFinish stops blinking on the sprite from the
            // last time the landing screen was focused.
            _collect = hud.Elements.GetFirst(TutorialElements.ItemType.Collect).Sprite;
            ShowAndUnlock(TutorialElements.ItemType.Collect);
            UIAnimationPresets.StartTutorialBlinking(_collect);
            hud.Arrow.PointAt(_collect, UIWidget.Pivot.BottomLeft);
        }

        private void FocusOnHomeButton()
        {
            hud.Arrow.PointAtCenter(TutorialBottomBoard.GetButtonWidget(TutorialBottomBoard.Button.Home));
        }

        private void FocusOnBackButton()
        {
            hud.Arrow.PointAt(ScreensManager.Instance.TopBoard.BackButton.GetComponent<UIWidget>(), UIWidget.Pivot.BottomRight);
        }
    }
}
