// Stand-in for the console's gamer services (Microsoft.Xna.Framework.GamerServices): sign-in,
// profiles, presence and privileges, which no package serves. One local profile, named after the
// machine's user, is signed in on PlayerIndex.One and to Live with every privilege.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum GamerPresenceMode
    {
        None = 0, AtMenu = 2, BattlingBoss = 3, CampaignMode = 4, ChallengeMode = 5, ConfiguringSettings = 6,
        CoOpLevel = 7, CoOpStage = 8, CornflowerBlue = 9, CustomizingPlayer = 10, DifficultyEasy = 11,
        DifficultyExtreme = 12, DifficultyHard = 13, DifficultyMedium = 14, EditingLevel = 15, ExplorationMode = 16,
        FoundSecret = 17, FreePlay = 18, GameOver = 19, InCombat = 20, InGameStore = 21, Level = 22, LocalCoOp = 23,
        LocalVersus = 24, LookingForGames = 25, Losing = 26, Multiplayer = 27, NearlyFinished = 28, NoMode = 29,
        OnARoll = 30, OnlineCoOp = 31, OnlineVersus = 32, Outnumbered = 33, Paused = 34, PlayingMinigame = 35,
        PlayingWithFriends = 36, PracticeMode = 37, PuzzleMode = 38, ScenarioMode = 39, Score = 40, ScoreIsTied = 41,
        SettingUpMatch = 42, SinglePlayer = 43, Stage = 44, StartingGame = 45, StoryMode = 46, StuckOnAHardBit = 47,
        SurvivalMode = 48, TimeAttack = 49, TryingForRecord = 50, TutorialMode = 51, VersusComputer = 52,
        VersusScore = 53, WaitingForPlayers = 54, WaitingInLobby = 55, WastingTime = 56, WatchingCredits = 57,
        WatchingCutscene = 58, Winning = 59, WonTheGame = 60
    }

    public enum GamerPrivilegeSetting { Blocked, Everyone, FriendsOnly }

    public class GamerPresence
    {
        public GamerPresenceMode PresenceMode { get; set; }
        public int PresenceValue { get; set; }
    }

    public class GamerPrivileges
    {
        public bool AllowOnlineSessions { get { return true; } }
        public bool AllowPurchaseContent { get { return true; } }
        public GamerPrivilegeSetting AllowCommunication { get { return GamerPrivilegeSetting.Everyone; } }
    }

    /// <summary>The local profile has no picture: GamerPicture is null, so the game uses its own.</summary>
    public class GamerProfile
    {
        public Texture2D GamerPicture { get { return null; } }
    }

    public abstract class Gamer
    {
        public string Gamertag { get; protected set; }

        public static SignedInGamerCollection SignedInGamers { get { return SignedInGamer.Collection; } }
    }

    public class SignedOutEventArgs : EventArgs
    {
        public SignedOutEventArgs(SignedInGamer gamer) { Gamer = gamer; }
        public SignedInGamer Gamer { get; private set; }
    }

    public class SignedInGamer : Gamer
    {
        internal static readonly SignedInGamerCollection Collection = new SignedInGamerCollection();
        private readonly GamerPresence mPresence = new GamerPresence();
        private readonly GamerPrivileges mPrivileges = new GamerPrivileges();

        internal SignedInGamer(string gamertag, PlayerIndex index)
        {
            Gamertag = gamertag;
            PlayerIndex = index;
        }

        public PlayerIndex PlayerIndex { get; private set; }
        /// <summary>
        /// Always true in this stub, whereas XNA reports whether the profile is really signed in to
        /// Live.
        /// </summary>
        public bool IsSignedInToLive { get { return true; } }
        public GamerPresence Presence { get { return mPresence; } }
        public GamerPrivileges Privileges { get { return mPrivileges; } }
        /// <summary>
        /// Each read builds a new random description here, so two reads can differ in body type.
        /// XNA returns the profile's own avatar.
        /// </summary>
        public AvatarDescription Avatar { get { return AvatarDescription.CreateRandom(); } }

        /// <summary>
        /// This stub gives an empty profile at once, whereas XNA fetches the gamer's profile data.
        /// </summary>
        public GamerProfile GetProfile() { return new GamerProfile(); }

        public static new SignedInGamerCollection SignedInGamers { get { return Collection; } }

        public static event EventHandler<SignedOutEventArgs> SignedOut;

        /// <summary>Signs the local profile out, as the console's Guide would; only a test calls it.</summary>
        public static void SignOut()
        {
            SignedInGamer gamer = Collection[PlayerIndex.One];
            if (gamer == null)
                return;
            Collection.Remove(gamer);
            EventHandler<SignedOutEventArgs> handler = SignedOut;
            if (handler != null)
                handler(null, new SignedOutEventArgs(gamer));
        }

        internal static void SignInLocalProfile()
        {
            if (Collection[PlayerIndex.One] == null)
                Collection.Add(new SignedInGamer(Environment.UserName, PlayerIndex.One));
        }

        static SignedInGamer()
        {
            SignInLocalProfile();
        }
    }

    public class SignedInGamerCollection : List<SignedInGamer>
    {
        public SignedInGamer this[PlayerIndex index]
        {
            get { return Find(g => g.PlayerIndex == index); }
        }
    }

    public enum MessageBoxIcon { None, Error, Warning, Alert }
}
