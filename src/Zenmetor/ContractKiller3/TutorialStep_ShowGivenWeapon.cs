/*
 * Shows a WeaponGivenDialog for the weapon id given to the constructor. The step completes once
 * that dialog's accept event fires.
 */
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// This step parametrized with weapon ID shows dialog with weapon image and title.
    /// </summary>
    public class TutorialStep_ShowGivenWeapon : TutorialStep
    {
        private readonly string _weaponId;
        private bool _acceptPressed;

        public TutorialStep_ShowGivenWeapon(string weaponId)
        {
            _weaponId = weaponId;
        }

        protected override void OnStart()
        {
            var dialog = WeaponGivenDialog.Create(_weaponId);
            // The flag is cleared before the handler is attached, so only an accept on this dialog
            // completes the step. OnFinish does not detach the handler.
            _acceptPressed = false;
            dialog.OnAccept += AcceptPressed;
        }

        protected override void OnFinish()
        {
        }

        protected override bool IsComplete()
        {
            return _acceptPressed;
        }

        private void AcceptPressed()
        {
            _acceptPressed = true;
        }
    }
}
