// Stand-ins for the analytics SDKs: each event is logged with its values.
using UnityEngine;

namespace net.priririx.lines2k
{
    public class GameAnalytics
    {
        private static GameAnalytics instance;

        public static GameAnalytics Instance
        {
            get { return instance ?? (instance = new GameAnalytics()); }
        }

        private static void Track(string name, params object[] values)
        {
            Debug.Log("[GameAnalytics] " + name + " " + string.Join(", ", values));
        }

        public void TrackRVImpression(string placement) { Track("RVImpression", placement); }
        public void TrackRV(string placement) { Track("RV", placement); }
        public void TrackRVComplete(string placement) { Track("RVComplete", placement); }
        public void TrackInterstitial() { Track("Interstitial"); }
        public void TrackIAPShop() { Track("IAPShop"); }
        public void TrackIAPShopImpression() { Track("IAPShopImpression"); }
        public void TrackMainScreenClicks(string button) { Track("MainScreenClicks", button); }
        public void TrackPauseMenuClicks(string button) { Track("PauseMenuClicks", button); }
        public void TrackMissionStartPopupClicks(string button) { Track("MissionStartPopupClicks", button); }
        public void TrackMissionCompletePopupClicks(string button) { Track("MissionCompletePopupClicks", button); }
        public void TrackGameModesMenuUnlock() { Track("GameModesMenuUnlock"); }
        public void TrackGiftPopupOpened() { Track("GiftPopupOpened"); }
        public void TrackGiftCoinsCollected() { Track("GiftCoinsCollected"); }
        public void TrackGiftOneMoreClick() { Track("GiftOneMoreClick"); }
        public void TrackUseSkin(string skin) { Track("UseSkin", skin); }
        public void TrackUnlockSkin(string skin) { Track("UnlockSkin", skin); }
        public void TrackWordChallengeUnlockNowClick() { Track("WordChallengeUnlockNowClick"); }
        public void TrackWordChallengeButtonClick(int openLetters) { Track("WordChallengeButtonClick", openLetters); }
        public void TrackPowerUpUse(string powerUp) { Track("PowerUpUse", powerUp); }
        public void TrackPlayProgress(GameMode mode, int bestCellNum) { Track("PlayProgress", mode, bestCellNum); }
        public void TrackNewPlayStart(GameMode mode) { Track("NewPlayStart", mode); }
        public void TrackNewPlayFinished(GameMode mode, int maxElement, int powerUpUseCount, int undoUseCount)
        {
            Track("NewPlayFinished", mode, maxElement, powerUpUseCount, undoUseCount);
        }
    }

    public class DeltaDNAAnalytics
    {
        private static DeltaDNAAnalytics instance;

        public static DeltaDNAAnalytics Instance
        {
            get { return instance ?? (instance = new DeltaDNAAnalytics()); }
        }

        private static void Track(string name, params object[] values)
        {
            Debug.Log("[DeltaDNA] " + name + " " + string.Join(", ", values));
        }

        public void TrackGameplayStart(GameMode mode, bool isNewGame) { Track("GameplayStart", mode, isNewGame); }
        public void TrackGameplayFailed(GameMode mode) { Track("GameplayFailed", mode); }
        public void TrackGameplayAbandoned(GameMode mode) { Track("GameplayAbandoned", mode); }
    }
}
