/*
 * Shows a titled dialog whose message scrolls inside a scroll view, with one OK button. Create
 * fits the message's BoxCollider to the label's size so the whole text area receives drag input,
 * then marks the panel's widgets static and refreshes it.
 */
using System;
using UnityEngine;

using Colors = Zenmetor.ContractKiller3.Base.Colors;

namespace Zenmetor.ContractKiller3
{
    public class ScrollableDialog : ModalDialogContent
    {
        private const string RESOURCE_PATH = "GUI/Common/Prefabs/ScrollableDialog";

        public LabelLocalization Title;
        public LabelLocalization Message;
        public UIScrollView     ScrollView;

        [HideInInspector]
        public Action OnOk;

        /// <summary>
        /// Opts this dialog out of the base dialog's scale animation.
        /// </summary>
        public override bool IsScaleAnimationEnabled()
        {
            return false;
        }

        public static ScrollableDialog Create(string title, string message, Action onOk)
        {
            var menu = ModalDialog.CreateFrom(RESOURCE_PATH) as ScrollableDialog;
            menu.Title.nonLocalizedText = title;
            menu.Message.nonLocalizedText = message;

            var label = menu.Message.GetComponent<UILabel>();
            var boxCollider = menu.Message.GetComponent<BoxCollider>();
            // The collider matches the label's width and height, and its centre y is set to minus
            // half the height. For a label 300 high the centre is at -150, so the collider spans y
            // from -300 to 0 and extends downward from the label's origin.
            boxCollider.size = new Vector3(label.width, label.height);
            Vector3 v = boxCollider.center;
            v.y = -(label.height / 2f);
            boxCollider.center = v;

            menu.ScrollView.panel.widgetsAreStatic = true;
            menu.ScrollView.panel.Refresh();

            menu.OnOk = onOk;
            menu.Init();
            return menu;
        }

        /// <summary>
        /// The OK callback runs before the dialog is destroyed.
        /// </summary>
        public void OnOKTapped()
        {
            OnOk.InvokeEvent();
            Destroy();
        }
    }
}
