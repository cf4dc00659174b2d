// Stand-in for XNA 4.0's Microsoft.Xna.Framework.GamerServices, which MonoGame lacks (there is no
// Xbox LIVE / marketplace on the desktop). Only the members the game calls are here: the
// GamerServicesComponent it adds to Components, Guide.IsTrialMode / IsVisible / ShowMarketplace,
// and Gamer.SignedInGamers with each gamer's PlayerIndex and Privileges.AllowPurchaseContent.
// The game always runs as an unpaid trial: ShowMarketplace buys nothing, and nothing in the game or
// in these stand-ins can turn the trial off. Only a test's own call to Guide.SetTrialModeForTests
// changes it.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>Stands in for the component that pumped XNA's gamer services; it does nothing.</summary>
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }

    /// <summary>Stands in for XNA's Guide: licence state and the (absent) marketplace overlay.</summary>
    public static class Guide
    {
        private static bool isTrialMode = true;

        /// <summary>True: the game is an unpaid trial. Only <see cref="SetTrialModeForTests"/> changes it.</summary>
        public static bool IsTrialMode
        {
            get { return isTrialMode; }
        }

        /// <summary>No guide or marketplace overlay is ever shown, so this is always false.</summary>
        public static bool IsVisible
        {
            get { return false; }
        }

        /// <summary>How many times ShowMarketplace was called (for tests).</summary>
        public static int MarketplaceShowCount { get; private set; }

        /// <summary>The pad passed to the last ShowMarketplace call, or null if none (for tests).</summary>
        public static PlayerIndex? LastMarketplacePlayer { get; private set; }

        /// <summary>
        /// There is no marketplace: records the call and buys nothing, so the game stays a trial.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
            MarketplaceShowCount++;
            LastMarketplacePlayer = player;
        }

        /// <summary>
        /// For tests only: sets the licence state a test wants to exercise. Nothing in the game or
        /// in the stand-ins calls this.
        /// </summary>
        public static void SetTrialModeForTests(bool trialMode)
        {
            isTrialMode = trialMode;
        }
    }

    /// <summary>Stands in for XNA's Gamer; only the list of signed-in local gamers is used.</summary>
    public abstract class Gamer
    {
        private static readonly ReadOnlyCollection<SignedInGamer> signedInGamers =
            new ReadOnlyCollection<SignedInGamer>(new[] { new SignedInGamer(PlayerIndex.One) });

        internal Gamer()
        {
        }

        /// <summary>One local gamer, signed in on PlayerIndex.One, who may purchase content.</summary>
        public static IReadOnlyList<SignedInGamer> SignedInGamers
        {
            get { return signedInGamers; }
        }
    }

    /// <summary>Stands in for XNA's SignedInGamer: a local profile on one pad.</summary>
    public sealed class SignedInGamer : Gamer
    {
        private readonly GamerPrivileges privileges = new GamerPrivileges();

        internal SignedInGamer(PlayerIndex playerIndex)
        {
            PlayerIndex = playerIndex;
        }

        public PlayerIndex PlayerIndex { get; }

        public GamerPrivileges Privileges
        {
            get { return privileges; }
        }
    }

    /// <summary>Stands in for XNA's GamerPrivileges; only AllowPurchaseContent is used.</summary>
    public sealed class GamerPrivileges
    {
        internal GamerPrivileges()
        {
        }

        /// <summary>The local gamer may buy (the marketplace stand-in then buys nothing).</summary>
        public bool AllowPurchaseContent
        {
            get { return true; }
        }
    }
}
