/*
 * Builds generic modal dialogs with a title, a message and one of three button sets: OK, OK/Cancel
 * or Yes/No. Create loads the prefab, hides all button groups and calls Init. Every variant calls
 * Create and then sets its callbacks and shows its own group, so the group is chosen after Init
 * has already run. Each tap handler invokes its callback, then destroys the dialog.
 */
using System;

using Zenmetor.Localization;
using Colors = Zenmetor.ContractKiller3.Base.Colors;

namespace Zenmetor.ContractKiller3
{
    using UnityEngine;

    public class StandardDialog : ModalDialogContent
    {
        private const string RESOURCE_PATH = "GUI/Common/Prefabs/StandardDialog";

        public LabelLocalization Title;
        public LabelLocalization Message;
        public GameObject OkGroup;
        public GameObject OkCancelGroup;
        public GameObject YesNoGroup;

        [HideInInspector]
        public Action OnOk;

        [HideInInspector]
        public Action OnCancel;

        [HideInInspector]
        public Action OnYes;

        [HideInInspector]
        public Action OnNo;

        /// <summary>
        /// Used directly, this gives a dialog with no button group visible.
        /// </summary>
        public static StandardDialog Create(string title, string message)
        {
            var menu = ModalDialog.CreateFrom(RESOURCE_PATH) as StandardDialog;
            menu.Title.nonLocalizedText = title;
            menu.Message.nonLocalizedText = message;
            menu.OkGroup.SetActive(false);
            menu.OkCancelGroup.SetActive(false);
            menu.YesNoGroup.SetActive(false);
            menu.Init();
            return menu;
        }

        /// <summary>
        /// Resets the OK button's label to the localized LID_OK, so a reused prefab always starts
        /// with the default text. CreateWithButton overrides this afterwards.
        /// </summary>
        public static StandardDialog CreateOK(string title, string message, Action onOk = null)
        {
            var menu = Create(title, message);
            menu.OnOk = onOk;
            menu.OkGroup.SetActive(true);
            menu.OkCancelGroup.SetActive(false);
            menu.YesNoGroup.SetActive(false);
            menu.OkGroup.GetComponentInChildren<LabelLocalization>().localizedText = new LocalizedString("LID_OK");
            return menu;
        }

        // Variant of CreateOK for cases when we need to make the "OK" button different from "OK"
        // (for example replace it with "LEARN MORE") 
        public static StandardDialog CreateWithButton(string title, string message, Action onButton, string buttonTextId)
        {
            // The button id is applied after CreateOK has set LID_OK, so it replaces that default;
            // the id is resolved as a localization key.
            var menu = CreateOK(title, message, onButton);
            menu.OkGroup.GetComponentInChildren<LabelLocalization>().localizedText = new LocalizedString(buttonTextId);
            return menu;
        }

        /// <summary>
        /// Both callbacks are stored; the OK/Cancel group is the only one shown.
        /// </summary>
        public static StandardDialog CreateOKCancel(string title, string message, Action onOk, Action onCancel)
        {
            var menu = Create(title, message);
            menu.OnOk = onOk;
            menu.OnCancel = onCancel;
            menu.OkGroup.SetActive(false);
            menu.OkCancelGroup.SetActive(true);
            menu.YesNoGroup.SetActive(false);
            return menu;
        }

        /// <summary>
        /// Shows only the Yes/No group with the given callbacks.
        /// </summary>
        public static StandardDialog CreateYesNo(string title, string message, Action onYes, Action onNo)
        {
            var menu = Create(title, message);
            menu.OnYes = onYes;
            menu.OnNo = onNo;
            menu.OkGroup.SetActive(false);
            menu.OkCancelGroup.SetActive(false);
            menu.YesNoGroup.SetActive(true);
            return menu;
        }

        // Variant of CreateYesNo for cases when we need to make the labels of the buttons different from "YES/NO"
        // (for example replace it with "SUBMIT PURCHASE/CANCEL") 

        public static StandardDialog CreateTwoButton(string title, string message, Action onYes, Action onNo, string yesButtonText, string noButtonText)
        {
            // The button texts are written straight into each button's UILabel, so they are not
            // localized here. A button whose child named ButtonYes or ButtonNo is not found keeps
            // its prefab text.
            var menu = Create(title, message);
            menu.OnYes = onYes;
            menu.OnNo = onNo;
            menu.OkGroup.SetActive(false);
            menu.OkCancelGroup.SetActive(false);
            menu.YesNoGroup.SetActive(true);

            // Replacing YES button with custom text
            Transform YesButton = menu.YesNoGroup.transform.Find("ButtonYes");
            if (YesButton != null)
            {
                YesButton.GetComponentInChildren<UILabel>().text = yesButtonText;
            }

            // Replacing NO button with custom text
            Transform NoButton = menu.YesNoGroup.transform.Find("ButtonNo");
            if (NoButton != null)
            {
                NoButton.GetComponentInChildren<UILabel>().text = noButtonText;
            }
            
            return menu;
        }

        // === handlers ===========================================
        public void OnYesTapped()
        {
            // The callback runs before Destroy.
            OnYes.InvokeEvent();
            Destroy();
        }
        public void OnNoTapped()
        {
            OnNo.InvokeEvent();
            Destroy();
        }
        public void OnOKTapped()
        {
            OnOk.InvokeEvent();
            Destroy();
        }
        public void OnCancelTapped()
        {
            OnCancel.InvokeEvent();
            Destroy();
        }
    }
}
