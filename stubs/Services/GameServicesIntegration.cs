// Stand-in for the platform's sign-in, leaderboard and achievement service: signing in and out
// changes IsAuthenticated and calls back; scores and achievements are logged, and opening the
// leaderboards or achievements is logged.
using System;
using UnityEngine;

namespace net.priririx.lines2k
{
    public class GameServicesIntegration : MonoBehaviour
    {
        private static GameServicesIntegration instance;

        public static GameServicesIntegration Instance
        {
            get
            {
                if (instance == null)
                    instance = new GameObject("GameServicesIntegration").AddComponent<GameServicesIntegration>();
                return instance;
            }
        }

        public static bool IsNull
        {
            get { return instance == null; }
        }

        public event Action<bool> OnAuthCompleted;

        public bool IsAuthenticated { get; private set; }

        public void SignIn(Action<bool> callback)
        {
            IsAuthenticated = true;
            Debug.Log("[GameServices] signed in");
            callback?.Invoke(true);
            OnAuthCompleted?.Invoke(true);
        }

        public void SignOut(Action<bool> callback)
        {
            IsAuthenticated = false;
            Debug.Log("[GameServices] signed out");
            callback?.Invoke(true);
        }

        public void ShowLeaderboards()
        {
            Debug.Log("[GameServices] leaderboards open");
        }

        public void ShowAchievements()
        {
            Debug.Log("[GameServices] achievements open");
        }

        public void ReportAchievement(string id)
        {
            Debug.Log("[GameServices] achievement " + id);
        }

        public void ReportScore()
        {
            Debug.Log("[GameServices] score " + ResourceManager.Instance.BestScore + " in " + ResourceManager.Instance.CurrentGameMode);
        }
    }
}
