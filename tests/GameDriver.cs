using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework;
using GameLib.UI;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace Kuchibi.Tests
{
    /// <summary>
    /// Creates the game as Program.Main does, steps its frames and presses the controller stand-in's
    /// buttons. Saved data goes to a folder of its own, removed afterwards.
    /// </summary>
    public sealed class GameDriver : IDisposable
    {
        // MonoGame takes the first thread that uses it as its UI thread, and the GL context is
        // current there only: every game of the test run lives on this one thread.
        private static readonly BlockingCollection<Action> sUiQueue = new BlockingCollection<Action>();
        private static readonly MethodInfo sRunQueuedGraphicsWork =
            typeof(Game).Assembly.GetType("Microsoft.Xna.Framework.Threading").GetMethod("Run", BindingFlags.NonPublic | BindingFlags.Static);

        static GameDriver()
        {
            new Thread(() =>
            {
                foreach (Action action in sUiQueue.GetConsumingEnumerable())
                    action();
            }) { IsBackground = true, Name = "game" }.Start();
        }

        /// <summary>Runs the action on the game thread and waits for it.</summary>
        public static void OnGameThread(Action action)
        {
            ExceptionDispatchInfo error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                sUiQueue.Add(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null)
                error.Throw();
        }

        public KuchibiGame Game;
        public readonly string SaveFolder;

        /// <summary>Set before disposing when a later game of the same test reads the saved data.</summary>
        public bool KeepSaveFolder;

        public GameDriver(string saveFolder = null)
        {
            SaveFolder = saveFolder ?? Path.Combine(Path.GetTempPath(), "kuchibi-test-" + Guid.NewGuid().ToString("N"));
            StorageDevice.RootDirectory = SaveFolder;
            StorageDevice.Default.IsConnected = true;
            Guide.SimulateTrialMode = true;
            VirtualController.releaseAll();
            OnGameThread(() =>
            {
                Game = new KuchibiGame();
                Game.RunOneFrame();
            });
        }

        /// <summary>Steps frames as the SDL run loop does: events, one tick, then the graphics work other threads queued.</summary>
        public void Step(int frames = 1)
        {
            OnGameThread(() =>
            {
                for (int i = 0; i < frames; i++)
                    stepOnGameThread();
            });
        }

        private void stepOnGameThread()
        {
            StepOnGameThread(Game);
        }

        /// <summary>One frame of any game, on the game thread.</summary>
        public static void StepOnGameThread(Game game)
        {
            object platform = typeof(Game).GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game);
            platform.GetType().GetMethod("SdlRunLoop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(platform, null);
            game.RunOneFrame();
            sRunQueuedGraphicsWork.Invoke(null, null);
        }

        /// <summary>Steps until the condition holds; fails after maxFrames.</summary>
        public void StepUntil(Func<bool> condition, int maxFrames = 1500, string what = "condition")
        {
            bool reached = false;
            OnGameThread(() =>
            {
                for (int i = 0; i < maxFrames && !(reached = condition()); i++)
                    stepOnGameThread();
            });
            if (!reached)
                throw new TimeoutException("Not reached within " + maxFrames + " frames: " + what);
        }

        /// <summary>Holds the buttons for a few frames, then lets go and lets the game see the release.</summary>
        public void Press(Buttons buttons, int holdFrames = 3)
        {
            VirtualController.press(buttons);
            Step(holdFrames);
            VirtualController.release(buttons);
            Step(3);
        }

        /// <summary>Holds the left stick in a direction for a few frames, then centres it.</summary>
        public void Stick(Vector2 direction, int holdFrames = 3)
        {
            VirtualController.LeftStick = direction;
            Step(holdFrames);
            VirtualController.LeftStick = Vector2.Zero;
            // The stick reports a new push only once its repeat wait has passed at rest.
            Step(30);
        }

        /// <summary>Waits until a dialog of the type is on top and its show animation has run.</summary>
        public T WaitForDialog<T>(int maxFrames = 600) where T : class
        {
            StepUntil(() => Dialog is T, maxFrames, typeof(T).Name + " (on top: " + Dialog + ")");
            Step(60);
            return (T)(object)Dialog;
        }

        /// <summary>Moves the menu selection down by the given number of places and presses A.</summary>
        public void Choose(int placesDown)
        {
            for (int i = 0; i < placesDown; i++)
                Stick(new Vector2(0, -1));
            Press(Buttons.A);
        }

        /// <summary>Selects a menu entry by its place (the menu's own setSelectedChoice) and presses A.</summary>
        public void Select(int index)
        {
            OnGameThread(() => ((Kuchibi.UI.Dialog)Dialog).setSelectedChoice(index));
            Step(30);
            Press(Buttons.A);
        }

        /// <summary>From the main menu: Start Game, the mode (a new game where one is saved), the difficulty, then the messages that open play are closed.</summary>
        public BoardBase StartGame(Mode mode, GameDataBase.Difficulty difficulty)
        {
            Select(0);
            StepUntil(() => Dialog is Kuchibi.UI.KuchibiYesNoDialog || Dialog is Kuchibi.UI.GameModeDialog, 600, "mode choice");
            Step(60);
            if (Dialog is Kuchibi.UI.KuchibiYesNoDialog)
                Press(Buttons.B); // first visit: "no" leads to the mode choice
            WaitForDialog<Kuchibi.UI.GameModeDialog>();
            Select((int)mode);
            StepUntil(() => Dialog is Kuchibi.UI.KuchibiYesNoDialog || Dialog is Kuchibi.UI.DifficultyDialog, 600, "difficulty");
            Step(60);
            if (Dialog is Kuchibi.UI.KuchibiYesNoDialog)
                Press(Buttons.B); // a saved game of the mode: start a new one
            WaitForDialog<Kuchibi.UI.DifficultyDialog>();
            Select((int)difficulty);
            StepUntil(() => Game.Phase == Phase.PLAY, 600, "play");
            CloseMessages();
            return Game.getBoard();
        }

        /// <summary>Start opens the pause menu; its first entry goes back to the main menu past the auto-save notice.</summary>
        public void PauseAndGoBackToMainMenu()
        {
            Press(Buttons.Start);
            WaitForDialog<Kuchibi.UI.PauseDialog>();
            if (!Game.isPaused())
                throw new InvalidOperationException("the pause menu did not pause the game");
            Select(0);
            WaitForDialog<Kuchibi.UI.KuchibiConfirmDialog>();
            Press(Buttons.A);
            WaitForDialog<Kuchibi.UI.MainDialog>();
        }

        /// <summary>Closes the tutorial and help messages with A until play has gone on for two seconds without one.</summary>
        public void CloseMessages()
        {
            int quietFrames = 0;
            for (int i = 0; i < 3000 && quietFrames < 120; i++)
            {
                Step();
                if (Dialog != null)
                {
                    Step(60);
                    Press(Buttons.A);
                    quietFrames = 0;
                }
                else if (Game.getBoard().MyBoardPhase == BoardBase.BoardPhase.PLAY && !Game.isPaused())
                    quietFrames++;
                else
                    quietFrames = 0;
            }
            if (quietFrames < 120)
                throw new TimeoutException("play does not settle: " + Dialog);
        }

        /// <summary>A protected or private field of an object of the game, read for the tests.</summary>
        public static T Field<T>(object target, string name)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (field != null)
                    return (T)field.GetValue(target);
            }
            throw new MissingFieldException(target.GetType().Name, name);
        }

        public IDialog Dialog
        {
            get { return Game.Dialogs == null ? null : Game.Dialogs.getCurrent(); }
        }

        /// <summary>From the start: waits for "press Start", presses it, confirms the first zoom if asked, and waits for the main menu.</summary>
        public void ToMainMenu()
        {
            int frame = 0;
            StepUntil(() =>
            {
                // Start is held now and then until the profile has been taken.
                if (frame++ % 20 == 0)
                    VirtualController.press(Buttons.Start);
                else if (frame % 20 == 5)
                    VirtualController.release(Buttons.Start);
                return Game.GameInitComponent.Player != null;
            }, 2000, "profile taken");
            VirtualController.release(Buttons.Start);
            StepUntil(() => Dialog is Kuchibi.UI.MainDialog || zoomDefinitionShown(), 1500, "main menu or zoom");
            if (!(Dialog is Kuchibi.UI.MainDialog))
            {
                // A button already down when a screen first reads it counts as held over.
                Step(10);
                Press(Buttons.A);
                StepUntil(() => Dialog is Kuchibi.UI.MainDialog, 1500, "main menu");
            }
            // The menu's show animation runs before it takes input.
            Step(60);
        }

        private bool zoomDefinitionShown()
        {
            return InitState == GameLib.GameInitComponent.MainThreadAction.SET_TITLE_SAFE_ZOOM;
        }

        /// <summary>The init component's state (protected in the library, read for the tests).</summary>
        public GameLib.GameInitComponent.MainThreadAction InitState
        {
            get
            {
                return (GameLib.GameInitComponent.MainThreadAction)typeof(GameLib.GameInitComponent)
                    .GetField("mMainThreadAction", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .GetValue(Game.GameInitComponent);
            }
        }

        /// <summary>Disposes a game on the game thread so that the next one of the test run can start.</summary>
        public static void DisposeGame(Game game)
        {
            OnGameThread(() => game.Dispose());
            // MonoGame shuts OpenAL down with the game but keeps it marked as started; XNA assumed
            // one game a process. The next game of the test run starts it again.
            Type soundEffect = typeof(Microsoft.Xna.Framework.Audio.SoundEffect);
            FieldInfo state = soundEffect.GetField("_systemState", BindingFlags.NonPublic | BindingFlags.Static);
            state.SetValue(null, Enum.ToObject(state.FieldType, 0));
        }

        public void Dispose()
        {
            VirtualController.releaseAll();
            // The init component stays subscribed to the static SignedOut event; XNA ran one game
            // a process, so the next game of the test run must not reach this one through it.
            SignedInGamer.SignedOut -= (EventHandler<SignedOutEventArgs>)Delegate.CreateDelegate(typeof(EventHandler<SignedOutEventArgs>),
                Game.GameInitComponent, typeof(GameLib.GameInitComponent).GetMethod("receiveSignedOutEvent", BindingFlags.NonPublic | BindingFlags.Instance));
            DisposeGame(Game);
            if (KeepSaveFolder)
                return;
            try
            {
                Directory.Delete(SaveFolder, true);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }
}
