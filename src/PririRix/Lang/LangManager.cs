/*
 * Serves localized texts. Instance creates a LangManager on a new GameObject at first use, and Get
 * loads the text table on its first call into a static dictionary shared by every instance. Each
 * key maps to a two-element array indexed by LangCode, so the enum order must match the file's
 * column order. SetLang switches that index and raises OnChangeLanguage so listeners can refresh.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PririRix.Lang
{
    public enum LangCode
    {
        English,
        Russian
    }

    /// <summary>
    /// The game's texts in English and Russian, read from Texts.tsv (key, English, Russian on each
    /// line, separated by tabs). Get throws for a key that does not exist.
    /// </summary>
    public class LangManager : MonoBehaviour
    {
        private static LangManager instance;
        private static Dictionary<string, string[]> texts;

        public static LangManager Instance
        {
            get
            {
                if (instance == null)
                    instance = new GameObject("LangManager").AddComponent<LangManager>();
                return instance;
            }
        }

        public static bool IsNull
        {
            get { return instance == null; }
        }

        public event Action<LangManager> OnChangeLanguage;

        private LangCode lang = LangCode.English;

        public string Get(string key)
        {
            if (texts == null)
                texts = LoadTexts();
            return texts[key][(int)lang];
        }

        public void SetLang(LangCode langCode)
        {
            lang = langCode;
            OnChangeLanguage?.Invoke(this);
        }

        private static Dictionary<string, string[]> LoadTexts()
        {
            var result = new Dictionary<string, string[]>();
            foreach (var line in net.priririx.lines2k.Helpers.ReadResourceLines("Texts.tsv"))
            {
                var columns = line.Split('\t');
                // Lines without exactly three columns are skipped, and a repeated key keeps its
                // last line.
                if (columns.Length == 3)
                    result[columns[0]] = new[] { columns[1].Replace("\\n", "\n"), columns[2].Replace("\\n", "\n") };
            }
            return result;
        }
    }
}
