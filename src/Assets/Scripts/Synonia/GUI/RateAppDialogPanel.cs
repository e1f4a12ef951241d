/*
 * Each rate-dialog button stores the user's choice under the "Vote" PlayerPrefs key and saves at
 * once: 2 after opening the store page, 1 after opening a mail link, 3 for no.
 */
using Assets.Scripts.Synonia.Data;
using UnityEngine;

namespace Assets.Scripts.Synonia.GUI
{
    public class RateAppDialogPanel : MonoBehaviour
    {
        private const string Vote = "Vote";

        [SerializeField]
        string _email = "feedback@studio.example";

        void Start()
        {
        }

        public void YesClick()
        {
            FindObjectOfType<SocialUrl>().OpenStoreUrl();
            PlayerPrefs.SetInt(Vote, 2);
            PlayerPrefs.Save();
        }

        public void SendFeedbackClick()
        {
            Application.OpenURL("mailto:" + _email);
            PlayerPrefs.SetInt(Vote, 1);
            PlayerPrefs.Save();
        }

        public void NoClick()
        {
            PlayerPrefs.SetInt(Vote, 3);
            PlayerPrefs.Save();
        }
    }



}
