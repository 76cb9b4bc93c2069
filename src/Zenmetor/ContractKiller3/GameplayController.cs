/*
 * Runs one gameplay session as a single static instance: Awake registers it, and Start clears
 * stray cameras and runs LoadCoroutine, which loads the HUD, the objective controller, the sound
 * manager, the player controller and the ragdoll prefab. The coroutine then waits for
 * LevelLoadedMessage, any story dialog and the objective title before it starts the mission timer.
 * While the session runs, message handlers record the objective outcome in _missionResult, and
 * GameplayFinished freezes time and hands that result to the play environment. The static
 * accessors read _instance, so they only work between Awake and OnDestroy, and PlayerController
 * stays null until the coroutine has loaded it.
 */
namespace Zenmetor.ContractKiller3
{
    using System.Collections.Generic;
    using Zenmetor.ContractKiller3.Game.Server;
    using Zenmetor.Destructible;
    using Zenmetor.ContractKiller3.Model;
    using UnityEngine;

    public class GameplayController : MonoBehaviour,
        LevelLoadedMessage.ISubscriber,
        Message.ISubscriber,
        MessageBombPlanted.ISubscriber,
        MessageFinalSequence.ISubscriber,
        MessageGame.ISubscriber,
        MessageObjectiveResult.ISubscriber,
        MessageTargetExplosionOccured.ISubscriber,
        MessageUnitDied.ISubscriber
    {
        public static PlayerController PlayerController { get { return _instance._playerController; } }
        public static ObjectiveController ObjectiveController { get { return _instance._objectiveController; } }
        public static Room CurrentRoom { get { return PlayerController.Protagonist.roomBehaviour.CurrentRoom; } }

        /// <summary>
        /// Removes one countable item from the inventory, records it in the mission result and
        /// announces the new count; nothing happens while the tutorial blocks item use, unless the
        /// item matches the active tutorial step.
        /// </summary>
        public static void ConsumeItem(string itemId)
        {
            // True only for a medkit used during the medkit tutorial step, or a sticky grenade
            // used during the grenade tutorial step; any other item or step gives false.
            var showTutorialOnConsume = (itemId == CountableItem.id(CountableItem.Type.medkit) &&
                                         Env.contextualTutorial.GetActiveTutorial() is ContextualTutorialStep_Medkit) ||
                                        (itemId == CountableItem.id(CountableItem.Type.sticky_grenade) &&
                                         Env.contextualTutorial.GetActiveTutorial() is ContextualTutorialStep_Grenade);

            if (TutorialProps.IgnoreItemConsuming && !showTutorialOnConsume)
            {
                Services.Tutorial.Logger.Warn("Consuming of item \"{0}\" was skipped due to tutorial in progress", itemId);
                return;
            }

            Env.play.rules.gameState.Inventory.ConsumeItem(itemId);

            // Items used for a tutorial step still leave the inventory, but they are not counted
            // in the mission result.
            if (showTutorialOnConsume == false)
            {
                _instance._missionResult.ItemConsumed(itemId);
            }
            Env.kontagent.OnCountableConsumed(CountableItem.fromString(itemId));
            GameMessenger.Get<MessageCountableAmountChanged>().Send(itemId, Env.play.rules.gameState.Inventory.GetCountableItemCount(itemId));
        }

        public static bool Present { get { return _instance != null; } }
        public static bool isGameplayActive { get; private set; }
        #region Unity
        private void Awake()
        {
            _instance = this;
            isGameplayActive = false;
        }

        private void OnDestroy()
        {
            _gameplaySoundManager.Release();
            _gameplaySoundManager = null;
            GameMessenger.UnsubscribeFromAll(this);
            _instance = null;
            isGameplayActive = false;
        }

        /// <summary>
        /// When the application comes back from the background during active gameplay, a Pause
        /// input is sent so play resumes in the paused state.
        /// </summary>
        private void OnApplicationPause( bool pause )
        {
            if (isGameplayActive && pause == false)
            {
                GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Pause, true);
            }
        }

        void Start()
        {
            DestroyExistingCameras();
            GameplayUtils.Rand.Init();
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            StartCoroutine(LoadCoroutine());
        }

        System.Collections.IEnumerator LoadCoroutine()
        {
            // When the quality level turns off menu caching, cached UI is dropped before the HUD
            // loads.
            if (!Env.qualitySettings.Quality.currentQuality.uiMenuCache)
            {
                UIElement.manager.ClearCache();
            }

            LoadHUD();
            yield return new WaitForEndOfFrame();
            LoadFPSMemChecker();
            SubscribeToEvents();
			_objectiveController = gameObject.AddComponent<ObjectiveController>();
            _gameplaySoundManager = new GameplaySoundManager();
            _gameplaySoundManager.Init();
            yield return new WaitForEndOfFrame(); // #!huck issue with wait loading, without it loading will be too long
			var go = LoadPlayerController();
            _playerController = go.transform.GetComponent<PlayerController>();
            yield return new WaitForEndOfFrame();
            LoadEnemiesRagdollPrefab();
            yield return new WaitForSeconds(2.0f);
            // From this point exception handling in netflow stays off until FinishLevel or
            // LevelFinished turns it back on.
            GameMessenger.Get<GameplayLoadedMessage>().Send();
            Env.netflow.DisableExceptionsHandling();

            // OnLevelLoaded sets this flag; the subscription was made earlier in this coroutine,
            // so a LevelLoadedMessage sent from then on is caught.
            while (_isLevelLoaded == false)
            {
                yield return new WaitForEndOfFrame();
            }
            isGameplayActive = true;
            Env.contextualTutorial.StartMission();
            yield return new WaitForSeconds(0.5f);

			// The dialog may be null; when one is shown, the objective title and the timer wait
			// until it is hidden, so the countdown does not run during the story.
			var dialog = Env.play.TryToShowStoryDialog(PrototypeGame.Mission.Ref.id, StoryDialogRef.Placement.MissionStart);
            while (dialog != null && dialog.IsVisible())
            {
                yield return new WaitForEndOfFrame();
            }
            ObjectiveController.ShowObjectiveTitleMessage();
            InitTimer();
        }

		void LoadEnemiesRagdollPrefab()
		{
			_enemiesRagdollPrefab = Utils.Load("Units/Prefabs/RagDoll") as GameObject;
		}

        static void LoadHUD()
        {
            Application.LoadLevelAdditive("HUD");
        }

        static void LoadKeyboardInput()
        {
            Utils.LoadAndInstantiate("Input/Prefabs/KeyboardInput");
        }

        static GameObject LoadPlayerController()
        {
            return Utils.LoadAndInstantiate("Player/Prefabs/PlayerController");
        }

        static void LoadFPSMemChecker()
        {
            Utils.LoadAndInstantiate("Utils/Prefabs/FPSMemVisualizer");
        }

        /// <summary>
        /// Destroys the GameObject of every camera in the scene except those on the loading-screen
        /// layer.
        /// </summary>
        static void DestroyExistingCameras()
        {
            var cameras = GameObject.FindObjectsOfType(typeof (Camera));
            foreach (Object o in cameras)
            {
                Camera camera = o as Camera;
                GameObject go = camera.gameObject;
                if (go.layer != LoadingScreen.LoadingLayer)
                {
                    DestroyImmediate(go);
                }
            }
        }

        /// <summary>
        /// PVP missions read their length from the "pvp_mission_timer" reference value and count on
        /// server time; other missions use the mission's own time on the local clock.
        /// </summary>
        private void InitTimer() 
        {
            if ((TutorialProps.DisableMissionTimer) == false)
            {
                _missionTimer = gameObject.AddComponent<MissionTimer>();
                var duration = PrototypeGame.Mission.IsPVP ? RefUtils.GetInt(Env.play.reference, "pvp_mission_timer") : PrototypeGame.Mission.Ref.time;
                _missionTimer.StartCountdown(duration, PrototypeGame.Mission.IsPVP);
            }
        }

        /// <summary>
        /// Achievements are flushed before the result is handed off. A walled-garden PVP mission
        /// goes through FinishMission rather than FinishDuel.
        /// </summary>
        private void FinishLevel()
        {
            ProcessAchievements();
            Analytics.Calculator.PlayerFinishRoom();

            if (PrototypeGame.Mission.IsPVP && !PrototypeGame.Mission.IsWalledGarden)
            {
                Env.play.FinishDuel(_missionResult);
            }
            else {
                Env.play.FinishMission(_missionResult);
            }
            isGameplayActive = false;
            Env.netflow.EnableExceptionsHandling();
        }

        private void ProcessAchievements()
        {
            if (_missionResult.win)
            {
                ProcessWinAchievements();

            }
            Env.achievements.Flush();
        }

        /// <summary>
        /// KillBoss is processed for every win. A PVP win adds WinPVP; otherwise open and challenge
        /// missions add their completion achievement, and other mission types get only KillBoss.
        /// </summary>
        private void ProcessWinAchievements()
        {
            string missionId = Env.play.rules.gameState.LastPlayedMissionID;
            var missionRef = Env.play.reference.Get<MissionRef>(missionId);
            Env.achievements.Process(AchievementRef.Type.KillBoss, missionId);
            if (PrototypeGame.Mission.IsPVP)
            {
                Env.achievements.Process(AchievementRef.Type.WinPVP);
            }
            else
            {
                switch (missionRef.mission_type)
                {
                    case MissionType.open:
                        Env.achievements.Process(AchievementRef.Type.CompleteContract);
                        break;
                    case MissionType.challenge:
                        Env.achievements.Process(AchievementRef.Type.CompleteChallenge);
                        break;
                }
            }
        }

        void SubscribeToEvents()
        {
            GameMessenger.Get<MessageGame>().Subscribe(this);
            GameMessenger.Get<MessageUnitDied>().Subscribe(this);
            GameMessenger.Get<MessageTargetExplosionOccured>().Subscribe(this);
            GameMessenger.Get<MessageBombPlanted>().Subscribe(this);
            GameMessenger.Get<MessageObjectiveResult>().Subscribe(this);
            GameMessenger.Get<MessageFinalSequence>().Subscribe(this);
            GameMessenger.Get<LevelLoadedMessage>().Subscribe(this);
        }

        public void OnLevelLoaded()
        {
            _isLevelLoaded = true;
        }

        public void OnGame( MessageGame.Type messageType)
        {
            switch (messageType)
            {
                case MessageGame.Type.LevelFinished:
                    {
                        // Undoes the zero time scale pushed at GameplayFinished, then returns to
                        // the menu unless the tutorial finished the mission itself.
                        Env.playTime.ResetTimeScale();
                        if (TutorialProps.MissionFinishedByTutorial == false)
                        {
                            Env.netflow.EnableExceptionsHandling();
                            LevelLoader.LoadMenu();
                        }
                        break;
                    }
                case MessageGame.Type.GameplayFinished:
                    {
                        // Time is frozen first, and the armor damage is copied in before
                        // FinishLevel so the reported result includes it.
                        Env.playTime.PushTimeScale(0);
                        _missionResult.armorSufferedDamage = _playerController.CurrentArmorSufferedDamage;
                        FinishLevel();
                        break;
                    }
            }
        }

        public void OnFinalSequence(MessageFinalSequence.Type messageType)
        {
            // Once a final sequence starts, an application resume no longer sends a Pause input.
            isGameplayActive = false;
        }

        public void OnPlayerChangedRoom(Room newRoom)
        {
            GameMessenger.Get<MessageHUDReset>().Send();
        }

        public void OnUnitDied(Unit unit, Zenmetor.Destructible.IWeapon weapon, Zenmetor.Destructible.Hitable hitable)
        {
            GameMessenger.Get<MessageUnitPlateRemove>().Send(unit);
        }

        public void OnTargetExplosionOccured(ExplosiveActor actor)
        {
            GameMessenger.Get<MessageUnitPlateRemove>().Send(actor);
        }

        /// <summary>
        /// Cuts the remaining time down to the mission's secondary_time when a bomb is planted.
        /// With 300 s left and secondary_time 120, the countdown restarts at 120; with 90 s left it
        /// stays at 90. A secondary_time of 0 becomes 60 s.
        /// </summary>
        public void OnBombPlanted()
        {
            if (_missionTimer != null)
            {
                var currentTimeLeft = _missionTimer.TimeLeft();
                if (PrototypeGame.Mission.Ref.secondary_time < currentTimeLeft)
                {
                    currentTimeLeft = PrototypeGame.Mission.Ref.secondary_time;
                    if (currentTimeLeft == 0)
                    {
                        currentTimeLeft = 60;
                    }
                    _missionTimer.StartCountdown(currentTimeLeft, PrototypeGame.Mission.IsPVP);
                    _missionTimer.PlayTimerUpdated();
                }
            }
        }

        /// <summary>
        /// Each result overwrites the win flag; Objective sends at most one result per objective.
        /// </summary>
        public void OnObjectiveResult(ObjectiveResult result)
        {
            _missionResult.win = ObjectiveController.IsVictory(result);
            Env.kontagent.OnObjectiveResult(result);
        }

        #endregion Unity


        /// <summary>
        /// Returns null until LoadCoroutine has loaded the ragdoll prefab.
        /// </summary>
        public static GameObject GetEnemiesRagdollPrefab()
        {
            return _instance._enemiesRagdollPrefab;
        }

        #region Data

        static GameplayController _instance;

        PlayerController _playerController;
        ObjectiveController _objectiveController;
        GameObject _enemiesRagdollPrefab;
        MissionTimer _missionTimer;
        /// <summary>
        /// Created together with the controller and filled in during play, then passed to
        /// FinishMission or FinishDuel.
        /// </summary>
        MissionResult _missionResult = new MissionResult();
        GameplaySoundManager _gameplaySoundManager;
        bool _isLevelLoaded = false;

        #endregion Data
    }
}
