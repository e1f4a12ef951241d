/*
 * Builds the dialogs panel with one child per dialog field, a rate-app dialog with three buttons,
 * the more-games banner, the information panel with its block template and the skin preview card.
 * Child names come from the field names they fill, so each field and its object share a name apart
 * from the underscores and, for dialogs, the GameObject suffix. Game and Grid must already exist,
 * as the panel is given their objects.
 */
using Assets.Scripts.Synonia.GUI;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    public partial class Scene
    {
        /// <summary>
        /// The older GUI parts the scene still holds: the dialogs panel (kept inactive), the
        /// more-games banner, the information panel and the skin preview card.
        /// </summary>
        private void BuildLegacyGui()
        {
            var dialogs = UiObj("DialogsPanel", Canvas, false);
            var panel = dialogs.AddComponent<DialogsPanel>();
            // Thirteen dialog fields, each given its own child object of the same name apart from
            // the trim below.
            string[] names = { "_pauseDialoGameObject", "_restartDialogGameObject", "_shopDialogGameObject", "_randomSkinDialogGameObject",
                "_aboutDialogGameObject", "_moreGamesDialogGameObject", "_rateAppDialogGameObject", "_shareDialogGameObject",
                "_settingsDialogGameObject", "_gameOverDialogGameObject", "_vkDialogGameObject", "_menuDialogGameObject", "_achivmentsDialogGameObject" };
            GameObject rateDialog = null;
            foreach (var name in names)
            {
                // Trim removes the leading underscore and Replace the suffix, so
                // _rateAppDialogGameObject gives rateAppDialog.
                var dialog = UiObj(name.Trim('_').Replace("GameObject", string.Empty), dialogs, false);
                Set(panel, name, dialog);
                // The rate-app dialog is the only one that gets a component and buttons, so its
                // object is kept from the loop.
                if (name == "_rateAppDialogGameObject")
                    rateDialog = dialog;
            }
            Set(panel, "_backroundGameObject", Ui<Image>("Background", dialogs, false).gameObject);
            Set(panel, "_menuBackgroundGameObject", Ui<Image>("MenuBackground", dialogs, false).gameObject);
            Set(panel, "_gameManagerGameObject", Game.gameObject);
            Set(panel, "_gridAnimationGameObject", Grid.gameObject);
            // Needs the loop to have met _rateAppDialogGameObject. The three buttons call the
            // dialog's own handlers.
            var rateApp = rateDialog.AddComponent<RateAppDialogPanel>();
            Btn("RateAppYes", rateApp.gameObject, rateApp.YesClick);
            Btn("RateAppFeedback", rateApp.gameObject, rateApp.SendFeedbackClick);
            Btn("RateAppNo", rateApp.gameObject, rateApp.NoClick);
            Set(Game, "_dialogsPanelGameObject", dialogs);

            // The more-games panel waits 5 seconds before showing, and its banner starts under the
            // false flag with open and close buttons.
            var moreGames = UiObj("MoreGamesPanel", Canvas);
            Set(moreGames.AddComponent<MoreGamesPanel>(), "_timeToShow", 5f);
            var banner = Ui<SimpleMoreGameObject>("MoreGameBanner", moreGames, false);
            Set(banner, "_url", "https://play.google.com/store/apps/developer?id=Example+Studio");
            Label("SText MoreGames", banner.gameObject);
            Btn("MoreGameOpen", banner.gameObject, banner.OnClick);
            Btn("MoreGameClose", banner.gameObject, banner.Close);

            var information = UiObj("InformationPanel", Canvas).AddComponent<InformationPanel>();
            // A template block for the information panel, created without a parent and turned into
            // a prefab, with one text child.
            var block = EngineHost.AsPrefab(UiObj("InformationBlock", null));
            Label("InformationText", block);
            Set(information, "_infromationBlockGameObject", block);

            var card = UiObj("SkinPreview", Canvas, false).AddComponent<SimpleSkin>();
            // Only Trim is used here, so _2TextMeshRoundGameObject gives a label named
            // 2TextMeshRoundGameObject, the suffix kept.
            foreach (var name in new[] { "_titleGameObject", "_2TextMeshRoundGameObject", "_4TextMeshRoundGameObject", "_8TextMeshRoundGameObject" })
                Set(card, name, Label(name.Trim('_'), card.gameObject).gameObject);
            // The five image fields follow the same naming rule as the labels above.
            foreach (var name in new[] { "_backgroundGameObject", "_2RoundGameObject", "_4RoundGameObject", "_8RoundGameObject", "_backgroundImageGameObject" })
                Set(card, name, Ui<Image>(name.Trim('_'), card.gameObject).gameObject);
        }
    }
}
