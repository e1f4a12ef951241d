/*
 * Checks the mission chain: the first mission opening on a 128 merge, progress in the HUD and the
 * menu, completion and its reward, skipping, which reports count, and resetting one-game missions.
 * Mission builds the JSON saved under CurrentMission from a mission index and its progress.
 * Board's bottom row, 8 8 64 64 16, gives a pair of 8s for progress and a pair of 64s for the 128.
 */
using System.Collections.Generic;
using Assets.Scripts.Synonia;
using net.priririx.lines2k;
using Xunit;

namespace Tests
{
    public class MissionTests
    {
        private const string Board = "2 4 8 16 32 / 4 8 16 32 64 / 8 16 32 64 128 / 16 32 64 128 256 / 8 8 64 64 16";

        private static string Mission(int id, int current)
        {
            // For example, Mission(0, 28) gives {"Id":0,"Current":28}.
            return "{\"Id\":" + id + ",\"Current\":" + current + "}";
        }

        [Fact]
        public void MergingTo128OpensTheFirstMission()
        {
            var host = Play.Continue(Play.SavedGame(Board));
            // 64 and 64 merge into 128, which opens mission 1 at 0 / 30.
            host.Run("drag 2,0 3,0");
            Assert.Equal(GameState.Missions, host.Scene.Game.GetGameState());
            Assert.Contains("[Missions] Merge 30 dots of         in one game | 8 | New mission | Mission 1 | 0 / 30", host.Screen());
            host.Run("tap MissionClose");
            // After closing, a small missions button stays in the HUD.
            Assert.Contains("SmallMissions", host.Screen());
        }

        [Fact]
        public void ProgressShowsInTheHudAndTheMenuCornerAndSurvivesARestart()
        {
            var prefs = Play.SavedGame(Board, "m5x5", ("CurrentMission", Mission(0, 0)));
            var host = Play.Continue(prefs);
            // The two merged 8s count as two dots toward the 30.
            host.Run("drag 0,0 1,0");
            host.Run("wait 2");
            Assert.Equal(2, ResourceManager.Instance.Mission.CurrentMission.Current);
            Assert.Contains("2 / 30 | 2/30 | Mission 1", host.Screen());
            host.Quit();

            host = Play.Continue(prefs);
            Assert.Equal(2, ResourceManager.Instance.Mission.CurrentMission.Current);
            host.Run("tap Pause");
            host.Run("tap PauseHome");
            host.Run("tap MessageYes");
            Assert.Contains("[Menu]", host.Screen());
            // Back in the menu the corner reads 0/30, because leaving the game resets this
            // one-game mission.
            Assert.Contains("Mission | 0/30", host.Screen());
        }

        [Fact]
        public void CompletingOpensTheMissionsAndGetRewardPaysAndBringsTheNext()
        {
            var host = Play.Continue(Play.SavedGame(Board, "m5x5", ("CurrentMission", Mission(0, 28)), ("Stars", 5)));
            // 28 plus the two merged 8s reaches the target of 30.
            host.Run("drag 0,0 1,0");
            host.Run("wait 3");
            Assert.Equal(GameState.Missions, host.Scene.Game.GetGameState());
            Assert.Contains("Mission completed!", host.Screen());
            // A completed mission cannot be closed, only rewarded.
            Assert.DoesNotContain("MissionClose", host.Screen());

            host.Run("tap MissionGetReward");
            // The reward adds 10 stars to the saved 5.
            Assert.Equal(15, ResourceManager.Instance.Stars);
            Assert.Equal(1, ResourceManager.Instance.Mission.CurrentMission.Id);
            Assert.Contains("New mission | Mission 2 | 0 / 10", host.Screen());
        }

        [Fact]
        public void SkipWithAVideoBringsTheNextMission()
        {
            var host = Play.Continue(Play.SavedGame(Board, "m5x5", ("CurrentMission", Mission(0, 3))));
            host.Run("tap SmallMissions");
            // Skipping moves on to mission 2 with fresh progress, even though only 3 of 30 was
            // done.
            host.Run("tap MissionSkip");
            Assert.Equal(1, ResourceManager.Instance.Mission.CurrentMission.Id);
            Assert.Contains("Mission 2 | 0 / 10", host.Screen());
        }

        [Fact]
        public void EachReportAdvancesOnlyMissionsOfItsKind()
        {
            Play.Continue(Play.SavedGame(Board, "m5x5", ("CurrentMission", Mission(0, 0))));
            var missions = ResourceManager.Instance.Mission;
            var completed = 0;
            // Subscribed on the mission that is current at this point.
            missions.CurrentMission.OnCompleted += mission => completed++;

            // Mission 0 counts merges of 8, so coin, booster and mode reports leave it at 0.
            missions.VerificationFinishOfMission(TypeVerification.Coins, 5, null);
            missions.VerificationFinishOfMission(TypeVerification.Booster, 0, null);
            missions.VerificationFinishOfMission(TypeVerification.PlayGameMode, 0, null);
            Assert.Equal(0, missions.CurrentMission.Current);

            // Mission 1 collects stars: coins advance it, merges do not.
            missions.GenerateNewMission(MissionsManager.UnlockType.Linear);
            missions.VerificationFinishOfMission(TypeVerification.MatchDot, 8, null);
            // Three reports of 6 give 18, but progress stops at the target of 10, and the
            // completed event fires only once.
            missions.VerificationFinishOfMission(TypeVerification.Coins, 6, null);
            missions.VerificationFinishOfMission(TypeVerification.Coins, 6, null);
            missions.VerificationFinishOfMission(TypeVerification.Coins, 6, null);
            Assert.Equal(10, missions.CurrentMission.Current);
            Assert.True(missions.CurrentMission.IsCompleted);
            Assert.Equal(1, completed);
        }

        [Fact]
        public void OneGameMissionsLoseTheirProgressOnRestartOthersKeepIt()
        {
            var host = Play.Continue(Play.SavedGame(Board, "m5x5", ("CurrentMission", Mission(0, 12))));
            host.Run("tap Pause");
            host.Run("tap PauseHome");
            host.Run("tap MessageYes");
            // Mission 0 is a one-game mission, so leaving the game clears its 12.
            Assert.Equal(0, ResourceManager.Instance.Mission.CurrentMission.Current);

            host = Play.Continue(Play.SavedGame(Board, "m5x5", ("CurrentMission", Mission(5, 12))));
            host.Run("tap Pause");
            host.Run("tap PauseHome");
            host.Run("tap MessageYes");
            // The test expects mission 5 to keep its 12 after the same path.
            Assert.Equal(12, ResourceManager.Instance.Mission.CurrentMission.Current);
        }
    }
}
