/*
 * Base for an XNA game laid out for a fixed 1280x720 screen, holding the graphics, font, audio,
 * dialog and save objects that other parts reach through its properties. Setup is staged: the
 * constructor configures the device and Initialize sets alpha blending. LoadContent builds the
 * sprite batch, standard font, message queue and init component, and loadContentAsyncPart1 loads
 * audio and controller fonts and registers the standard components. Standard components start off
 * and hidden and are switched as a group against saved states. Update pumps audio and tracks a
 * manual pause and a system pause, keeping gamer presence and rumble in step.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

using GameLib.IO;
using GameLib.UI;


namespace GameLib
{
    public abstract class GameBase : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// The width and height are consts, which are compile-time values. These statics therefore
        /// get 1280 and 720 even though the consts are declared further down.
        /// </summary>
        public static readonly Vector2 SCREEN_SIZE = new Vector2(GameBase.SCREEN_WIDTH, GameBase.SCREEN_HEIGHT);
        public static readonly Vector2 SCREEN_CENTER = new Vector2(GameBase.SCREEN_WIDTH / 2.0f,
            GameBase.SCREEN_HEIGHT / 2.0f);
        public static readonly Vector3 SCREEN_CENTER_V3 = new Vector3(GameBase.SCREEN_CENTER, 0.0f);
        public static readonly Rectangle SCREEN_AREA = new Rectangle(0, 0, GameBase.SCREEN_WIDTH,
            GameBase.SCREEN_HEIGHT);

        /// <summary>
        /// Single-character strings meant to be drawn with the controller fonts loaded in
        /// loadContentAsyncPart1. The same letter recurs across groups, so each string only has
        /// meaning together with the font its name gives.
        /// </summary>
        public const String A_BUTTON_IN_BUTTONS_FONT = "b";
        public const String B_BUTTON_IN_BUTTONS_FONT = "d";
        public const String X_BUTTON_IN_BUTTONS_FONT = "a";
        public const String Y_BUTTON_IN_BUTTONS_FONT = "c";
        public const String LB_BUTTON_IN_BUTTONS_FONT = "e";
        public const String RB_BUTTON_IN_BUTTONS_FONT = "f";
        public const String VERTICAL_SPACER_IN_BUTTONS_FONT = "g";

        public const String BACK_BUTTON_IN_SYS_BUTTONS_FONT = "a";
        public const String START_BUTTON_IN_SYS_BUTTONS_FONT = "b";
        public const String VERTICAL_SPACER_BUTTON_IN_SYS_BUTTONS_FONT = "c";

        public const String LB_RB_BUTTONS_IN_SYS_BUTTONS_B_FONT = "a";
        public const String LT_IN_SYS_BUTTONS_B_FONT = "b";
        public const String RT_IN_SYS_BUTTONS_B_FONT = "c";
        public const String VERTICAL_SPACER_BUTTON_IN_SYS_BUTTONS_B_FONT = "d";

        public const String LEFT_STICK_IN_STICKS_FONT = "a";
        public const String RIGHT_STICK_IN_STICKS_FONT = "b";
        public const String GUIDE_BUTTON_IN_STICKS_FONT = "c";
        public const String VERTICAL_SPACER_BUTTON_IN_STICKS_FONT = "d";

        public const String LEFT_IN_ARROWS_FONT = "a";
        public const String RIGHT_IN_ARROWS_FONT = "b";

        public const String UP_IN_ARROWS_FONT = "a";
        public const String DOWN_IN_ARROWS_FONT = "b";
        public const String VERTICAL_SPACER_IN_ARROWS_FONT = "c";

        public const int SCREEN_WIDTH = 1280;
        public const int SCREEN_HEIGHT = 720;
        public const int SCREEN_CENTER_X = SCREEN_WIDTH / 2;
        public const int SCREEN_CENTER_Y = SCREEN_HEIGHT / 2;
        /// <summary>
        /// The cast comes first so the division is done in floating point. 1280 / 720 is about
        /// 1.778, while integer division would give 1.
        /// </summary>
        public const float SCREEN_RATIO =  ((float) SCREEN_WIDTH / SCREEN_HEIGHT);

        private String mDefaultFontName;
        private String mAudioEngineName;
        private String mWaveBankName;
        private String mSoundBankName;
        private WaveBank mWaveBank;
        /// <summary>
        /// Update order handed to the GameAsComponentWrapper registered in loadContentAsyncPart1.
        /// </summary>
        private int mGameUpdateOrder;

        /// <summary>
        /// Set by unpauseGameAfterAllButtonsReleased. Update then unpauses once the pad shows no
        /// pressed buttons.
        /// </summary>
        private bool mUnpauseGameAfterAllButtonsReleased;

        protected Vector3 mCameraPos;

        /// <summary>
        /// Saved enabled and visible state for each registered standard component. Only components
        /// in this map are touched by the group switches.
        /// </summary>
        private System.Collections.Generic.Dictionary<GameComponent, ComponentState> mStandardComponents;

        // MESSAGE BOXES -----------------------------------
        //
        protected MessageBoxQueue mMessageBoxQueue;

        // PLAYERS AND LIVE --------------------------------
        //
        private GamerServicesComponent mGamerServicesComponent;
        /// <summary>
        /// The value setGamerPresence returned when the game switched to Paused. It is written back
        /// when that pause ends.
        /// </summary>
        private GamerPresenceMode mOriginalPresenceModeInUnpausedState;
        /// <summary>
        /// Set while the window is inactive or the gamepad is disconnected. It is independent of
        /// mPaused, which pauseGame sets, and isPaused reports either one.
        /// </summary>
        protected bool mPausedBySystem;
        protected bool mPaused;

        // CLOUD SAVE --- FOR SAVING AND LOADING -----------
        //
        protected SaveWorker mSaveWorker;

        /// <summary>
        /// The gamepad that Update polls for connection and button state.
        /// </summary>
        protected PlayerIndex mPlayerIndex;

        public abstract String GameName
        {
            get;
        }

        public abstract String getResourceText(String key);

        protected abstract GameInitComponent createGameInitComponent();

        public abstract void loadContentAsyncPart2();

        public abstract void loadPlayerData();

        public SaveWorker SaveWorker
        {
            get
            {
                return this.mSaveWorker;
            }
        }

        public PlayerIndex PlayerIndex
        {
            get
            {
                return this.mPlayerIndex;
            }
            set
            {
                this.mPlayerIndex = value;
            }
        }

        // GRAPHICS ----------------------------------------
        //
        protected Vector3 mLookAt;
        public Vector3 LookAt
        {
            get
            {
                return mLookAt;
            }
        }

        protected Matrix mView, mProjection;
        public Matrix View
        {
            get
            {
                return mView;
            }
        }

        protected BoundingFrustum mBoundingFrustum;
        public BoundingFrustum BoundingFrustum
        {
            get
            {
                return this.mBoundingFrustum;
            }
        }

        protected DialogContainer mDialogs;
        public DialogContainer Dialogs
        {
            get
            {
                return this.mDialogs;
            }
        }

        // AUDIO -------------------------------------------
        //
        protected AudioEngine mAudioEngine;
        public AudioEngine AudioEngine
        {
            get
            {
                return this.mAudioEngine;
            }
        }

        protected SoundBank mSoundBank;
        public SoundBank SoundBank
        {
            get
            {
                return this.mSoundBank;
            }
        }

        // FONTS AND TEXT DRAWING --------------------------
        //
        protected SpriteBatch mSpriteBatch;
        public Matrix Projection
        {
            get
            {
                return this.mProjection;
            }
        }

        public SpriteBatch SpriteBatch
        {
            get
            {
                return this.mSpriteBatch;
            }
        }

        protected SpriteFont mStandardFont;
        public SpriteFont StandardFont
        {
            get
            {
                return this.mStandardFont;
            }
        }

        protected SpriteFont mXBoxButtonsFont;
        public SpriteFont XBoxButtonsFont
        {
            get
            {
                return this.mXBoxButtonsFont;
            }
        }

        protected static SpriteFont mXBoxSysButtonsFont;
        public SpriteFont XBoxSysButtonsFont
        {
            get
            {
                return GameBase.mXBoxSysButtonsFont;
            }
        }

        protected static SpriteFont mXBoxSysButtonsBFont;
        public SpriteFont XBoxSysButtonsBFont
        {
            get
            {
                return GameBase.mXBoxSysButtonsBFont;
            }
        }

        protected static SpriteFont mXBoxSticksFont;
        public SpriteFont XBoxSticksFont
        {
            get
            {
                return GameBase.mXBoxSticksFont;
            }
        }

        protected static SpriteFont mXBoxStickArrowsLeftRightFont;
        public SpriteFont XBoxStickArrowsLeftRightFont
        {
            get
            {
                return GameBase.mXBoxStickArrowsLeftRightFont;
            }
        }

        protected static SpriteFont mXBoxStickArrowsUpDownFont;
        public SpriteFont XBoxStickArrowsUpDownFont
        {
            get
            {
                return GameBase.mXBoxStickArrowsUpDownFont;
            }
        }

        public MessageBoxQueue MessageBoxQueue
        {
            get
            {
                return this.mMessageBoxQueue;
            }
        }

        protected GameInitComponent mGameInitComponent;
        public GameInitComponent GameInitComponent
        {
            get
            {
                return this.mGameInitComponent;
            }
        }

        /// <summary>
        /// Empty audio names make loadContentAsyncPart1 skip the audio engine and banks, leaving
        /// those properties null.
        /// </summary>
        public GameBase(int gameUpdateOrder, String defaultFontName)
            : this(gameUpdateOrder, defaultFontName, "", "", "")
        {
        }

        public GameBase(int gameUpdateOrder, String defaultFontName,
            String audioEngineName, String waveBankName, String soundBankName)
        {
            // The back buffer matches the fixed SCREEN_WIDTH by SCREEN_HEIGHT layout that the
            // screen constants assume.
            GraphicsDeviceManager g = new GraphicsDeviceManager(this);
            g.PreferMultiSampling = true;
            g.PreferredBackBufferWidth = GameBase.SCREEN_WIDTH;
            g.PreferredBackBufferHeight = GameBase.SCREEN_HEIGHT;

            this.mGameUpdateOrder = gameUpdateOrder;
            this.mDefaultFontName = defaultFontName;
            this.mAudioEngineName = audioEngineName;
            this.mWaveBankName = waveBankName;
            this.mSoundBankName = soundBankName;

            this.mGamerServicesComponent = new GamerServicesComponent(this);
            this.Components.Add(this.mGamerServicesComponent);
        }

        protected override void Initialize()
        {
            // Set before base.Initialize, which in XNA calls LoadContent, so every content load
            // resolves under this folder.
            Content.RootDirectory = "Content";

            // blending setup
            // source blend is how the pixel currently on the screen will be blended (needed for alpha)
            // dest. blend is the source that's blended to that surface
            //
            GraphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
            // Together these give standard alpha blending. A drawn pixel contributes its color
            // times its alpha, and the existing pixel keeps the rest; alpha 0.25 gives 25% new and
            // 75% old.
            GraphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;
            GraphicsDevice.RenderState.BlendFunction = BlendFunction.Add; // default

            GraphicsDevice.RenderState.AlphaBlendEnable = true;

            base.Initialize();
        }

        protected override void Draw(GameTime gameTime)
        {
            // Runs before base.Draw so it takes effect before any component draws.
            // mGameInitComponent exists from LoadContent on.
            this.mGameInitComponent.prepareForTitleSafeZoomDraw();
            base.Draw(gameTime);
        }

        protected override void LoadContent()
        {
            // --- CLOUD SAVE ---
            //
            this.mSaveWorker = new SaveWorker(this);

            // --- GRAPHICS ---
            //
            this.mProjection = Matrix.CreatePerspectiveFieldOfView(
                MathHelper.ToRadians(45), GameBase.SCREEN_RATIO, 1.0f, 1000.0f);

            // --- TEXT ---
            //
            this.mSpriteBatch = new SpriteBatch(this.GraphicsDevice);

            this.mStandardFont = this.Content.Load<SpriteFont>(
                this.mDefaultFontName);
            // Characters missing from the font are drawn as '?' instead of making SpriteFont
            // throw.
            this.mStandardFont.DefaultCharacter = new char?('?');

            // --- STANDARD COMPONENTS ---
            //
            this.mStandardComponents = new System.Collections.Generic.Dictionary<GameComponent, ComponentState>();

            this.mMessageBoxQueue = new MessageBoxQueue(this);

            // The subclass supplies this component. While it is enabled, Update skips all input
            // and pause handling.
            this.mGameInitComponent = this.createGameInitComponent();

            // --- GAME INITIALIZATION ---
            //
            this.mGameInitComponent.startInitialization();
        }

        /// <summary>
        /// While false, standardComponentEnabledStateChanged undoes any Enabled change on a
        /// registered component and stores the requested value for the next
        /// setStandardComponentsEnabled(true).
        /// </summary>
        private bool mStandardComponentsEnabled = true; // intern: da man Components-Listener nicht löschen kann
                                                        // muss ich einen anderen Weg finden, wenn ich nicht will
                                                        // dass Components bei jedem Zustandswechsel neu disabled/enabled
                                                        // werden
        public void registerStandardComponent(GameComponent component)
        {
            // Current and original states are recorded before the component is forced off. The
            // handler is attached only after Enabled is set to false, so that switch is not
            // intercepted. Registering the same component twice throws from Dictionary.Add.
            if (component is DrawableGameComponent)
            {
                this.mStandardComponents.Add(component, new ComponentState(component.Enabled,
                    ((DrawableGameComponent) component).Visible)
                );

                ((DrawableGameComponent)component).Visible = false;
            }
            else
            {
                this.mStandardComponents.Add(component, new ComponentState(component.Enabled, false));
            }

            component.Enabled = false;
            component.EnabledChanged += this.standardComponentEnabledStateChanged;

            this.Components.Add(component);
        }

        public void standardComponentEnabledStateChanged(Object sender, EventArgs args)
        {
            // Records the requested value, then flips it back with the handler detached so the
            // revert does not re-enter here. For example, while disabled, setting Enabled = true
            // stores true but leaves the component off, and enabling the group later turns it on.
            if (!this.mStandardComponentsEnabled)
            {
                GameComponent g = (GameComponent)sender;
                this.mStandardComponents[g].mEnabled = g.Enabled;
                g.EnabledChanged -= this.standardComponentEnabledStateChanged;
                g.Enabled = !g.Enabled;
                g.EnabledChanged += this.standardComponentEnabledStateChanged;
            }
        }

        public void setStandardComponentsEnabled(Boolean enabled)
        {
            // es ist eigentlich sinnlos, das so anzulegen da dies bei jedem
            // Zustandswechsel gemacht wird
            //
            this.mStandardComponentsEnabled = true; // <<== !

            if (enabled)
            {
                foreach (GameComponent c in this.Components)
                {
                    if (this.mStandardComponents.ContainsKey(c))
                    {
                        c.Enabled = this.mStandardComponents[c].mEnabled;
                    }
                }
            }
            else
            {
                foreach (GameComponent c in this.Components)
                {
                    if (this.mStandardComponents.ContainsKey(c))
                    {
                        // Saves the live state before switching off. Two disables in a row save
                        // false over it, so the next enable leaves such components off.
                        this.mStandardComponents[c].mEnabled = c.Enabled;
                        c.Enabled = false;
                    }
                }
            }

            // siehe Kommentar oben
            //
            this.mStandardComponentsEnabled = enabled;
        }

        /// <summary>
        /// Same save-and-restore as setStandardComponentsEnabled, but for Visible and only on
        /// DrawableGameComponents. No handler guards Visible changes made while hidden.
        /// </summary>
        public void setStandardComponentsVisible(Boolean visible)
        {
            if (visible)
            {
                foreach (GameComponent c in this.Components)
                {
                    if (c is DrawableGameComponent && this.mStandardComponents.ContainsKey(c))
                    {
                        ((DrawableGameComponent)c).Visible = this.mStandardComponents[c].mVisible;
                    }
                }
            }
            else
            {
                foreach (GameComponent c in this.Components)
                {
                    if (c is DrawableGameComponent && this.mStandardComponents.ContainsKey(c))
                    {
                        this.mStandardComponents[c].mVisible = ((DrawableGameComponent)c).Visible;
                        ((DrawableGameComponent)c).Visible = false;
                    }
                }
            }
        }

        public void resetStandardComponents()
        {
            // Lets Enabled changes through again until the next group disable.
            this.mStandardComponentsEnabled = true;

            foreach (GameComponent g in this.Components)
            {
                if (this.mStandardComponents.ContainsKey(g))
                {
                    // The registration-time states become the saved values, but every component is
                    // left off and hidden. The next enable and show calls bring those states back.
                    ComponentState c = this.mStandardComponents[g];
                    c.mEnabled = c.mOriginallyEnabled;
                    g.Enabled = false;

                    if (g is DrawableGameComponent)
                    {
                        c.mVisible = c.mOriginallyVisible;
                        ((DrawableGameComponent)g).Visible = false;
                    }
                }
            }
        }

        public virtual void loadContentAsyncPart1()
        {
            // --- SOUND ---
            //
            if (this.mAudioEngineName.Length > 0)
            {
                // XACT files are loaded from Content/Audio by name, with fixed extensions for
                // engine settings, wave bank and sound bank. The wave and sound bank names are
                // used as given.
                this.mAudioEngine = new AudioEngine("Content/Audio/" + this.mAudioEngineName + ".xgs");
                this.mWaveBank = new WaveBank(this.mAudioEngine, "Content/Audio/" + this.mWaveBankName + ".xwb");
                this.mSoundBank = new SoundBank(this.mAudioEngine, "Content/Audio/" + this.mSoundBankName + ".xsb");
            }

            this.mXBoxButtonsFont = this.Content.Load<SpriteFont>(
                "Fonts/xboxControllerButtons50");

            // These five fonts are static, so all GameBase instances share them, while the buttons
            // font above is per instance.
            GameBase.mXBoxSysButtonsFont = this.Content.Load<SpriteFont>(
                "Fonts/xboxControllerSysButtons50");

            GameBase.mXBoxSysButtonsBFont = this.Content.Load<SpriteFont>(
                "Fonts/xboxControllerSysButtonsB50");

            GameBase.mXBoxSticksFont = this.Content.Load<SpriteFont>(
                "Fonts/xboxControllerSticks50");

            GameBase.mXBoxStickArrowsLeftRightFont = this.Content.Load<SpriteFont>(
                "Fonts/xboxControllerStickArrowsLeftRight50");

            GameBase.mXBoxStickArrowsUpDownFont = this.Content.Load<SpriteFont>(
                "Fonts/xboxControllerStickArrowsUpDown50");

            // Created here rather than in LoadContent, so Dialogs stays null until this method has
            // run.
            this.mDialogs = new DialogContainer(this);

            // --- STANDARD application components ---
            //
            this.registerStandardComponent(this.mDialogs);
            // Like the dialog container, the game wrapper starts disabled and hidden until the
            // standard components are switched on.
            this.registerStandardComponent(new GameAsComponentWrapper(this.mGameUpdateOrder, this));
        }

        public virtual void resetGameToDetectPlayerState()
        {
            // Clears the manual pause and any pending button-release unpause directly. Unlike
            // unpauseGame, it does not restore gamer presence or resume rumble.
            this.mPaused = false;
            this.mUnpauseGameAfterAllButtonsReleased = false;

            // alle Dialog-Container schließen wenn das Hauptprogramm
            // hierhin zurückkehrt
            //
            this.mDialogs.hideAllDialogs();
        }

        // LOGIK und STANDARD COMPONENTS
        //
        protected override void Update(GameTime gameTime)
        {
            // man muss das AudioEngine Object updaten
            //
            if (this.mAudioEngine != null)
            {
                // XACT expects AudioEngine.Update once per frame.
                this.mAudioEngine.Update();
            }

            // An inactive window counts as a system pause. While the init component is enabled,
            // input and pause handling are skipped entirely.
            if (this.IsActive)
            {
                // inaktiv machen während Spielstand geladen wird
                //
                if (!this.mGameInitComponent.Enabled)
                {
                    // Button Abfragen
                    //
                    GamePadState curState = Microsoft.Xna.Framework.Input.GamePad.GetState(this.mPlayerIndex);
                    if (curState.IsConnected)
                    {
                        // Reconnection ends the system pause. Presence and rumble are restored
                        // only when the game is not also paused manually, since that pause keeps
                        // them paused.
                        if (this.mPausedBySystem)
                        {
                            this.mPausedBySystem = false;
                            if (!this.mPaused)
                            {
                                this.mGameInitComponent.setGamerPresence(this.mOriginalPresenceModeInUnpausedState);
                                GameLib.GamePad.RumbleManager.pause(false);
                            }
                        }

                        if (this.mPaused && this.mUnpauseGameAfterAllButtonsReleased)
                        {
                            // wenn keine Buttons mehr gedrückt werden
                            // wird das Spiel fortgesetzt
                            //
                            ButtonState none = ButtonState.Released;
                            GamePadButtons b = curState.Buttons;
                            // ButtonState.Released is 0 and Pressed is 1, so the OR of these eight
                            // buttons is Released only when none is held. With A held, the result
                            // is Pressed and the unpause waits.
                            if ((b.A | curState.Buttons.B | curState.Buttons.X 
                                | curState.Buttons.Y | curState.Buttons.Start 
                                | curState.Buttons.Back | curState.Buttons.LeftShoulder
                                | curState.Buttons.RightShoulder) == none)
                            {
                                this.mUnpauseGameAfterAllButtonsReleased = false;
                                this.unpauseGame();
                            }
                        }
                    }
                    else
                    {
                        // A disconnected pad starts the system pause.
                        this.updateWhilePausedBySystem(gameTime);
                    }
                }
            }
            else
            {
                // Fenster verkleinert, usw.
                //
                this.updateWhilePausedBySystem(gameTime);
            }

            // Runs last so the components update with this frame's pause state.
            base.Update(gameTime);
        }

        private void updateWhilePausedBySystem(GameTime gameTime)
        {
            // Acts only on the transition into the system pause. If the game is already paused
            // manually, pauseGame has already saved the presence mode and paused rumble, so they
            // are left alone here.
            if (!this.mPausedBySystem)
            {
                this.mPausedBySystem = true;
                if (!this.mPaused)
                {
                    // Rich presence wird auch im pause-vermerktem Zustand aktualisiert
                    // 
                    this.mOriginalPresenceModeInUnpausedState =
                        this.mGameInitComponent.setGamerPresence(
                        GamerPresenceMode.Paused);

                    GameLib.GamePad.RumbleManager.pause(true);
                }
            }
        }

        public Boolean isPaused()
        {
            // True for either a manual or a system pause.
            return this.mPaused || this.mPausedBySystem;
        }

        public virtual void pauseGame()
        {
            // Repeated calls do nothing, so the saved presence mode is not overwritten with
            // Paused.
            if (!this.mPaused)
            {
                this.mPaused = true;

                // Rich presence wird auch im pause-vermerktem Zustand aktualisiert
                //
                this.mOriginalPresenceModeInUnpausedState =
                    this.mGameInitComponent.setGamerPresence(
                    GamerPresenceMode.Paused);

                GameLib.GamePad.RumbleManager.pause(true);
            }
        }

        public virtual void unpauseGame()
        {
            // Ends only a manual pause. A system pause stays until the pad is connected again and
            // the window is active.
            if (this.mPaused)
            {
                this.mPaused = false;

                // Rich Presence nur bei aktivem Unpause setzen
                //
                this.mGameInitComponent.setGamerPresence(this.mOriginalPresenceModeInUnpausedState);

                GameLib.GamePad.RumbleManager.pause(false);
            }
        }

        public void unpauseGameAfterAllButtonsReleased()
        {
            // Takes effect in Update only while paused manually, with the pad connected and the
            // init component disabled.
            this.mUnpauseGameAfterAllButtonsReleased = true;
        }

        public virtual void cleanupAfterCrash()
        {
            // stop saving
            if (this.mSaveWorker != null)
            {
                // Any exception from the abort is discarded so this cleanup does not throw from
                // here.
                try
                {
                    this.mSaveWorker.abortImmediately();
                }
                catch (Exception)
                {
                }
            }
        }

        // Shortcut für Implementierung von Programmteilen
        public Boolean canExchangeTopScores()
        {
            SignedInGamer updatedGamer = this.mGameInitComponent.Player;
            // The order matters: the null check short-circuits before the property reads that
            // follow it.
            return (!Guide.IsTrialMode
                && updatedGamer != null
                && updatedGamer.IsSignedInToLive
                && updatedGamer.Privileges.AllowOnlineSessions);
        }

        /// <summary>
        /// A class rather than a struct, so assignments through the dictionary indexer change the
        /// stored entry. mEnabled and mVisible hold the last saved state, and the Originally fields
        /// hold the state at registration for resetStandardComponents.
        /// </summary>
        private class ComponentState
        {
            public ComponentState(Boolean enabled, Boolean visible)
            {
                this.mEnabled = enabled;
                this.mVisible = visible;

                this.mOriginallyEnabled = enabled;
                this.mOriginallyVisible = visible;
            }

            public Boolean mEnabled;
            public Boolean mVisible;
            public Boolean mOriginallyEnabled;
            public Boolean mOriginallyVisible;
        }
    }
}
