/*
 * Opens an OK dialog with the localized PVP-complete caption and body. The step completes once its
 * close callback runs.
 */
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
    public class TutorialStep_WaitForDialog : TutorialStep
    {
        private bool _dialogClosed;

        public TutorialStep_WaitForDialog()
        {
        }

        protected override void OnStart()
        {
            // The flag is cleared before the dialog is created, so only closing this dialog
            // completes the step.
            _dialogClosed = false;
            StandardDialog.CreateOK(Strings.GetString("LID_TM_PVP_COMPLETE_CAPTION"), Strings.GetString("LID_TM_PVP_COMPLETE_BODY"), OnDialogClosed);
        }

        protected override void OnFinish()
        {
        }

        protected override bool IsComplete()
        {
            return _dialogClosed;
        }

        private void OnDialogClosed()
        {
            _dialogClosed = true;
        }
    }
}
