namespace Assets.Scripts.Synonia
{
    /// <summary>
    /// States of the game. Play is the first value, so a game restored before any state is set
    /// counts as playable; Playing and Game are other names of Play, MainMenu of Menu.
    /// </summary>
    public enum GameState
    {
        Play,
        Menu,
        Pause,
        Settings,
        Shop,
        RandomSkin,
        GameModes,
        GameOver,
        NoMoreMoves,
        Revive,
        Gift,
        DailyQuest,
        Missions,
        Tutorial,
        Dialog,
        Playing = Play,
        Game = Play,
        MainMenu = Menu
    }

    public interface IGameManagerEvents
    {
        GameState GetGameState();
        void SetGameState(GameState gameState);
    }
}
