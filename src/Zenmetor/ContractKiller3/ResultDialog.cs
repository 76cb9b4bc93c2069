/*
 * Shows the end-of-match result for a PVE mission or a PVP duel: the title, the objective or
 * opponent panel, animated reward plates, a victory or defeat sound, and, after won duels, a brag
 * text input. Each factory loads the prefab and runs the same sequence: result panel, sound,
 * rewards, button label, brag input, stored callback and then Init. The sound instance and the
 * brag command are kept in fields so that OnNextTapped can use them. OnNextTapped sends the brag,
 * flushes the network queue, then closes the dialog, calls back and stops the sound.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.SoundManager;
using UnityEngine;

using Colors = Zenmetor.ContractKiller3.Base.Colors;
using Zenmetor.UIAnimation;
namespace Zenmetor.ContractKiller3
{
    public class ResultDialog : ModalDialogContent
    {
        private const string RESOURCE_PATH = "GUI/Common/Prefabs/ResultDialog";

        public Transform     ClaimButton;
        public LabelLocalization     Title;
        public GameObject    ResultWin;
        public GameObject    ResultLose;
        public GameObject    RegularObjective;
        public LabelLocalization     ObjectiveLabel;
        public GameObject    KillAllObjective;
        public LabelLocalization     ValueKilled;
        public GameObject    PlantBombObjective;
        public LabelLocalization     BombsPlanted;
        public GameObject    DestroyObjective;
        public LabelLocalization     ValueDestroyed;
        public GameObject    EliminateObjective;
        public LabelLocalization     Name;
        public Transform     IconParent;
        public GameObject    PVPIcon;
        public GameObject    Eliminated;
        public GameObject    NotEliminated;
        public List<Transform> RewardPlatePositions = new List<Transform>();
        public LabelLocalization LeaveLabel;
        public UIInput BragInput;
        public GameObject BragEnterMessageLabel;

        private Action _onNextTapped;
        private ISoundEffectInstance _sound;
        private Action _bragCmd;

        /// <summary>
        /// The mission is looked up from the game state's LastPlayedMissionID rather than passed
        /// in. Mission intel is shown only on a win; a loss passes 0, so no intel plate is created.
        /// The brag input is always disabled for missions.
        /// </summary>
        public static ResultDialog CreateFromMission(bool win, Zenmetor.ContractKiller3.Model.RewardRef reward, Action onNextTapped)
        {
            var menu = ModalDialog.CreateFrom(RESOURCE_PATH) as ResultDialog;
            var mission = Env.play.reference.Get<MissionRef>(Env.play.rules.gameState.LastPlayedMissionID);

            menu.SetPVEResult(win, mission);
            menu.PlaySoundStinger(win);
            menu.SetPVERewards(reward, win ? mission.intel : 0); 
            menu.SetupButtons(win);
            menu.SetupBragInput(false);

            menu._onNextTapped = onNextTapped;

            menu.Init();

            return menu;
        }

        /// <summary>
        /// Win, rewards and brag availability all come from the server's RewardData. The brag input
        /// is enabled only when the duel was won.
        /// </summary>
        public static ResultDialog CreateFromDuel(RewardData reward, Action onNextTapped)
        {
            var menu = ModalDialog.CreateFrom(RESOURCE_PATH) as ResultDialog;
            menu.SetPVPEResult(reward.Win);
            menu.PlaySoundStinger(reward.Win);
            menu.SetPVPRewards(reward);
            menu.SetupButtons(reward.Win);
            menu.SetupBragInput(reward.Win);

            menu._onNextTapped = onNextTapped;

            menu.Init();

            return menu;
        }

        /// <summary>
        /// Reads the live objective from GameplayController, so it must run while that objective is
        /// still available, and its type must match mission.objective for the cast. Counters are
        /// animated over 1.8.
        /// </summary>
        private void SetPVEResult(bool win, MissionRef mission)
        {
            Title.nonLocalizedText = win ? Strings.GetString("LID_VICTORY") : Strings.GetString("LID_DEFEAT");
            ResultWin.SetActive(win);
            ResultLose.SetActive(!win);

            bool bossMissionType = false;
            switch (mission.objective)
            {
                case ObjectiveType.KillAll:
                    var killAllObjective = GameplayController.ObjectiveController.Objective as ObjectiveKillAll;
                    int enemiesKilled = killAllObjective.EnemiesKilled;
                    UIAnimationPresets.SetCountAndAnimate(ValueKilled, enemiesKilled, 1.8f);
                    ObjectiveLabel.nonLocalizedText = mission.objective.ToLocalizedStringResultMessage();
                    break;
                case ObjectiveType.PlantBomb:
                    var plantBombObjective = GameplayController.ObjectiveController.Objective as ObjectivePlantBomb;
                    int bombsPlanted = plantBombObjective.BombsPlanted;
                    UIAnimationPresets.SetCountAndAnimate(BombsPlanted, bombsPlanted, 1.8f);
                    ObjectiveLabel.nonLocalizedText = string.Format(mission.objective.ToLocalizedStringResultMessage(), bombsPlanted);
                    break;
                case ObjectiveType.DestroyObject:
                    var destroyObjectiveController = GameplayController.ObjectiveController.Objective as ObjectiveDestroyObject;
                    // The destroyed total is floored and shown with "n0" grouping; for example
                    // 1234.7 becomes 1234, displayed with a group separator.
                    int objectsDestroyed = Mathf.FloorToInt(destroyObjectiveController.ObjectsDestroyedPrice);
                    UIAnimationPresets.SetCountAndAnimate(ValueDestroyed, objectsDestroyed, 1.8f, f => { return f.ToString("n0"); });
                    ObjectiveLabel.nonLocalizedText = string.Format(mission.objective.ToLocalizedStringResultMessage(), objectsDestroyed.ToString("n0"));
                    break;
                case ObjectiveType.KillBoss:
                case ObjectiveType.KillBossOnly:
                case ObjectiveType.KillMinionsThenBoss:
                case ObjectiveType.KillBossThenMinions:
                case ObjectiveType.KillBossWithHeadshot:
                    // Every boss objective type uses the eliminate panel with the boss name and
                    // icon instead of the regular objective panel.
                    bossMissionType = true;
                    Name.nonLocalizedText = Strings.GetString(mission.lid_boss_name);
                    Eliminated.SetActive(win);
                    NotEliminated.SetActive(!win);
                    var icon = Utils.LoadAndInstantiate(mission.icon_prefab_path_result);
                    Assertion.Check(icon != null, "Cannot load icon from \"{0}\"", mission.icon_prefab_path_result);
                    Utils.PlaceUnder(icon, IconParent);
                    var widget = icon.GetComponentInChildren<UIWidget>();
                    Assertion.Check(widget != null, "Cannot find Widget component on icon loaded from \"{0}\"", mission.icon_prefab_path_result);
                    // Rounds the loaded icon widget's size to whole numbers.
                    widget.width = Mathf.RoundToInt(widget.width);
                    widget.height = Mathf.RoundToInt(widget.height);
                    ObjectiveLabel.nonLocalizedText = string.Format(mission.objective.ToLocalizedStringResultMessage(), Strings.GetString(mission.lid_boss_name));
                    break;
                default:
                    ObjectiveLabel.nonLocalizedText = mission.objective.ToLocalizedStringResultMessage();
                    break;
            }

            // Only one of the regular and eliminate panels is shown. The three counter panels are
            // each shown only for their own objective type, and the PVP icon is always hidden for
            // missions.
            RegularObjective.SetActive(!bossMissionType);
            EliminateObjective.SetActive(bossMissionType);
            KillAllObjective.SetActive(mission.objective == ObjectiveType.KillAll);
            PlantBombObjective.SetActive(mission.objective == ObjectiveType.PlantBomb);
            DestroyObjective.SetActive(mission.objective == ObjectiveType.DestroyObject);
            PVPIcon.SetActive(false);
        }

        /// <summary>
        /// A duel always uses the eliminate panel, showing the opponent's name from Env.staticData
        /// and the PVP icon.
        /// </summary>
        private void SetPVPEResult(bool win)
        {
            Title.nonLocalizedText = win ? Strings.GetString("LID_VICTORY") : Strings.GetString("LID_DEFEAT");
            ResultWin.SetActive(win);
            ResultLose.SetActive(!win);

            Name.nonLocalizedText = Env.staticData.OpponentName;
            Eliminated.SetActive(win);
            NotEliminated.SetActive(!win);

            PVPIcon.SetActive(true);
            RegularObjective.SetActive(false);
            EliminateObjective.SetActive(true);
        }

        /// <summary>
        /// platePosition is passed by ref to every CreatePlate call, so all plates share one
        /// counter into RewardPlatePositions and their order matters. The order is intel, SC, HC,
        /// TC, XP.
        /// </summary>
        private void SetPVERewards(Zenmetor.ContractKiller3.Model.RewardRef reward, int missionIntel)
        {
            int platePosition = 0;

            if (missionIntel > 0)
                RewardPlateAnimated.CreatePlate(
                      ref platePosition
                    , RewardPlatePositions
                    , "GUI/Menu/Prefabs/IntelResultRewardPlate"
                    , missionIntel
                    );
            
            // An SC plate is shown when SC is positive, or when neither HC nor TC is paid, so a
            // reward of all zeros still shows an SC plate with 0. For example, sc=0, hc=5 shows
            // only the HC and XP plates.
            bool noOtherCurrency = reward.hc == 0 && reward.tc == 0;

            if (reward.sc > 0 || noOtherCurrency)
                RewardPlateAnimated.CreatePlate(
                      ref platePosition
                    , RewardPlatePositions
                    , "GUI/Menu/Prefabs/SCResultRewardPlate"
                    , reward.sc
                    );
            
            if (reward.hc > 0)
                RewardPlateAnimated.CreatePlate(
                      ref platePosition
                    , RewardPlatePositions
                    , "GUI/Menu/Prefabs/HCResultRewardPlate"
                    , reward.hc
                    );
            
            if (reward.tc > 0)
                RewardPlateAnimated.CreatePlate(
                      ref platePosition
                    , RewardPlatePositions
                    , "GUI/Menu/Prefabs/TCResultRewardPlate"
                    , reward.tc
                    );

            // The XP plate is always added, even when the XP amount is 0.
            RewardPlateAnimated.CreatePlate(
                  ref platePosition
                , RewardPlatePositions
                , "GUI/Menu/Prefabs/XPResultRewardPlate"
                , reward.xp
                );
        }

        /// <summary>
        /// The TC plate shows the sum of the vault and supply parts of the third currency. The TC
        /// and VP plates are always added.
        /// </summary>
        private void SetPVPRewards(RewardData reward)
        {
            int platePosition = 0;

            RewardPlateAnimated.CreatePlate(
                  ref platePosition
                , RewardPlatePositions
                , "GUI/Menu/Prefabs/TCResultRewardPlate"
                , reward.ThirdCurrencyVault + reward.ThirdCurrencySupply
                );

            RewardPlateAnimated.CreatePlate(
                  ref platePosition
                , RewardPlatePositions
                , "GUI/Menu/Prefabs/VPResultRewardPlate"
                , reward.VictoryPoints
                );

            // A duel counts as an event duel when the player has a non-empty CurrentEventName;
            // only then is the AP plate added.
            bool isEventDuel = !String.IsNullOrEmpty(Env.play.rules.gameState.PlayerData.CurrentEventName);
            if (isEventDuel)
                RewardPlateAnimated.CreatePlate(
                      ref platePosition
                    , RewardPlatePositions
                    , "GUI/Menu/Prefabs/APResultRewardPlate"
                    , reward.AP
                    );
        }

        private void SetupButtons(bool win)
        {
            LeaveLabel.nonLocalizedText = win ? Strings.GetString("LID_CLAIM") : Strings.GetString("LID_LEAVE");
        }

        /// <summary>
        /// The instance is kept in _sound so OnNextTapped can stop and dispose it. The stinger key
        /// depends on the result. PauseSoundSystem is called with 0.5 for the music channel.
        /// </summary>
        private void PlaySoundStinger(bool win)
        {
            _sound = SoundManager.SoundManager.Instance.GetEffectInstance(RefUtils.GetString(Env.play.reference, win ? "sting_mission_success" : "sting_mission_failure"));
            _sound.Play();
            SoundManager.SoundManager.Instance.PauseSoundSystem(0.5f, SoundManager.AudioType.Music);
        }

        /// <summary>
        /// When enabled, the input is selected and restores its saved text, and the hint label
        /// shows only if that text is empty. The brag command sends mail only when there is text
        /// and the game state's BragData is not empty, and it saves the text only after sending.
        /// When disabled, _bragCmd is null and the input is hidden.
        /// </summary>
        private void SetupBragInput(bool bragEnabled)
        {
            if (bragEnabled)
            {
                BragInput.keyboardType = UIInput.KeyboardType.ASCIICapable;
                BragInput.onValidate = BragInputValidation;
                BragInput.gameObject.SetActive(true);

                BragInput.isSelected = true;
                BragInput.LoadValue();
                BragEnterMessageLabel.SetActive(String.IsNullOrEmpty(BragInput.value));

                _bragCmd = () => 
                {
                    if (!String.IsNullOrEmpty(BragInput.value) && !Env.play.rules.gameState.BragData.IsEmpty())
                    {
                        Env.play.SendDefenseBragMail(BragInput.value);
                        BragInput.SaveValue();
                    }
                };
            }
            else
            {
                BragInput.gameObject.SetActive(false);
                _bragCmd = null;
            }
        }

        /// <summary>
        /// Keystroke filter for the brag input. The character is uppercased, and single quote,
        /// double quote and backslash are refused. Otherwise anything from space through tilde is
        /// accepted. For example, 'a' returns 'A', while '"' and any non-ASCII character return
        /// '\0'.
        /// </summary>
        private char BragInputValidation(string text, int pos, char ch)
        {
            ch = char.ToUpper(ch);

            // Not sure if we need these three symbols escape on server side.
            // But basic set of symbols should suffice.
            if (ch == '\'' || ch == '"' || ch == '\\')
                return '\0';
            if (' ' <= ch && ch <= '~')
                return ch;
            return '\0';
        }

        public override void Show()
        {
            base.Show();
        }

        /// <summary>
        /// The brag command runs before the wait dialog and the flush. Inside the flush callback,
        /// the dialog is destroyed and the next callback invoked before the stinger is stopped and
        /// disposed. The null check keeps a second pass from touching a disposed instance.
        /// </summary>
        public void OnNextTapped()
        {
            _bragCmd.InvokeEvent();

            DialogWait.ShowModal();
            Env.netflow.FlushOperationsQueue(() =>
                                                 {
                                                     DialogWait.HideModal();
                                                     Destroy();

                                                     _onNextTapped.InvokeEvent();
                                                     if (_sound != null)
                                                     {
                                                       _sound.Stop();
                                                       _sound.Dispose();
                                                       _sound = null;
                                                     }
                                                 });
        }

        public void OnRestartTapped()
        {
        }

        /// <summary>
        /// Hides the hint text once the player focuses the brag input.
        /// </summary>
        public void OnBragInputSelect()
        {
            BragEnterMessageLabel.SetActive(false);
        }
    }
}
