/*
 * Checks switching between English and Russian from settings, the choice surviving a relaunch, the
 * first-launch language taken from the system, and the text table. Screens are compared through
 * host.Screen(), so every visible label must follow the language. Static settings such as
 * Application.systemLanguage are put back in finally blocks, so other tests start in English.
 */
using PririRix.Lang;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class LanguageTests
    {
        [Fact]
        public void LanguageButtonSwitchesEveryTextAndTheChoiceSurvivesARestart()
        {
            var prefs = Play.SavedGame("2 4 / 8 2", "m5x5", ("IsFinishedGame", 1));
            var host = Play.Launch(prefs);
            host.Run("tap MenuSettings");
            Assert.Contains("[Settings] SETTINGS | Sound | Music | English | Sign in", host.Screen());

            // The button toggles between the two languages, so a second tap after the relaunch
            // returns to English.
            host.Run("tap Language");
            Assert.Contains("[Settings] НАСТРОЙКИ | Звук | Музыка | Русский | Войти", host.Screen());
            Assert.Contains("[Menu] ЛИНИИ 2K", host.Screen());
            host.Quit();

            // Relaunching with the same prefs must keep Russian.
            host = Play.Launch(prefs);
            Assert.Contains("[Menu] ЛИНИИ 2K", host.Screen());
            host.Run("tap MenuSettings");
            host.Run("tap Language");
            Assert.Contains("[Settings] SETTINGS", host.Screen());
        }

        [Fact]
        public void AMissingKeyLeavesTheOtherTextMeshProTextsTranslated()
        {
            var host = Play.Launch(Play.SavedGame("2 4 / 8 2", "m5x5", ("IsFinishedGame", 1)));
            // The names follow the form SText plus a key; the first key does not exist and the
            // second does.
            var missing = new GameObject("SText NoSuchKey").AddComponent<TMPro.TextMeshProUGUI>();
            var known = new GameObject("SText NewWord").AddComponent<TMPro.TextMeshProUGUI>();
            // As the scene's own smart-named TextMeshPro texts would be collected.
            typeof(Synonia.Data.LocalizationManager).GetField("_textMeshGameObjects", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(host.Scene.Localization, new[] { missing, known });
            host.Run("tap MenuSettings");
            host.Run("tap Language");
            // Get throws for an unknown key, so the known text being updated shows that the
            // missing key did not stop the pass.
            Assert.Equal(LangManager.Instance.Get("NewWord"), known.text);
            Assert.Contains("[Settings] НАСТРОЙКИ", host.Screen());
        }

        [Fact]
        public void FirstLaunchFollowsTheSystemLanguage()
        {
            // Set before launch so the first-run language is taken from it.
            Application.systemLanguage = SystemLanguage.Russian;
            try
            {
                var host = Play.Launch();
                host.Run("wait 1");
                Assert.Contains("Соедините две двойки", host.Screen());
            }
            finally
            {
                Application.systemLanguage = SystemLanguage.English;
            }
        }

        [Fact]
        public void UnknownKeyThrowsAndEveryKeyHasBothLanguages()
        {
            Play.Launch();
            // An unknown key throws instead of returning a fallback.
            Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => LangManager.Instance.Get("NoSuchKey"));
            // Each row of the text table must split into exactly three tab-separated fields. The
            // path is resolved from the test's working folder.
            foreach (var line in System.IO.File.ReadAllLines("../../../../src/PririRix/Lang/Texts.tsv"))
                Assert.Equal(3, line.Split('\t').Length);
        }
    }
}
