/*
 * Sets up a shared message popup. It writes the message, rebinds the listeners on its three
 * buttons to the given callbacks, and shows either the single confirm button or the yes/no pair.
 * Callers set it up this way before asking the UIController to animate it in.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace net.priririx.lines2k.UI
{
    public class UIMessagePopup : UIPopup
    {
        public enum MessageType
        {
            OneBtn,
            TwoBtn
        }

        [SerializeField] private Text messageLabel;
        [SerializeField] private Button yesButton;
        [SerializeField] private Button noButton;
        [SerializeField] private Button oneYesButton;

        /// <summary>
        /// Each call first removes the old listeners, so callbacks from an earlier message never
        /// fire again. A null action leaves its button with no listener. The yes action is bound to
        /// both yesButton and oneYesButton, so it fires in either layout. In OneBtn mode,
        /// clickNoAction ends up on the hidden noButton.
        /// </summary>
        public void SetValues(MessageType type, string message, Action clickYesAction = null,
            Action clickNoAction = null)
        {
            messageLabel.text = message;
            yesButton.onClick.RemoveAllListeners();
            if (clickYesAction != null)
            {
                yesButton.onClick.AddListener(() => { clickYesAction(); });
            }

            oneYesButton.onClick.RemoveAllListeners();
            if (clickYesAction != null)
            {
                oneYesButton.onClick.AddListener(() => { clickYesAction(); });
            }

            noButton.onClick.RemoveAllListeners();
            if (clickNoAction != null)
            {
                noButton.onClick.AddListener(() => { clickNoAction(); });
            }

            // Any value other than the two listed leaves button visibility as it was.
            switch (type)
            {
                case MessageType.OneBtn:
                    yesButton.gameObject.SetActive(false);
                    noButton.gameObject.SetActive(false);
                    oneYesButton.gameObject.SetActive(true);
                    break;
                case MessageType.TwoBtn:
                    yesButton.gameObject.SetActive(true);
                    noButton.gameObject.SetActive(true);
                    oneYesButton.gameObject.SetActive(false);
                    break;
            }
        }
    }
}
