/*
 * Binds the settings screen's selectors to one shared GameSettingsData object. Init must run
 * first: it stores the object and sets each selector's starting index, with true mapped to 1 and
 * false to 0. Each selection handler changes one field of that same object and pushes the whole
 * object through Env.play.SetGameSettings.
 */
using Zenmetor.ContractKiller3.Game.Server;


namespace Zenmetor.ContractKiller3
{
    public class SettingsSelectors : ModalDialogContent
    {
        public UISelector Sound;
        public UISelector Music;
        public UISelector Sensitivity;
        public UISelector Notifications;

        private GameSettingsData _settings;

        public void Init(GameSettingsData settings)
        {
            _settings = settings;
            Sound.Init(_settings.SoundsEnabled ? 1 : 0, OnSoundSelected);
            Music.Init(_settings.MusicEnabled ? 1 : 0, OnMusicSelected);
            // Sensitivity uses the stored level directly as the selector index, unlike the on/off
            // selectors.
            Sensitivity.Init(_settings.SensivityLevel, OnSensitivitySelected);

            // The Notifications selector is optional; when it is unassigned, it is left
            // uninitialised.
            if (Notifications != null)
                Notifications.Init(_settings.NotificationsEnabled ? 1 : 0, OnNotificationsSelected);
        }

        public void OnSoundSelected(int val)
        {
            _settings.SoundsEnabled = val == 1;
            Env.play.SetGameSettings(_settings);
        }

        public void OnMusicSelected(int val)
        {
            _settings.MusicEnabled = val == 1;
            Env.play.SetGameSettings(_settings);
        }

        public void OnSensitivitySelected(int val)
        {
            _settings.SensivityLevel = val;
            Env.play.SetGameSettings(_settings);
        }

        /// <summary>
        /// Turning notifications on also sets the global anyNotificationsEnabled flag if it is off.
        /// Turning them off leaves that global flag unchanged.
        /// </summary>
        public void OnNotificationsSelected(int val)
        {
            _settings.NotificationsEnabled = val == 1;
            if (_settings.NotificationsEnabled && !Env.notifications.anyNotificationsEnabled)
            {
                Env.notifications.anyNotificationsEnabled = true;
            }
            Env.play.SetGameSettings(_settings);
        }
    }
}
