/*
 * Builds the windows and popups that UIController opens, hands them and the fade backgrounds to
 * UI, and wires the developer tools panel. Popup<T> makes each titled window under Canvas with a
 * CanvasGroup, and each Build method returns its controller so BuildPopups can store it on UI
 * under its field name. Several builders read values other builders set: developer from BuildMenu,
 * topStarIcon from BuildHud and Grid from BuildGameplay, so this must run after them.
 * BuildPowerUpPanel is shared with the HUD.
 */
using Assets.Scripts.Synonia.Grid;
using net.priririx.lines2k;
using net.priririx.lines2k.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    public partial class Scene
    {
        /// <summary>
        /// UIController's windows and popups, each inactive until its show code opens it, with the
        /// dimmed backgrounds behind them. The later lie over the earlier, in the order in which the
        /// back key closes them.
        /// </summary>
        private void BuildPopups()
        {
            // UI gets the GridMatch from the main board's object, the same instance BuildGrid gave
            // to that board's grid and input.
            Set(UI, "grid", Grid);
            Set(UI, "gameManager", Game);
            Set(UI, "gridMatch", Grid.GetComponent<GridMatch>());
            Set(UI, "sound", Sound);
            // Six fade images, each named after the UI field it fills and created before any
            // popup. The popups come later as Canvas children, so they lie over the fades.
            foreach (var fade in new[] { "bgFade", "bgFadeRateUs", "bgFadeWindowPopup", "bgFadeWelcomeBackPopup", "bgFadeReachedStarPopup", "bgFadeShopStarsPopup" })
                Set(UI, fade, Ui<Image>(fade, Canvas, false));

            // Each call builds a popup and returns its controller, which UI receives under the
            // field named on the left.
            Set(UI, "pause", BuildPause());
            Set(UI, "settings", BuildSettings());
            Set(UI, "gameOver", BuildGameOver());
            Set(UI, "skins", BuildSkinShop());
            Set(UI, "noMoreMoves", BuildNoMoreMoves());
            Set(UI, "gift", BuildGift());
            Set(UI, "dailyQuest", BuildDailyQuest());
            Set(UI, "missions", BuildMissions());

            // The revive popup's video button calls UI.ReviveGame, while its close button calls
            // the popup's own handler.
            var revive = Popup<UIRevive>("Revive");
            Set(revive, "gameManager", Game);
            Btn("ReviveVideo", revive.gameObject, UI.ReviveGame);
            Btn("ReviveClose", revive.gameObject, revive.OnCloseButtonClicked);
            Set(UI, "revive", revive);

            var rateUs = Popup<UIRateUs>("RateUs");
            Set(rateUs, "uiController", UI);
            Set(rateUs, "socialUrl", SocialUrl);
            Btn("Rate", rateUs.gameObject, rateUs.ClickRate);
            Btn("RateLater", rateUs.gameObject, rateUs.ClickLater);
            Set(UI, "rateUs", rateUs);

            var welcomeBack = Popup<UIPopup>("WelcomeBack");
            Btn("WelcomeContinue", welcomeBack.gameObject, UI.ClickWelcomeBackContinue);
            Btn("WelcomeNewGame", welcomeBack.gameObject, UI.ClickWelcomeBackStartNewGame);
            Set(UI, "welcomeBackPopup", welcomeBack);

            var reachedStar = Popup<UIReachedStar>("ReachedStar");
            Set(reachedStar, "uiController", UI);
            Set(reachedStar, "skins", Skins);
            // The reached-star popup shows a tile copied from the item prefab.
            Set(reachedStar, "gridItem", TileIn(reachedStar.gameObject));
            Btn("ReachedStarContinue", reachedStar.gameObject, reachedStar.ClickContinue);
            Set(UI, "reachedStarPopup", reachedStar);

            // Built after the other popups, so the star shop lies over them and can open on top of
            // the HUD.
            Set(UI, "shopStarsPopup", BuildShopStars());

            // The message popup has no title label. Its three buttons get no click action here, so
            // they do nothing until the popup's own code gives them one.
            var message = Popup<UIMessagePopup>("Message", false);
            Set(message, "messageLabel", Label("MessageText", message.gameObject));
            Set(message, "yesButton", Btn("MessageYes", message.gameObject, null));
            Set(message, "noButton", Btn("MessageNo", message.gameObject, null));
            Set(message, "oneYesButton", Btn("MessageOk", message.gameObject, null));
            Set(UI, "messagePopupWindow", message);

            // The tools panel is a Rect under Canvas with the false flag, handed to the developer
            // panel created in BuildMenu. Each button calls one developer handler.
            var devPanel = Rect("DeveloperTools", Canvas, false);
            Set(developer, "developerPanel", devPanel);
            Set(developer, "grid", Grid);
            Btn("DevClose", devPanel.gameObject, developer.ClickHideDeveloperPanel);
            Btn("DevResetGift", devPanel.gameObject, developer.ClickResetGift);
            Btn("DevLetters", devPanel.gameObject, developer.ClickRaiseSpawnLetters);
            Btn("DevNewWord", devPanel.gameObject, developer.ClickGenerateNewWord);
            Btn("DevStars", devPanel.gameObject, developer.ClickRaiseSpawnCoins);
            Btn("DevDoubleDots", devPanel.gameObject, developer.ClickDoublesDots);
            Btn("DevUnlockAll", devPanel.gameObject, developer.UnlockAllPurchases);
        }

        /// <summary>
        /// A popup object with its title; "SBText name" is translated by LocalizationManager.
        /// </summary>
        private T Popup<T>(string name, bool withTitle = true) where T : UIPopup
        {
            // Builds a T on a new Canvas child named name, with the false flag.
            var popup = Ui<T>(name, Canvas, false);
            // Each popup gets a CanvasGroup on its root.
            popup.gameObject.AddComponent<CanvasGroup>();
            // With the name "Settings" the title label is "SBText Settings". Message and Missions
            // pass false and get no title.
            if (withTitle)
                Label("SBText " + name, popup.gameObject);
            return popup;
        }

        private UIGridItem TileIn(GameObject parent)
        {
            // Copies uiItemPrefab, a field of this class, for a popup that shows a single tile.
            var tile = Object.Instantiate(uiItemPrefab);
            // Passing false keeps the copy's local position, rotation and scale instead of holding
            // its world placement, so the tile lays out relative to the popup.
            tile.transform.SetParent(parent.transform, false);
            return tile;
        }

        private UIPopup BuildPause()
        {
            var pause = Popup<UIPause>("Pause");
            var removeAds = Btn("PauseRemoveAds", pause.gameObject, pause.BuyRemoveAds);
            Btn("PauseResume", pause.gameObject, UI.ChangeToPrevState);
            Btn("PauseHome", pause.gameObject, pause.ClickHomeButton);
            Btn("PauseSettings", pause.gameObject, pause.ClickSettingsButton);
            var skins = Btn("PauseSkins", pause.gameObject, pause.ClickSkinStoreButton);
            Set(pause, "stikerNewSkins", Ui<Image>("NewSkinSticker", skins.gameObject));
            Set(pause, "uiController", UI);
            Set(pause, "game", Game);
            Set(pause, "soundManager", Sound);
            Set(pause, "purchaser", Purchaser);
            Set(pause, "isNoAdsButton", removeAds);
            // The pause popup's price label uses the same product id as the menu's remove-ads
            // button, so both show the same product's price.
            Set(pause, "isNoAdsPriceText", Price("PauseRemoveAdsPrice", removeAds.gameObject, "com.norsano.twodots.removeads"));
            return pause;
        }

        private UISettings BuildSettings()
        {
            var settings = Popup<UISettings>("Settings");
            var go = settings.gameObject;
            var sound = Btn("Sound", go, Sound.ClickSoundButton);
            Label("SText Sound", sound.gameObject);
            var music = Btn("Music", go, Sound.ClickMusicButton);
            Label("SText Music", music.gameObject);
            // The lambda reads Localization at click time and ignores any return value of
            // OnChangeLanguage.
            var language = Btn("Language", go, () => Localization.OnChangeLanguage());
            Label("SText Language", language.gameObject);
            var signIn = Btn("SignIn", go, settings.ClickGPGSign);
            Btn("SettingsLeaderboards", go, settings.ShowLeaderboard);
            Btn("SettingsAchievements", go, settings.ShowAchievements);
            var removeAds = Btn("SettingsRemoveAds", go, settings.BuyRemoveAds);
            var restore = Btn("Restore", go, settings.RestorePurchases);
            Btn("Terms", go, settings.TermsOfUse);
            Btn("Privacy", go, settings.PrivacyPolicy);
            Btn("SettingsClose", go, UI.ChangeToPrevState);

            Set(settings, "uiContoller", UI);
            Set(settings, "purchaser", Purchaser);
            Set(settings, "soundManager", Sound);
            Set(settings, "soundButtonImage", sound.image);
            Set(settings, "soundOnSprite", Blank("SoundOn"));
            Set(settings, "soundOffSprite", Blank("SoundOff"));
            Set(settings, "musicButtonImage", music.image);
            Set(settings, "musicOnSprite", Blank("MusicOn"));
            Set(settings, "musicOffSprite", Blank("MusicOff"));
            Set(settings, "isNoAdsButton", removeAds);
            Set(settings, "isNoAdsText", Label("SText RemoveAds", removeAds.gameObject));
            Set(settings, "activeColorIsNoAds", (Color32)Color.white);
            Set(settings, "disableColorIsNoAds", (Color32)Color.grey);
            Set(settings, "activeColorRestorePurchases", (Color32)Color.white);
            Set(settings, "disableColorRestorePurchases", (Color32)Color.grey);
            Set(settings, "restorePurchasesButton", restore);
            Set(settings, "gpgBtn", signIn);
            Set(settings, "gpgText", Label("SignInText", signIn.gameObject));
            Set(settings, "gpgIcon", Ui<Image>("SignInIcon", signIn.gameObject));
            Set(settings, "gpgActiveIcon", Blank("SignInIcon"));
            Set(settings, "gpgDeactiveIcon", Blank("SignOutIcon"));
            return settings;
        }

        private UIGameOver BuildGameOver()
        {
            var gameOver = Popup<UIGameOver>("GameOver");
            var go = gameOver.gameObject;
            Label("SText Score", go);
            var score = Label("GameOverScore", go);
            var video = Btn("GameOverVideo", go, gameOver.ClickShowRwdAd);
            var store = Btn("GameOverStore", go, UI.ChangeStateToShop);
            var home = Btn("GameOverHome", go, gameOver.ClickHome);
            Btn("GameOverRestart", go, gameOver.ClickRestartGame);
            Btn("Share", go, UI.SocialShare);
            var screenshot = Btn("Screenshot", go, gameOver.ShowFullScreenshot);
            // The full screenshot is a button with the false flag whose click hides it. The small
            // Screenshot button shows it, and its image becomes the popup's screenshotImage.
            var full = Btn("FullScreenshot", go, gameOver.HideFullScreenshot, false);
            Label("SText LastTile", go);
            var last = Rect("LastTile", go);
            Label("SText BestTile", go);
            var best = Rect("BestTile", go);

            Set(gameOver, "uiController", UI);
            Set(gameOver, "game", Game);
            Set(gameOver, "currentScore", score);
            Set(gameOver, "currentStars", Label("GameOverStars", go, "", false));
            Set(gameOver, "screenshotImage", screenshot.image);
            Set(gameOver, "rwdAddStarsBtn", video);
            Set(gameOver, "rwdStarsIcon", Ui<Image>("VideoStarsIcon", video.gameObject));
            Set(gameOver, "storeBtn", store);
            Set(gameOver, "storeBtnRectTr", store.GetComponent<RectTransform>());
            Set(gameOver, "gameSkins", Skins);
            Set(gameOver, "rootLastNum", last);
            Set(gameOver, "rootBestNum", best);
            Set(gameOver, "homeRectTr", home.GetComponent<RectTransform>());
            Set(gameOver, "fullScreenshotRect", full.image);
            Set(gameOver, "fullScreenshotImage", Ui<Image>("FullScreenshotImage", full.gameObject));
            return gameOver;
        }

        /// <summary>
        /// The skin shop builds one cell per skin from the cell prefab; its buttons call the
        /// handlers of their own cell.
        /// </summary>
        private UISkins BuildSkinShop()
        {
            // The skin shop fills Content at run time from the cell template below, one cell per
            // skin.
            var shop = Ui<UISkins>("Skins", Canvas, false);
            Label("SBText Skins", shop.gameObject);
            var content = UiObj("Content", shop.gameObject);
            Btn("SkinsClose", shop.gameObject, UI.ChangeToPrevState);

            // Template cell, made without a parent and turned into a prefab. The shop gets its
            // UISkinCell as cellTemplate and its Content transform as the parent.
            var cellObject = EngineHost.AsPrefab(UiObj("SkinCell", null));
            var cell = cellObject.AddComponent<UISkinCell>();
            // The three state buttons are bound to this template's own cell. Each copied cell
            // therefore calls its own handlers, as the summary states.
            var selected = Btn("SkinSelected", cellObject, cell.AlreadySelectedSkin);
            var use = Btn("SkinUse", cellObject, cell.SelectSkin);
            var buy = Btn("SkinBuy", cellObject, cell.BuySkin);
            var sticker = UiObj("NewSkinSticker", cellObject, false);
            Label("SText New", sticker);
            Set(cell, "title", Label("Title", cellObject));
            Set(cell, "background", Ui<Image>("Background", cellObject));
            Set(cell, "content", Rect("Preview", cellObject));
            Set(cell, "newStiker", sticker);
            Set(cell, "selected", selected.gameObject);
            Set(cell, "selectedText", Label("SelectedText", selected.gameObject));
            Set(cell, "useBtn", use.gameObject);
            Set(cell, "useText", Label("UseText", use.gameObject));
            Set(cell, "buyBtn", buy.gameObject);
            Set(cell, "cost", Label("Cost", buy.gameObject));

            Set(shop, "skins", Skins);
            Set(shop, "gameManager", Game);
            Set(shop, "uiController", UI);
            Set(shop, "purchaser", Purchaser);
            Set(shop, "soundManager", Sound);
            Set(shop, "cellTemplate", cell);
            Set(shop, "content", content.transform);
            return shop;
        }

        private UINoMoreMovesPopup BuildNoMoreMoves()
        {
            var popup = Popup<UINoMoreMovesPopup>("NoMoreMoves");
            var go = popup.gameObject;
            Btn("NoMovesNewGame", go, popup.ClickNewGame);
            var powerUps = UiObj("NoMovesPowerUps", go);
            // The "NoMoves" prefix keeps these button names apart from the HUD's, giving
            // NoMovesX2, NoMovesHammer and NoMovesShuffle. Their clicks go to the popup, not to
            // the panel.
            var panel = BuildPowerUpPanel(powerUps, "NoMoves", popup.ClickX2PowerUp, popup.ClickHammerPowerUp, popup.ClickShufflePowerUp);
            var undo = Btn("Undo", go, popup.ClickUndoStep);
            var undoTime = Rect("UndoTimePanel", go, false);

            Set(popup, "uiPowerUpPanel", panel);
            Set(popup, "gameManager", Game);
            Set(popup, "uiController", UI);
            Set(popup, "grid", Grid);
            Set(popup, "undoStepPanel", undo.GetComponent<RectTransform>());
            Set(popup, "undoCountStepText", Label("UndoCount", undo.gameObject));
            Set(popup, "undoRewardedGameObject", UiObj("UndoVideoIcon", undo.gameObject));
            Set(popup, "undoBGImage", undo.image);
            Set(popup, "undoTimePanel", undoTime);
            Set(popup, "undoTimeText", Label("UndoTime", undoTime.gameObject));
            return popup;
        }

        private UIGift BuildGift()
        {
            var gift = Popup<UIGift>("Gift");
            var go = gift.gameObject;
            // The gift has two stages, each with its own CanvasGroup: a closed gift whose button
            // opens it, and a rewarded view created with the false flag.
            var closed = UiObj("GiftClosed", go);
            var closedGroup = closed.AddComponent<CanvasGroup>();
            var open = Btn("OpenGift", closed, gift.ClickGetGift);
            var rewarded = UiObj("GiftRewarded", go, false);
            var rewardedGroup = rewarded.AddComponent<CanvasGroup>();
            Label("SText YouGot", rewarded);
            var boom = UiObj("GiftBoom", rewarded).AddComponent<ParticleSystem>();
            // Star template for the reward animation; it flies toward topStarIcon, so BuildHud
            // must already have set that field.
            var starPrefab = EngineHost.AsPrefab(UiObj("GiftStar", null));
            starPrefab.AddComponent<Image>();

            Set(gift, "game", Game);
            Set(gift, "sound", Sound);
            Set(gift, "gift", closedGroup);
            Set(gift, "giftIcon", open.GetComponent<RectTransform>());
            Set(gift, "rewarded", rewardedGroup);
            Set(gift, "boom", boom);
            Set(gift, "rewardedStars", Label("GiftStars", rewarded));
            Set(gift, "rwdBtn", Btn("GiftDouble", rewarded, gift.ClickRwd));
            Set(gift, "getBtn", Btn("GiftOk", rewarded, gift.ClickOk));
            Set(gift, "animStarGameObject", starPrefab);
            Set(gift, "topStarIcon", topStarIcon);
            return gift;
        }

        private UIDailyQuest BuildDailyQuest()
        {
            var quest = Popup<UIDailyQuest>("DailyQuest");
            var go = quest.gameObject;
            // Letter template with a Char label and a background, handed to the daily word popup
            // as template; lettersParent is where its copies go.
            var letterObject = EngineHost.AsPrefab(UiObj("Letter", null));
            var letter = letterObject.AddComponent<UILetter>();
            Set(letter, "letter", Label("Char", letterObject));
            Set(letter, "bg", Ui<Image>("Background", letterObject));

            var exist = Rect("WordPanel", go);
            // The no-word panel has the false flag; it holds the timer and the unlock-now panel
            // with its rewarded unlock button.
            var notAvailable = Rect("NoWordPanel", go, false);
            var unlockPanel = Rect("UnlockNowPanel", notAvailable.gameObject);
            Label("SText NextWordSoon", notAvailable.gameObject);
            Btn("DailyClose", go, UI.ChangeToPrevState);

            Set(quest, "template", letter);
            Set(quest, "lettersParent", UiObj("Letters", exist.gameObject).transform);
            Set(quest, "existWordPanel", exist);
            Set(quest, "getBtn", Btn("DailyGet", exist.gameObject, quest.GetReward));
            Set(quest, "boom", UiObj("DailyBoom", exist.gameObject, false).AddComponent<ParticleSystem>());
            Set(quest, "wordNotAvailablePanel", notAvailable);
            Set(quest, "timer", Label("DailyTimer", notAvailable.gameObject));
            Set(quest, "unlockNowForRwdBtn", Btn("DailyUnlockNow", unlockPanel.gameObject, quest.UnlockNow));
            Set(quest, "unlockNowPanel", unlockPanel);
            return quest;
        }

        private UIMissions BuildMissions()
        {
            // The missions window has no title label; its two titles are TextMeshPro texts inside
            // the content.
            var missions = Popup<UIMissions>("Missions", false);
            var go = missions.gameObject;
            var content = UiObj("MissionContent", go);
            var description = Label("MissionDescription", content);
            Set(missions, "sound", Sound);
            Set(missions, "activeContent", content);
            Set(missions, "windowTitle", Ui<TextMeshProUGUI>("MissionWindowTitle", content));
            Set(missions, "missionTitle", Ui<TextMeshProUGUI>("MissionTitle", content));
            Set(missions, "progressFillAmount", Ui<Image>("MissionProgressFill", content));
            Set(missions, "progressText", Label("MissionProgress", content));
            Set(missions, "description", description);
            Set(missions, "skipMissionButton", Btn("MissionSkip", content, missions.SkipMission));
            Set(missions, "getRewardButton", Btn("MissionGetReward", content, missions.GetReward));
            Set(missions, "boom", UiObj("MissionBoom", content).AddComponent<ParticleSystem>());
            Set(missions, "closeButton", Btn("MissionClose", content, UI.ChangeToPrevState));
            // The mission's tile copy is a child of the description label, not of the content.
            Set(missions, "gridItem", TileIn(description.gameObject));
            Set(missions, "skins", Skins);
            return missions;
        }

        private UIShopStars BuildShopStars()
        {
            var shop = Popup<UIShopStars>("ShopStars");
            var go = shop.gameObject;
            // The video button uses index 0, and the four store packs use 1 to 4.
            var video = Btn("StarsVideo", go, () => shop.ClickBuyStars(0));
            Label("SText StarsVideo", video.gameObject);
            string[] packs = { "smallcoinspack", "bigcoinspack", "largecoinspack", "hugecoinspack" };
            for (int i = 0; i < packs.Length; i++)
            {
                // A new id is declared each pass because a C# for loop shares one i across all
                // passes. A lambda capturing i would read 4 after the loop, while each id keeps
                // its own 1, 2, 3 or 4.
                int id = i + 1;
                var pack = Btn("StarsPack" + id, go, () => shop.ClickBuyStars(id));
                Label("SText StarsPack" + id, pack.gameObject);
                // Each pack's product id is the shared prefix plus its pack name, so pack 2 ends
                // in bigcoinspack.
                Price("StarsPack" + id + "Price", pack.gameObject, "com.norsano.twodots." + packs[i]);
            }
            // Closing runs UI's hide animation rather than ChangeToPrevState, as the star shop
            // opens from the HUD plus button through a matching show animation.
            Btn("ShopStarsClose", go, UI.AnimHideShopStarsPopup);
            Set(shop, "uiController", UI);
            Set(shop, "rwdBuyBtn", video);
            Set(shop, "purchaser", Purchaser);
            Set(shop, "rwdStarsIcon", Ui<Image>("VideoStarsIcon", video.gameObject));
            return shop;
        }
    }
}
