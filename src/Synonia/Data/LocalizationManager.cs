/*
 * Switches the UI between English and Russian through LangManager. It rewrites every Text and
 * TextMeshProUGUI whose object name contains "SText" or "SBText". Awake collects those components,
 * subscribes to LangManager's change event and applies the saved language. On first run it picks
 * Russian when the system language is Russian and English otherwise. Each language change rebuilds
 * the marked texts from keys taken from their object names.
 */
using PririRix.Lang;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// For contains and change smart text in prefab.
/// </summary>

namespace Synonia.Data
{
    public class LocalizationManager : MonoBehaviour
    {
        private LangManager langManager;

        [SerializeField]
        private Text[] _textGameObjects;

		[SerializeField]
		private TMPro.TextMeshProUGUI[] _textMeshGameObjects;

		/// <summary>
		/// These are the name markers. The key is the object name with the marker and all spaces
		/// removed, so "SText Play" gives "Play". "SBText" texts are also upper-cased.
		/// </summary>
		private readonly string _smartText = "SText";
        private readonly string _smartBigText = "SBText";

        private readonly string _russianLanguage = "ru";
        private readonly string _englishLanguage = "en";
        private readonly string _language = "Language";

        private void Awake()
        {
            // Resources.FindObjectsOfTypeAll also returns inactive objects and loaded assets such
            // as prefabs, not only active scene objects. The Text list is filtered here; the
            // TextMeshPro list is filtered by name on each refresh.
            _textGameObjects = Resources.FindObjectsOfTypeAll<Text>();

            // Search smart text game objects.
            _textGameObjects = _textGameObjects.ToList().
                Where(text => text.name.Contains(_smartText)
                || text.name.Contains(_smartBigText)).ToArray();

			_textMeshGameObjects = Resources.FindObjectsOfTypeAll<TMPro.TextMeshProUGUI>();

			langManager = LangManager.Instance;
            langManager.OnChangeLanguage += OnChangingLanguage;

            // "null" is the default for a missing key, so an unset preference leads to the
            // system-language choice.
            if (PlayerPrefs.GetString(_language, "null").Equals("null"))
            {
                SetLanguage(Application.systemLanguage == SystemLanguage.Russian ? _russianLanguage : _englishLanguage);
            }
            else
            {
                SetLanguage(PlayerPrefs.GetString(_language, _englishLanguage));
            }
        }

        /// <summary>
        /// A stored English value, or no stored value, switches to Russian; any other value
        /// switches to English.
        /// </summary>
        public void OnChangeLanguage()
        {
            if (PlayerPrefs.GetString(_language, _englishLanguage).Equals(_englishLanguage))
            {
                SetLanguage(_russianLanguage);
            }
            else
            {
                SetLanguage(_englishLanguage);
            }
        }

        private void SetLanguage(string language)
        {
            // Any code other than "en" maps to Russian. The chosen code is saved after LangManager
            // has been switched.
            LangCode langCode = language.Equals(_englishLanguage) ? LangCode.English : LangCode.Russian;

            langManager.SetLang(langCode);
            PlayerPrefs.SetString(_language, language);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Null entries are skipped. A key that LangManager.Get rejects with an exception leaves
        /// that text unchanged and logs a warning.
        /// </summary>
        private void OnChangingLanguage(LangManager lang)
        {
            foreach (Text text in _textGameObjects)
            {
                if (text == null)
                {
                    continue;
                }

                string key = text.gameObject.name.Replace(
                        text.gameObject.name.Contains(_smartBigText) ? _smartBigText : _smartText,
                        string.Empty);

                key = key.Replace(" ", string.Empty);

                // A missing key, on a Text or a TextMeshPro text, only logs a warning.
                try
                {
                    text.text = text.gameObject.name.Contains(_smartBigText) ? langManager.Get(key).ToUpper() : langManager.Get(key);
                }
                catch (Exception)
                {
                    Debug.LogWarning(key + " don't found");
                }
            }

			foreach (TMPro.TextMeshProUGUI textMesh in _textMeshGameObjects)
			{
				if (textMesh != null && (textMesh.gameObject.name.Contains(_smartBigText) || textMesh.gameObject.name.Contains(_smartText)))
				{
					string key = textMesh.gameObject.name.Replace(
						textMesh.gameObject.name.Contains(_smartBigText) ? _smartBigText : _smartText,
						string.Empty);

					key = key.Replace(" ", string.Empty);

					try
					{
						textMesh.text = textMesh.gameObject.name.Contains(_smartBigText) ? langManager.Get(key).ToUpper() : langManager.Get(key);
					}
					catch (Exception)
					{
						Debug.LogWarning(key + " don't found");
					}
				}
			}
		}

		/// <summary>
		/// Passes the key straight to LangManager.Get, without the warning fallback used for the
		/// texts.
		/// </summary>
		public string GetString(string key)
		{
			return langManager.Get(key);
		}
    }
}
