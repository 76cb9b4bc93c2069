/*
 * Kill-all step for the first wave of mission two. It shows the HUD without covers, weapon switch
 * and consumables, displays the kill-all message and reports T2_WAVE1_KILLED when finishing.
 */
namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// This step corresponds to tutorial message Kill all enemies.
    /// </summary>
    public class TutorialStep_Mission02KillWave1 : TutorialStep_WaitForWaveKilled
    {
        public TutorialStep_Mission02KillWave1()
            : base("LID_TM_M05_KILL_ALL")
        {
        }

        protected override void OnStart()
        {
            // The base setup runs first, and the HUD changes below are applied after it.
            base.OnStart();
            ShowAll();
            HideCovers();
            HideWeaponSwitch();
            HideConsumables();
            hud.Message.Show(LocalizedText);
        }

        protected override void OnFinish()
        {
            Env.kontagent.tutorial.Process(TutorialAnalytics.Step.T2_WAVE1_KILLED);
            base.OnFinish();
        }
    }
}
