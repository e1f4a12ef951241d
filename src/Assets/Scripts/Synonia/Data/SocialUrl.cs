/*
 * Opens links through Application.OpenURL: either the store address set in the Inspector or a URL
 * given by the caller.
 */
using UnityEngine;

namespace Assets.Scripts.Synonia.Data
{
    public class SocialUrl : MonoBehaviour
    {

        [SerializeField]
        private string _storeUrl;

        public void OpenStoreUrl()
        {
            Application.OpenURL(_storeUrl);
        }

        public void OpenUrl(string url)
        {
            Application.OpenURL(url);
        }
    }
}
