namespace AlphaMorph.Gameplay
{
    /// <summary>
    /// Describes various game states
    /// </summary>
    public enum GameState
    {
        /// <summary>
        /// Values number from 0 in listed order, so reordering changes any cast or stored integer.
        /// </summary>
        PLAYING,
        PAUSED,
        TRANSITIONING
    }

    /// <summary>
    /// Describes various network types
    /// </summary>
    public enum NetworkType
    {
        SINGLE_PLAYER,
        LOCAL,
        SYSTEM_LINK,
        LIVE
    }

    /// <summary>
    /// Describes various Stage States
    /// </summary>
    public enum StageState
    {
        IDLE,
        WORMHOLE_OPENING,
        WORMHOLE_CLOSING,
        GATEWAY_OPENING,
        GATEWAY_CLOSING
    }

    /// <summary>
    /// Describes possible types of level transitions
    /// </summary>
    public enum TransitionDirection
    {
        FORWARD,
        BACK
    }
}
