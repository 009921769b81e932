// STAND-IN: Xbox LIVE sign-in, marketplace and messaging (XNA's GamerServices) are sign-in and
// billing services that MonoGame lacks and that are not rebuilt here. This plain stand-in holds
// only the members the game calls. It answers unpaid: the game runs in trial mode and nobody is
// signed in. Only a test's own call may change either (SetTrialMode, SignIn). The Show... calls
// open nothing.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>The component a game adds to start the services; here it does nothing.</summary>
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }
    }

    public static class Guide
    {
        static bool isTrialMode = true;

        public static bool IsTrialMode { get { return isTrialMode; } }

        /// <summary>No guide window is ever shown.</summary>
        public static bool IsVisible { get { return false; } }

        public static void ShowMarketplace(PlayerIndex player) { }

        public static void ShowSignIn(int paneCount, bool onlineOnly) { }

        public static void ShowComposeMessage(PlayerIndex player, string text, IEnumerable<Gamer> recipients) { }

        /// <summary>For tests only: the game itself never leaves trial mode.</summary>
        internal static void SetTrialMode(bool trial) { isTrialMode = trial; }
    }

    public class Gamer
    {
        static readonly List<SignedInGamer> signedIn = new List<SignedInGamer>();
        static readonly SignedInGamerCollection signedInGamers = new SignedInGamerCollection(signedIn);

        public static SignedInGamerCollection SignedInGamers { get { return signedInGamers; } }

        /// <summary>For tests only: signs a gamer in on the given pad, to LIVE or not.</summary>
        internal static void SignIn(PlayerIndex player, bool toLive)
        {
            signedIn.Add(new SignedInGamer(player, toLive));
        }
    }

    public class SignedInGamer : Gamer
    {
        internal SignedInGamer(PlayerIndex player, bool toLive)
        {
            PlayerIndex = player;
            IsSignedInToLive = toLive;
        }

        public PlayerIndex PlayerIndex { get; private set; }
        public bool IsSignedInToLive { get; private set; }
    }

    public class SignedInGamerCollection : ReadOnlyCollection<SignedInGamer>
    {
        internal SignedInGamerCollection(IList<SignedInGamer> gamers) : base(gamers) { }
    }
}
