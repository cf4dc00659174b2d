// Stand-in for XNA 4.0's Microsoft.Xna.Framework.Net, which MonoGame lacks. The game only names
// NetworkSessionType.PlayerMatch and .SystemLink, in MultiplayerMenuScreen, which nothing creates
// (network multiplayer is left as it is: unreachable).
namespace Microsoft.Xna.Framework.Net
{
    /// <summary>Stands in for XNA's NetworkSessionType; only the two values the game names.</summary>
    public enum NetworkSessionType
    {
        PlayerMatch,
        SystemLink
    }
}
