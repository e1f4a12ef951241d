/*
 * Builds the canvas HUD over the board, the startup sequence that slides its panels in, the main
 * menu with the game modes window, and the logo panel. Each builder creates UI objects under
 * Canvas and wires them into their controllers with Set, reading the Grid, Game, Skins, Sound, UI
 * and Purchaser members set elsewhere in the scene. BuildHud needs Grid built and gridAnimations
 * filled first, and it stores hudPowerUps and topStarIcon. BuildMenu stores developer. The popup
 * builders read topStarIcon and developer later, so they must run after these two.
 */
using System.Collections.Generic;
using Assets.Scripts.Synonia.Data;
using Assets.Scripts.Synonia.GUI;
using net.priririx.lines2k;
using net.priririx.lines2k.UI;
using Synonia.GUI;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    public partial class Scene
    {
        /// <summary>
        /// The HUD's power-up panel; kept as a field so the button lambdas in BuildHud can reach it
        /// when clicked.
        /// </summary>
        private UIPowerUpPanel hudPowerUps;
        /// <summary>
        /// The star icon in the top stars panel, shared with every GridAnimations and with the gift
        /// popup as the target their stars fly to.
        /// </summary>
        private RectTransform topStarIcon;
        /// <summary>
        /// Created in BuildMenu so the menu's hidden DevTap button can open it; the popup builder
        /// later fills its panel and buttons.
        /// </summary>
        private UIDeveloperPanel developer;

        /// <summary>
        /// The HUD over the board: score, stars, next-value preview, power-ups, undo, the timers of
        /// the timed and move modes, and the small mission, daily word and gift widgets.
        /// </summary>
        private GameObject BuildHud()
        {
            var hud = UiObj("GameUI", Canvas);
            var gameplay = hud.AddComponent<UIGameplay>();

            var undoPanel = UiObj("UndoPanel", hud);
            var undoBG = Ui<Image>("UndoBG", undoPanel);
            Set(Skins, "undoBGImage", undoBG);

            var powerUps = UiObj("PowerUps", hud);
            // The lambdas read hudPowerUps when a button is clicked, not when they are created. By
            // then the field holds the panel this call returns, even though it is still unassigned
            // while the call runs. The HUD passes an empty prefix, so its buttons are named X2,
            // Hammer and Shuffle.
            hudPowerUps = BuildPowerUpPanel(powerUps, "",
                () => hudPowerUps.ClickX2PowerUp(null), () => hudPowerUps.ClickHammerPowerUp(null), () => hudPowerUps.ClickShufflePowerUp(null));

            // The countdown panel for the timed modes and the moves panel below are created with
            // the false flag. UIGameplay receives both panels and their texts.
            var countdownPanel = UiObj("CountdownPanel", hud, false);
            var countdownTitle = Label("SText TimeLeft", countdownPanel, "", false);
            var countdownValue = Label("CountdownValue", countdownPanel, "", false);
            var countdownMessage = Label("CountdownMessage", countdownPanel, "", false);

            // MovesValue is both UIGameplay's countMoves and one of the skin-tinted UI elements
            // set further down.
            var movesPanel = UiObj("MovesPanel", hud, false);
            Label("SText MovesLeft", movesPanel);
            var moves = Label("MovesValue", movesPanel);

            var starsPanel = UiObj("StarsPanel", hud);
            var topStars = starsPanel.AddComponent<UITopStarsPanel>();
            Set(topStars, "starsCountText", Label("StarsCount", starsPanel));
            topStarIcon = Ui<Image>("StarIcon", starsPanel).rectTransform;
            // The plus button opens the star shop popup, and its image is handed to Skins.
            var plus = Btn("HudStars", starsPanel, UI.AnimShowShopStarsPopup);
            Set(Skins, "plusImage", plus.image);
            // Runs once per board built so far, so the main and tutorial boards both get the icon
            // only if both were built before BuildHud.
            foreach (var animations in gridAnimations)
                Set(animations, "topStarIcon", topStarIcon.gameObject);

            // Each helper returns the root object to place, so the same object can be handed to
            // UIGameplay and to the startup slide-in list below.
            var nextItemPanel = BuildNextItemPanel(hud);
            var scorePanel = BuildScorePanel(hud);
            var smallMissions = BuildSmallMissions(hud);
            var smallDailyQuest = BuildSmallDailyQuest(hud);
            var smallGift = BuildSmallGift(hud);
            var pause = Btn("Pause", hud, UI.ChangeStateToPauseInGame);

            Set(gameplay, "game", Game);
            Set(gameplay, "soundManager", Sound);
            Set(gameplay, "skins", Skins);
            Set(gameplay, "undoPanel", undoPanel);
            Set(gameplay, "powerUpPanel", powerUps);
            Set(gameplay, "countdownTimerPanel", countdownPanel);
            Set(gameplay, "countMovesPanel", movesPanel);
            Set(gameplay, "starsPanel", starsPanel);
            Set(gameplay, "nextItemPanel", nextItemPanel);
            Set(gameplay, "scorePanel", scorePanel);
            // BuildSmallMissions returns the button, whose parent is the SmallMissionsPanel.
            // UIGameplay gets that panel to show or hide, while the startup list slides in the
            // button itself.
            Set(gameplay, "smallMissionsPanel", smallMissions.transform.parent.gameObject);
            Set(gameplay, "countdownTimerTitle", countdownTitle);
            Set(gameplay, "countdownTimerValue", countdownValue);
            Set(gameplay, "countdownTutorialMessage", countdownMessage);
            Set(gameplay, "countMoves", moves);
            // Skins receives the countdown and moves numbers as its UI elements, with no other HUD
            // text.
            Set(Skins, "_UiElements", new List<GameObject> { countdownValue.gameObject, moves.gameObject });

            // The startup manager shows the logo, then slides the listed HUD parts in from their
            // edges. It is placed under Canvas and Game holds it.
            var startup = Obj("StartupManager", Canvas).AddComponent<StartupManager>();
            // Seven parts, each with the edge it comes from: score, stars and the gift, missions
            // and daily word widgets. The score and stars panels come from the top, the next-item
            // panel and gift and missions widgets from the left, and the pause button and daily
            // word widget from the right.
            var showObjects = new List<UiShowObject>
            {
                Show(scorePanel, UiShowObject.From.Top),
                Show(starsPanel, UiShowObject.From.Top),
                Show(nextItemPanel, UiShowObject.From.Left),
                Show(pause.gameObject, UiShowObject.From.Right),
                Show(smallGift, UiShowObject.From.Left),
                Show(smallMissions, UiShowObject.From.Left),
                Show(smallDailyQuest, UiShowObject.From.Right)
            };
            // The logo shows for 2 seconds and the UI shows after 2.5, with a 0.1 second step
            // between parts and a 600 unit padding. The power-up panel is passed apart from the
            // list as powerUpTopPanel.
            var logo = BuildLogo();
            Set(startup, "_logoPanelGameObject", logo);
            Set(startup, "_logoDelay", 2f);
            Set(startup, "_showUIDelay", 2.5f);
            Set(startup, "_logoHideDelay", 0.5f);
            Set(startup, "_uiShowObjects", showObjects);
            Set(startup, "_uiPaddig", 600f);
            Set(startup, "_uiDelay", 0.1f);
            Set(startup, "powerUpTopPanel", powerUps.GetComponent<RectTransform>());
            Set(startup, "game", Game);
            Set(Game, "startupManager", startup);
            Set(Game, "_scorePanelGameObject", scorePanel);
            Set(Game, "_starsSystemGameObject", starsPanel);
            return hud;
        }

        /// <summary>
        /// Builds one slide-in entry: the object to move and the edge it enters from.
        /// </summary>
        private static UiShowObject Show(GameObject element, UiShowObject.From from)
        {
            return Make<UiShowObject>("_gameObject", element, "_from", from);
        }

        /// <summary>
        /// A panel of the three power-up buttons, named with the given prefix, with their costs.
        /// </summary>
        private UIPowerUpPanel BuildPowerUpPanel(GameObject parent, string prefix,
            UnityEngine.Events.UnityAction x2, UnityEngine.Events.UnityAction hammer, UnityEngine.Events.UnityAction shuffle)
        {
            // The panel component goes on the given parent, and the three buttons are created as
            // its children.
            var panel = parent.AddComponent<UIPowerUpPanel>();
            // The order X2, Hammer, Shuffle also fixes the order of the buttons and cost texts
            // handed to the panel, so index i of one array matches index i of the other.
            var buttons = new[] { Btn(prefix + "X2", parent, x2), Btn(prefix + "Hammer", parent, hammer), Btn(prefix + "Shuffle", parent, shuffle) };
            var costs = new Text[3];
            // Each cost label is a child of its button and named after it. With the "NoMoves"
            // prefix, the first one is NoMovesX2Cost.
            for (int i = 0; i < 3; i++)
                costs[i] = Label(buttons[i].name + "Cost", buttons[i].gameObject);
            Set(panel, "grid", Grid);
            Set(panel, "sound", Sound);
            // The panel takes the buttons' RectTransforms rather than the Button components.
            Set(panel, "buttons", System.Array.ConvertAll(buttons, button => button.GetComponent<RectTransform>()));
            Set(panel, "costTexts", costs);
            return panel;
        }

        private GameObject BuildNextItemPanel(GameObject hud)
        {
            var panel = UiObj("NextItemPanel", hud);
            var next = panel.AddComponent<NextItemPanel>();
            var currentLine = Ui<Image>("CurrentItemLine", panel);
            // Only the current item's line gets an explicit size, 160 by 10.
            currentLine.rectTransform.sizeDelta = new Vector2(160f, 10f);
            Set(next, "_gridGameObject", Grid.gameObject);
            Set(next, "_gameSkinsGameObject", Skins.gameObject);
            Set(next, "_gridNextItemGameObject", Ui<Image>("NextItem", panel).gameObject);
            Set(next, "_gridCurrentItemGameObject", Ui<Image>("CurrentItem", panel).gameObject);
            Set(next, "_gridNextItemLineGameObject", Ui<Image>("NextItemLine", panel).gameObject);
            Set(next, "_gridCurrentItemLineGameObject", currentLine.gameObject);
            Set(next, "_nextItemTextGameObject", Label("NextItemText", panel).gameObject);
            Set(next, "_currentItemTextGameObject", Label("CurrentItemText", panel).gameObject);
            Set(next, "_lineTextGameObject", Label("LineText", panel).gameObject);
            // The next item's default round colour is a light grey, 0.8 on each channel at full
            // alpha, and the default line text colour is white.
            Set(next, "_defaultGridNextItemGameObjectRoundColor", new Color(0.8f, 0.8f, 0.8f, 1f));
            Set(next, "_defaultLineTextColor", Color.white);
            return panel;
        }

        private GameObject BuildScorePanel(GameObject hud)
        {
            // The score logic has its own object, which stays active when the moves modes hide the panel.
            var panel = UiObj("ScorePanel", hud);
            // The ScorePanel component sits on a ScoreSystem object under Game's parent, not under
            // the HUD panel, and reads the HUD labels through the fields set below.
            var score = Obj("ScoreSystem", Game.transform.parent.gameObject).AddComponent<ScorePanel>();
            Set(Game, "_scoreSystemGameObject", score.gameObject);
            Label("SText Score", panel);
            var current = Label("ScoreValue", panel);
            Label("SText Best", panel);
            var best = Label("BestValue", panel);
            Set(score, "grid", Grid.gameObject);
            Set(score, "_bestSoceNumberGameObject", best.gameObject);
            Set(score, "_currentSoceNumberGameObject", current.gameObject);
            Set(score, "nextScoreText", Label("PraiseText", panel));
            Set(score, "_soundManagerGameObject", Sound.gameObject);
            Set(score, "game", Game);
            // Five praise keys, listed in rising order of praise.
            Set(score, "_addScoreStrings", new List<string> { "PraiseGood", "PraiseGreat", "PraiseExcellent", "PraiseAmazing", "PraiseIncredible" });
            return panel;
        }

        private GameObject BuildSmallMissions(GameObject hud)
        {
            var panel = UiObj("SmallMissionsPanel", hud, false);
            // This Btn form builds the button with a UISmallMissions component and takes its click
            // handler from that component. The panel above holds the button, and the button holds
            // every inner part.
            var missions = Btn<UISmallMissions>("SmallMissions", panel, component => component.Click);
            var inner = Rect("Inner", missions.gameObject);
            var progress = Rect("Progress", inner.gameObject);
            Set(missions, "game", Game);
            Set(missions, "sound", Sound);
            Set(missions, "uiController", UI);
            Set(missions, "innerRect", inner);
            Set(missions, "activeState", Rect("Active", inner.gameObject));
            // Both the missions and gift widgets build an Active part and a NotActive part, and
            // only the NotActive one gets the false flag.
            Set(missions, "notActiveState", Rect("NotActive", inner.gameObject, false));
            Set(missions, "activeIcon", Ui<Image>("Icon", inner.gameObject));
            Set(missions, "time", Label("Time", inner.gameObject, "", false));
            Set(missions, "progressText", Label("ProgressText", inner.gameObject));
            Set(missions, "fillProgressRectTr", progress);
            Set(missions, "fillProgressImage", Ui<Image>("Fill", progress.gameObject));
            Set(missions, "fillProgressText", Label("FillText", progress.gameObject));
            Set(missions, "title", Label("Title", inner.gameObject));
            return missions.gameObject;
        }

        private GameObject BuildSmallDailyQuest(GameObject hud)
        {
            // Unlike the missions widget, the daily word widget has no wrapping panel and sits
            // straight on the HUD.
            var quest = Btn<UISmallDailyQuest>("SmallDailyQuest", hud, component => component.Click);
            var inner = Rect("Inner", quest.gameObject);
            Set(quest, "game", Game);
            Set(quest, "sound", Sound);
            Set(quest, "innerRectTr", inner);
            Set(quest, "icon", Rect("Icon", inner.gameObject));
            Set(quest, "text", Label("Letters", inner.gameObject));
            Set(quest, "uiController", UI);
            return quest.gameObject;
        }

        private GameObject BuildSmallGift(GameObject hud)
        {
            // The gift widget's time label goes under NotActive and its gift caption under Active.
            var gift = Btn<UISmallGift>("SmallGift", hud, component => component.Click);
            var inner = Rect("Inner", gift.gameObject);
            var active = Rect("Active", inner.gameObject);
            var notActive = Rect("NotActive", inner.gameObject, false);
            Set(gift, "game", Game);
            Set(gift, "sound", Sound);
            Set(gift, "innerRectTr", inner);
            Set(gift, "activeState", active);
            Set(gift, "notActiveState", notActive);
            Set(gift, "activeStateIcon", Rect("Icon", active.gameObject));
            Set(gift, "time", Label("Time", notActive.gameObject));
            // This caption is not handed to UISmallGift; it is only a child of the active state.
            Label("SText Gift", active.gameObject);
            return gift.gameObject;
        }

        /// <summary>
        /// The main menu, the game modes with a cell per mode, the corner widget and the developer
        /// panel's hidden tap target.
        /// </summary>
        private void BuildMenu()
        {
            // The menu is built under Canvas with the false flag. UI gets the menu and the modes
            // window at the end.
            var menuObject = UiObj("Menu", Canvas, false);
            var menu = menuObject.AddComponent<UIMenu>();
            Label("SBText Title", menuObject);
            Btn("Play", menuObject, menu.ClickPlayGame);
            Btn("GameModes", menuObject, menu.ClickGameModes);
            var rewarded = Btn("MenuVideo", menuObject, menu.ClickRewardedAd);
            Btn("Leaderboards", menuObject, menu.ShowLeaderboard);
            Btn("Achievements", menuObject, menu.ShowAchievements);
            var removeAds = Btn("MenuRemoveAds", menuObject, menu.BuyRemoveAds);
            var removeAdsText = Label("SText RemoveAds", removeAds.gameObject);
            // The remove-ads price label is a child of its button and is bound to the purchaser
            // through Price.
            Price("RemoveAdsPrice", removeAds.gameObject, "com.norsano.twodots.removeads");
            Btn("MenuSettings", menuObject, menu.ClickSettingsButton);
            var shop = Btn("MenuShop", menuObject, menu.ClickShopButton);
            // A New sticker on the shop button, handed to the menu as stikerNewSkins.
            var sticker = UiObj("NewSkinSticker", shop.gameObject);
            Label("SText New", sticker);
            Btn("MenuStars", menuObject, menu.ClickCoinButton);
            Btn("MoreApps", menuObject, UI.OnMoreAppsButtonClicked);
            var bestPanel = UiObj("BestCellPanel", menuObject);
            Label("SText BestTile", bestPanel);
            var bestRoot = UiObj("BestCellRoot", bestPanel);

            Set(menu, "gameManager", Game);
            Set(menu, "gameSkins", Skins);
            Set(menu, "uiContoller", UI);
            Set(menu, "soundManager", Sound);
            Set(menu, "purchaser", Purchaser);
            Set(menu, "bestCellPanel", bestPanel);
            Set(menu, "rootBestCellNum", bestRoot.transform);
            Set(menu, "rewardedBtn", rewarded);
            Set(menu, "stikerNewSkins", sticker);
            Set(menu, "isNoAdsButton", removeAds);
            Set(menu, "isNoAdsText", removeAdsText);
            Set(menu, "activeColorIsNoAds", (Color32)Color.white);
            Set(menu, "disableColorIsNoAds", (Color32)Color.grey);

            // The corner widget is a single button whose click goes to UITopLeftAreaInMenu,
            // holding a mission panel and a gift panel side by side.
            var topLeft = UiObj("TopLeftArea", menuObject).AddComponent<UITopLeftAreaInMenu>();
            var inner = Btn("TopLeft", topLeft.gameObject, topLeft.Click).gameObject;
            var missionPanel = Rect("MissionPanel", inner);
            Label("SText Mission", missionPanel.gameObject);
            var giftPanel = Rect("GiftPanel", inner);
            Label("SText Gift", giftPanel.gameObject);
            Set(topLeft, "game", Game);
            Set(topLeft, "sound", Sound);
            Set(topLeft, "innerRect", inner.GetComponent<RectTransform>());
            Set(topLeft, "missionPanel", missionPanel);
            Set(topLeft, "dailyGiftPanel", giftPanel);
            Set(topLeft, "progressText", Label("MissionProgress", missionPanel.gameObject));

            // The developer panel component sits on its own object under Canvas. Only the menu's
            // DevTap button opens it, and BuildPopups fills in the rest.
            developer = Obj("DeveloperPanel", Canvas).AddComponent<UIDeveloperPanel>();
            Btn("DevTap", menuObject, developer.ClickForOpenDeveloperPanel);

            var modesObject = UiObj("GameModesWindow", Canvas, false);
            var modes = modesObject.AddComponent<UIGameModes>();
            Set(modes, "game", Game);
            Label("SBText GameModes", modesObject);
            // One cell per listed mode, six in all. Each cell is named from the enum name, so
            // GameMode.m4x4 gives Mode_m4x4 with its title label SText Mode_m4x4.
            foreach (var mode in new[] { GameMode.m4x4, GameMode.m3x3, GameMode.sec60, GameMode.sec120, GameMode.moves30, GameMode.moves60 })
            {
                // Each cell's click goes to its own Select, and it holds the shared UIGameModes
                // window so a selection can reach the window.
                var cell = Btn<UIGameModeCell>("Mode_" + mode, modesObject, component => component.Select);
                Label("SText Mode_" + mode, cell.gameObject);
                var best = UiObj("BestPanel", cell.gameObject, false);
                Set(cell, "gameSkins", Skins);
                Set(cell, "uiGameModes", modes);
                Set(cell, "bestCellPanel", best);
                Set(cell, "rootNumber", UiObj("BestRoot", best).transform);
                Set(cell, "mode", mode);
            }
            // The back button returns to the previous UI state rather than naming the menu.
            Btn("GameModesBack", modesObject, UI.ChangeToPrevState);

            Set(UI, "menu", menu);
            Set(UI, "gameModes", modes);
        }

        /// <summary>
        /// Adds a price label bound to a store product: UIIAPPriceValue gets the product id and the
        /// purchaser. Returns the Text so callers can hand it on, as the pause popup does.
        /// </summary>
        private Text Price(string name, GameObject parent, string productId)
        {
            // The text starts as a placeholder price until UIIAPPriceValue gives it another value.
            var label = Label(name, parent, "0.99 $");
            var price = label.gameObject.AddComponent<UIIAPPriceValue>();
            Set(price, "productId", productId);
            Set(price, "purchaser", Purchaser);
            return label;
        }

        /// <summary>
        /// The logo shown at a later launch, before the saved game comes back.
        /// </summary>
        private GameObject BuildLogo()
        {
            var logo = UiObj("LogoPanel", Canvas, false);
            var parts = new List<GameObject>();
            // Eight images created in this order. The fields array below is in the same order, so
            // parts[i] fills fields[i].
            foreach (var name in new[] { "First8", "Second8", "Third8", "2K", "FirstLine", "SecondLine", "Rounds", "LogoText" })
                parts.Add(Ui<Image>(name, logo).gameObject);
            var newLogo = logo.AddComponent<NewLogoPanel>();
            string[] fields = { "_first8ImageGameObject", "_second8ImageGameObject", "_third8ImageGameObject", "_2kImageGameObject",
                "_firstLineImageGameObject", "_secondLineImageGameObject", "_roundsGameObject", "_logoTextGameObject" };
            // For i = 3, the 2K image fills _2kImageGameObject.
            for (int i = 0; i < fields.Length; i++)
                Set(newLogo, fields[i], parts[i]);
            Set(newLogo, "_logoDelay", 2.3f);
            // The older LogoPanel sits on the same object and reuses two of the images: parts[3]
            // (2K) and parts[7] (LogoText).
            var oldLogo = logo.AddComponent<LogoPanel>();
            Set(oldLogo, "_2KImageGameObject", parts[3]);
            Set(oldLogo, "_tallerelGamesGameObject", parts[7]);
            return logo;
        }
    }
}
