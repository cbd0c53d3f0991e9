// Stand-in for Microsoft.Xna.Framework.GamerServices (Xbox LIVE, the Guide, the marketplace and
// avatars), which MonoGame does not have. Only the members Flappy Avatar calls are here.
// Billing answers unpaid: IsTrialMode stays true whatever SimulateTrialMode says, and only a
// test's own call (Guide.Purchase) sets the game bought. Nobody is signed in at the start; a
// test's call to SignedInGamer.SignIn / SignOut raises the events the game handles. The avatar
// renderer is Ready at once and draws nothing.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        /// <summary>
        /// This stub's component does nothing, whereas XNA's starts and updates the gamer services
        /// that the other classes rely on.
        /// </summary>
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }

    public enum MessageBoxIcon
    {
        None,
        Error,
        Warning,
        Alert,
    }

    public static class Guide
    {
        static bool purchased;

        public static bool SimulateTrialMode { get; set; }

        public static bool IsTrialMode
        {
            get { return !purchased; }
        }

        // The message box completes as soon as it is shown.
        public static bool IsVisible
        {
            get { return false; }
        }

        // Only a test sets the game bought.
        internal static void Purchase()
        {
            purchased = true;
        }

        /// <summary>
        /// This stub only writes the box to the console and completes at once with focusButton as
        /// its result. XNA shows a dialog and yields the button the user picks.
        /// </summary>
        public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons,
            int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            Console.WriteLine("[Guide] {0}: {1} [{2}]", title, text, string.Join(", ", buttons));
            return new CompletedAsyncResult(focusButton, callback, state);
        }

        /// <summary>
        /// This stub writes a line, whereas XNA opens the marketplace for that player.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
            Console.WriteLine("[Guide] Marketplace for {0}: nothing can be bought here.", player);
        }
    }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent { get; internal set; }
    }

    public abstract class Gamer
    {
        static readonly SignedInGamerCollection signedInGamers = new SignedInGamerCollection();

        public string Gamertag { get; internal set; }

        public static SignedInGamerCollection SignedInGamers
        {
            get { return signedInGamers; }
        }
    }

    public class SignedInGamerCollection : IEnumerable<SignedInGamer>
    {
        internal readonly List<SignedInGamer> gamers = new List<SignedInGamer>();

        public SignedInGamer this[PlayerIndex index]
        {
            get { return gamers.Find(g => g.PlayerIndex == index); }
        }

        public IEnumerator<SignedInGamer> GetEnumerator()
        {
            return gamers.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class SignedInGamer : Gamer
    {
        public static event EventHandler<SignedInEventArgs> SignedIn;
        public static event EventHandler<SignedOutEventArgs> SignedOut;

        public PlayerIndex PlayerIndex { get; private set; }
        public bool IsSignedInToLive { get; private set; }
        public GamerPrivileges Privileges { get; private set; }

        // A test signs a gamer in on a pad.
        internal static SignedInGamer SignIn(PlayerIndex index, string gamertag, bool signedInToLive, bool allowPurchaseContent)
        {
            SignedInGamer gamer = new SignedInGamer();
            gamer.Gamertag = gamertag;
            gamer.PlayerIndex = index;
            gamer.IsSignedInToLive = signedInToLive;
            gamer.Privileges = new GamerPrivileges { AllowPurchaseContent = allowPurchaseContent };
            SignedInGamers.gamers.Add(gamer);
            if (SignedIn != null)
                SignedIn(null, new SignedInEventArgs(gamer));
            return gamer;
        }

        internal static void SignOut(PlayerIndex index)
        {
            SignedInGamer gamer = SignedInGamers[index];
            SignedInGamers.gamers.Remove(gamer);
            if (SignedOut != null)
                SignedOut(null, new SignedOutEventArgs(gamer));
        }
    }

    public class SignedInEventArgs : EventArgs
    {
        public SignedInEventArgs(SignedInGamer gamer)
        {
            Gamer = gamer;
        }

        public SignedInGamer Gamer { get; private set; }
    }

    public class SignedOutEventArgs : EventArgs
    {
        public SignedOutEventArgs(SignedInGamer gamer)
        {
            Gamer = gamer;
        }

        public SignedInGamer Gamer { get; private set; }
    }

    public class AvatarDescription
    {
        public bool IsValid
        {
            get { return true; }
        }

        /// <summary>
        /// This stub gives an empty description, not a random avatar as XNA does.
        /// </summary>
        public static AvatarDescription CreateRandom()
        {
            return new AvatarDescription();
        }

        /// <summary>
        /// This stub ignores gamer and returns an empty description at once, where XNA fetches that
        /// gamer's own avatar.
        /// </summary>
        public static IAsyncResult BeginGetFromGamer(Gamer gamer, AsyncCallback callback, object state)
        {
            return new CompletedAsyncResult(new AvatarDescription(), callback, state);
        }

        public static AvatarDescription EndGetFromGamer(IAsyncResult result)
        {
            return (AvatarDescription)((CompletedAsyncResult)result).Result;
        }
    }

    public enum AvatarRendererState
    {
        Loading,
        Ready,
        Unavailable,
    }

    public class AvatarRenderer : IDisposable
    {
        public AvatarRenderer(AvatarDescription description)
        {
            State = AvatarRendererState.Ready;
        }

        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }
        public AvatarRendererState State { get; private set; }

        public void Draw(IAvatarAnimation animation)
        {
        }

        public void Dispose()
        {
            State = AvatarRendererState.Unavailable;
        }
    }

    public interface IAvatarAnimation
    {
        TimeSpan CurrentPosition { get; set; }
        TimeSpan Length { get; }
        void Update(TimeSpan elapsedAnimationTime, bool loop);
    }

    public enum AvatarAnimationPreset
    {
        Stand0,
        Stand1,
        Stand2,
        Stand3,
    }

    // A preset animation of the avatar system: it has no frames of its own here.
    public class AvatarAnimation : IAvatarAnimation
    {
        public AvatarAnimation(AvatarAnimationPreset preset)
        {
        }

        public TimeSpan CurrentPosition { get; set; }

        public TimeSpan Length
        {
            get { return TimeSpan.Zero; }
        }

        /// <summary>
        /// This stub does nothing here, so CurrentPosition never moves; XNA's preset animations
        /// advance it.
        /// </summary>
        public void Update(TimeSpan elapsedAnimationTime, bool loop)
        {
        }
    }
}
