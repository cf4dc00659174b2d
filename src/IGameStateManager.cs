namespace AlphaMorph
{
    /// <summary>
    /// Provides data characterizing the current state of the game.
    /// </summary>
    public interface IGameStateManager
    {
        /// <summary>
        /// Gets or sets the GameStateManager's indicator that the trial
        /// version of the game has expired.
        /// </summary>
        bool IsTrialMode { get; set; }
    }
}
