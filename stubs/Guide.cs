// Stand-in for the console's Guide (Microsoft.Xna.Framework.GamerServices.Guide): message boxes,
// sign-in, storage device selector, marketplace and friend messages, which no package serves.
// Message boxes are written to the console and answered with the focused button on a later frame,
// as the console's Guide completes them; IsVisible stays true until then. The marketplace answers
// unpaid: IsTrialMode stays true unless a test's own call sets SimulateTrialMode.
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        private class GuideResult : IAsyncResult
        {
            public object AsyncState { get; set; }
            public WaitHandle AsyncWaitHandle { get { return mWait; } }
            public bool CompletedSynchronously { get { return false; } }
            public bool IsCompleted { get; set; }
            public object Result;
            public AsyncCallback Callback;
            public long Frame;
            private readonly ManualResetEvent mWait = new ManualResetEvent(false);
            public void complete() { IsCompleted = true; mWait.Set(); }
        }

        private static readonly object SYNC = new object();
        private static readonly List<GuideResult> sPending = new List<GuideResult>();
        private static long sFrame;

        /// <summary>Trial unless a test's own call sets it to false; nothing in the game can.</summary>
        public static bool SimulateTrialMode { get; set; } = true;

        public static bool IsTrialMode { get { return SimulateTrialMode; } }

        public static bool IsVisible
        {
            get { lock (SYNC) return sPending.Count > 0; }
        }

        /// <summary>The button index a test wants the next message box answered with (null: the focused one).</summary>
        public static int? NextMessageBoxAnswer { get; set; }

        /// <summary>The title of the last message box shown, for a test to read.</summary>
        public static string LastMessageBoxTitle { get; private set; }

        private static IAsyncResult begin(object result, AsyncCallback callback, object state)
        {
            GuideResult r = new GuideResult { AsyncState = state, Result = result, Callback = callback };
            lock (SYNC)
            {
                if (sPending.Count > 0)
                    throw new InvalidOperationException("The Guide is already visible.");
                r.Frame = sFrame;
                sPending.Add(r);
            }
            return r;
        }

        public static IAsyncResult BeginShowMessageBox(PlayerIndex player, string title, string text,
            IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            List<string> buttonList = new List<string>(buttons);
            Console.WriteLine("[Guide] " + icon + " message box: " + title);
            Console.WriteLine("[Guide]   " + text);
            Console.WriteLine("[Guide]   buttons: " + string.Join(" | ", buttonList) + " (focused: " + focusButton + ")");
            int answer = NextMessageBoxAnswer ?? focusButton;
            NextMessageBoxAnswer = null;
            LastMessageBoxTitle = title;
            Console.WriteLine("[Guide]   answered: " + (answer < buttonList.Count ? buttonList[answer] : answer.ToString()));
            return begin((int?)answer, callback, state);
        }

        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return (int?)((GuideResult)result).Result;
        }

        public static IAsyncResult BeginShowStorageDeviceSelector(AsyncCallback callback, object state)
        {
            return begin(StorageDevice.Default, callback, state);
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return (StorageDevice)((GuideResult)result).Result;
        }

        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            begin(null, delegate { SignedInGamer.SignInLocalProfile(); }, null);
        }

        /// <summary>The marketplace stand-in sells nothing: the game stays in trial mode.</summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
            Console.WriteLine("[Guide] marketplace: nothing can be bought here; the game stays a trial.");
            begin(null, null, null);
        }

        public static void ShowComposeMessage(PlayerIndex player, string text, IEnumerable<Gamer> recipients)
        {
            Console.WriteLine("[Guide] compose message: " + text);
            begin(null, null, null);
        }

        /// <summary>Called once a frame by GamerServicesComponent: completes what was begun on an earlier frame.</summary>
        internal static void update()
        {
            List<GuideResult> done = new List<GuideResult>();
            lock (SYNC)
            {
                sFrame++;
                done.AddRange(sPending.FindAll(r => r.Frame < sFrame));
                sPending.RemoveAll(r => r.Frame < sFrame);
            }
            foreach (GuideResult r in done)
            {
                r.complete();
                if (r.Callback != null)
                    r.Callback(r);
            }
        }
    }
}
