namespace net.priririx.lines2k
{
    /// <summary>
    /// The names key the best tile of each mode in PlayerPrefs, so they must not change.
    /// </summary>
    public enum GameMode
    {
        m5x5,
        m4x4,
        m3x3,
        sec60,
        sec120,
        moves30,
        moves60
    }

    public enum MissionType
    {
        MatchDotsIn1Run,
        MatchDotsInOneLine,
        MatchDotsInTotal,
        CollectStars,
        UseBoosters,
        PlayGameMode,
        ChangeSkin
    }

    public enum TypeVerification
    {
        Skin,
        Coins,
        MatchDot,
        PlayGameMode,
        Booster
    }

    /// <summary>
    /// Open (in_process) while the word's letters are collected, Reward when all are found,
    /// Timeout while the next word is waited for.
    /// </summary>
    public enum DailyQuestState
    {
        Open,
        Reward,
        Timeout,
        in_process = Open
    }
}
