/*
 * Runs a game's startup sequence as a per-frame state machine: splash screen, game data loading,
 * detecting which controller pressed Start, profile sign-in, storage device choice, player data
 * loading and an optional screen-shrink ("title safe zoom") adjustment. Background threads do the
 * slow loading and move mMainThreadAction forward, and Update acts on the current value each
 * frame. The SYNC lock is shared by Update, Draw and most thread callbacks that change the state.
 * After startup the component stays registered and can shrink the whole game's output into a
 * centred rectangle. It also shows a player panel, handles sign-out and runs storage selection
 * again during play.
 */
namespace GameLib
{
  using System;
  using System.Threading;
  using Microsoft.Xna.Framework;
  using Microsoft.Xna.Framework.Audio;
  using Microsoft.Xna.Framework.Content;
  using Microsoft.Xna.Framework.Graphics;
  using Microsoft.Xna.Framework.GamerServices;
  using Microsoft.Xna.Framework.Input;
  using Microsoft.Xna.Framework.Storage;
  using GamePad;
  using IO;
  using Scene;
  using Animation;
  using Animation.Predef;
  using UI;

  /// <summary>
  /// Abstract base that subclasses complete by supplying the messages, content loading and drawing
  /// for each phase. startInitialization must be called after construction to begin the sequence;
  /// until then the state stays NONE and only the splash animations run.
  /// </summary>
  public abstract class GameInitComponent : Background
  {
    /// <summary>
    /// Also reused as the divisor in the corner sprite blink alpha calculation in Draw.
    /// </summary>
    private const int MINIMUM_MESSAGE_SHOW_TIME = 1000;
    /// <summary>
    /// Compared with mShowTimeCounter.Elapsed in the HIDE_SPLASH_SCREEN state; that counter is
    /// created in the constructor, so the splash time is counted from construction.
    /// </summary>
    private const float SPLASH_SCREEN_DURATION = 4000f;
    protected const float FADE_IN_FADE_OUT_DURATION = 0.5f;
    /// <summary>
    /// Zoom factors run from 0 (full 1280x720 screen, no scaling) to this value (most shrunk).
    /// </summary>
    public const int MAX_TITLE_SAFE_ZOOM = 8;
    /// <summary>
    /// Width removed per zoom step; 32 by 18 keeps the 16:9 shape of 1280x720.
    /// </summary>
    private const int HORIZONTAL_TITLE_SAFE_ZOOM_STEP = 32;
    private const int VERTICAL_TITLE_SAFE_ZOOM_STEP = 18;
    private const int TITLE_SAFE_OUTER_RECTANGLE_GAP = 3;
    private const int TITLE_SAFE_INNER_RECTANGLE_GAP = 7;
    protected GameBase mMyGame;
    private string mSelectCue;
    private string mChangeCue;
    private Sprite mSplashScreen;
    private bool mLoadPart1Complete;
    /// <summary>
    /// One-shot delay that runs a callback when it expires; Update advances it and drops it once
    /// expired.
    /// </summary>
    private GameTimer mDelayTimer;
    /// <summary>
    /// Measures how long the current phase has lasted, used to enforce minimum display times; null
    /// while no minimum applies.
    /// </summary>
    private TimeCounter mShowTimeCounter;
    private AlphaFadeOut mSplashScreenFadeOut;
    /// <summary>
    /// Current step of the state machine, read by Update and Draw and written both there and from
    /// background threads and system callbacks.
    /// </summary>
    protected MainThreadAction mMainThreadAction;
    protected int mMinimumLoadGameDataMessage = 1000;
    protected int mMinimumLoadPlayerDataMessage = 1000;
    private StickControl mStick = StickControl.getControl(StickControl.St.ANY);
    private GameLib.GamePad.ButtonControl mAButton = GameLib.GamePad.ButtonControl.getControl(GameLib.GamePad.ButtonControl.Bt.A);
    private GameLib.GamePad.ButtonControl mBackButton = GameLib.GamePad.ButtonControl.getControl(GameLib.GamePad.ButtonControl.Bt.BACK);
    private GraphicsDevice mGraphics;
    /// <summary>
    /// Off-screen target the game renders into while a zoom factor above 0 is active; Draw then
    /// scales it into the title safe rectangle.
    /// </summary>
    private RenderTarget2D mRenderTarget;
    /// <summary>
    /// Negative means not yet defined, which makes setTitleSafeZoom start the adjustment screen.
    /// </summary>
    private int mTitleSafeZoomFactor;
    private Texture2D mTitleSafeRectangleSprite;
    private Texture2D mTitleSafeCornerSprite;
    private TitleSafeRectangle mTitleSafeRectangle;
    private Nullable<Color> mTitleSafeOuterFrameColor;
    private Nullable<Color> mTitleSafeInnerFrameColor;
    /// <summary>
    /// Set when the adjustment screen was opened during startup, so that confirming it still calls
    /// initComplete once.
    /// </summary>
    private bool mIsZoomDefinitionDuringInitialStartup;
    private Frame mPlayerDisplay;
    private bool mShowPlayerDisplay;
    /// <summary>
    /// Set when Back has triggered on the player panel; the change of player is carried out on a
    /// later frame.
    /// </summary>
    private bool mPlayerChangeInitiated;
    private OptionsData mOptionsData;
    private PlayerIndex mPlayerIndex;
    private SignedInGamer mPlayer;
    private Texture2D mGamerPicture;
    /// <summary>
    /// Guards mMainThreadAction and related fields between the game loop and the loader and
    /// callback threads.
    /// </summary>
    private object SYNC = new object();

    /// <summary>
    /// Precomputed rectangles for one zoom factor: the scaled area plus a thin outer frame and a
    /// thicker inner frame drawn just inside it.
    /// </summary>
    private struct TitleSafeRectangle
    {
      public Rectangle mRectangle;
      public Rectangle mInnerFrameTop;
      public Rectangle mInnerFrameBottom;
      public Rectangle mInnerFrameRight;
      public Rectangle mInnerFrameLeft;
      public Rectangle mOuterFrameTop;
      public Rectangle mOuterFrameBottom;
      public Rectangle mOuterFrameRight;
      public Rectangle mOuterFrameLeft;

      /// <summary>
      /// For example, zoomFactor 8 gives width 1280-256=1024 and height 720-144=576, centred at
      /// x=128, y=72; the outer frame bars are 3 px thick on its edge, and the inner bars are 7 px
      /// thick and inset by 3 px.
      /// </summary>
      public TitleSafeRectangle( int zoomFactor )
      {
        int width = 1280 - (zoomFactor * HORIZONTAL_TITLE_SAFE_ZOOM_STEP);
        int height = 720 - (zoomFactor * VERTICAL_TITLE_SAFE_ZOOM_STEP);
        int x = (1280 - width) / 2;
        int y = (720 - height) / 2;
        this.mRectangle = new Rectangle( x, y, width, height );
        this.mInnerFrameTop = new Rectangle( x + TITLE_SAFE_OUTER_RECTANGLE_GAP, y + TITLE_SAFE_OUTER_RECTANGLE_GAP, width - (2 * TITLE_SAFE_OUTER_RECTANGLE_GAP), TITLE_SAFE_INNER_RECTANGLE_GAP );
        this.mInnerFrameBottom = new Rectangle( x + TITLE_SAFE_OUTER_RECTANGLE_GAP, (y + height) - TITLE_SAFE_INNER_RECTANGLE_GAP - TITLE_SAFE_OUTER_RECTANGLE_GAP, width - (2 * TITLE_SAFE_OUTER_RECTANGLE_GAP), TITLE_SAFE_INNER_RECTANGLE_GAP );
        // Side bars start below the top bars and stop above the bottom bars, so the height
        // subtracts both bar thicknesses twice; at factor 8 that is 576-20=556.
        this.mInnerFrameRight = new Rectangle( (x + width) - TITLE_SAFE_INNER_RECTANGLE_GAP - TITLE_SAFE_OUTER_RECTANGLE_GAP, y + TITLE_SAFE_INNER_RECTANGLE_GAP + TITLE_SAFE_OUTER_RECTANGLE_GAP, TITLE_SAFE_INNER_RECTANGLE_GAP, (height - (2 * TITLE_SAFE_INNER_RECTANGLE_GAP)) - (2 * TITLE_SAFE_OUTER_RECTANGLE_GAP) );
        this.mInnerFrameLeft = new Rectangle( x + TITLE_SAFE_OUTER_RECTANGLE_GAP, y + TITLE_SAFE_INNER_RECTANGLE_GAP + TITLE_SAFE_OUTER_RECTANGLE_GAP, TITLE_SAFE_INNER_RECTANGLE_GAP, (height - (2 * TITLE_SAFE_INNER_RECTANGLE_GAP)) - (2 * TITLE_SAFE_OUTER_RECTANGLE_GAP) );
        this.mOuterFrameTop = new Rectangle( x, y, width, TITLE_SAFE_OUTER_RECTANGLE_GAP );
        this.mOuterFrameBottom = new Rectangle( x, (y + height) - TITLE_SAFE_OUTER_RECTANGLE_GAP, width, TITLE_SAFE_OUTER_RECTANGLE_GAP );
        this.mOuterFrameRight = new Rectangle( (x + width) - TITLE_SAFE_OUTER_RECTANGLE_GAP, y + TITLE_SAFE_OUTER_RECTANGLE_GAP, TITLE_SAFE_OUTER_RECTANGLE_GAP, height - (2 * TITLE_SAFE_OUTER_RECTANGLE_GAP) );
        this.mOuterFrameLeft = new Rectangle( x, y + TITLE_SAFE_OUTER_RECTANGLE_GAP, TITLE_SAFE_OUTER_RECTANGLE_GAP, height - (2 * TITLE_SAFE_OUTER_RECTANGLE_GAP) );
      }
    }

    /// <summary>
    /// Steps of the startup state machine; NONE means waiting for a thread, timer or system
    /// callback to set the next step.
    /// </summary>
    public enum MainThreadAction
    {
      NONE                                                                             = 0,
      HIDE_SPLASH_SCREEN                                                               = 1,
      FINISH_GAME_DATA_LOADING                                                         = 2,
      DETECT_PLAYER                                                                    = 3,
      SIGN_IN_PLAYER                                                                   = 4,
      SELECT_STORAGE_DEVICE                                                            = 5,
      FINISH_INITIALIZATION                                                            = 6,
      /// <summary>
      /// Startup finished; the component then only draws the player panel and the scaled output.
      /// </summary>
      INIT_COMPLETE                                                                    = 7,
      SET_TITLE_SAFE_ZOOM                                                              = 8,
      /// <summary>
      /// Same handling as SELECT_STORAGE_DEVICE, but setStorageDevice reports the result to the
      /// save worker instead of loading data.
      /// </summary>
      IN_GAME_SELECT_STORAGE_DEVICE                                                    = 9,
    }

    /// <summary>
    /// Runs on a background thread started by startInitialization, before the game's own first
    /// loading part.
    /// </summary>
    protected abstract void loadContentAsync();

    protected abstract void drawForGameInit( GameTime gameTime );

    /// <summary>
    /// Returns how long to wait before the next step; 0 or less moves on at once.
    /// </summary>
    protected abstract int showLoadingGameDataMessage();

    protected abstract void showDefineZoomMessage( bool firstGameStart );

    protected abstract Texture2D getTitleSafeCornerSprite();

    public OptionsData OptionsData { get { return this.mOptionsData; } }

    public PlayerIndex PlayerIndex { get { return this.mPlayerIndex; } }

    public SignedInGamer Player { get { return this.mPlayer; } }

    public Texture2D GamerPicture { get { return this.mGamerPicture; } }

    /// <summary>
    /// Falls back to a resource text when no profile is signed in, so callers always get a
    /// displayable name.
    /// </summary>
    public string Gamertag
    {
      get
      {
        if ( this.mPlayer == null )
          return this.mMyGame.getResourceText( "gameInit_msg_noProfileGamertag" );
        return this.mPlayer.Gamertag;
      }
    }

    /// <summary>
    /// The background starts black and switches to backgroundColor only when the splash zoom
    /// animation ends. Passing null for the outer frame color turns the zoom feature off, as
    /// loadDataFromStorageDevice then forces factor 0. Draw also uses both frame colors through
    /// .Value while adjusting.
    /// </summary>
    public GameInitComponent( string selectCue, string changeCue, Color backgroundColor, Nullable<Color> titleSafeOuterFrameColor, Nullable<Color> titleSafeInnerFrameColor, GameBase myGame ) : base( Color.Black, myGame )
    {
      this.mMyGame = myGame;
      this.mGraphics = this.mMyGame.GraphicsDevice;
      this.mSelectCue = selectCue;
      this.mChangeCue = changeCue;
      this.mTitleSafeOuterFrameColor = titleSafeOuterFrameColor;
      this.mTitleSafeInnerFrameColor = titleSafeInnerFrameColor;
      // Registers itself with the game, so Update and Draw are called each frame without further
      // setup.
      this.mMyGame.Components.Add( this );
      this.mShowTimeCounter = new TimeCounter();
      this.mSplashScreen = new Sprite( "Images/dalriNoSplashScreen", GameBase.SCREEN_CENTER, Color.White, myGame.Content );
      // Starts invisible so the fade-in animation can bring it up.
      this.mSplashScreen.Alpha = 0f;
      this.addSprite( mSplashScreen );
      AlphaFadeIn fadeIn = new AlphaFadeIn( this.mSplashScreen, FADE_IN_FADE_OUT_DURATION, FADE_IN_FADE_OUT_DURATION );
      fadeIn.start();
      this.mAnimations.add( fadeIn );
      UniformScaleAnimation zoomOut = new UniformScaleAnimation();
      zoomOut.scale( this.mSplashScreen, 4.0f, 1.0f, 0.9f, new float[] { 1.0f } );
      zoomOut.EndDelegate = delegate( float totalProgress )
      {
        this.mColor = backgroundColor;
      };
      this.mAnimations.add( zoomOut );
      // Created now but started only in Update once the splash time has passed.
      this.mSplashScreenFadeOut = new AlphaFadeOut( this.mSplashScreen, FADE_IN_FADE_OUT_DURATION );
      this.mAnimations.add( this.mSplashScreenFadeOut );
      // Static event, so this handler sees sign-outs of any profile; receiveSignedOutEvent filters
      // for the current player.
      SignedInGamer.SignedOut += new EventHandler<SignedOutEventArgs>( this.receiveSignedOutEvent );
      // Highest draw order makes this component draw after all others, which the scaled blit in
      // Draw depends on.
      this.DrawOrder = int.MaxValue;
    }

    public override void Update( GameTime gameTime )
    {
      float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
      // After startup, while the player panel is shown, input only controls changing the player,
      // and the state machine below does not run.
      if ( this.mShowPlayerDisplay && this.mMainThreadAction == MainThreadAction.INIT_COMPLETE )
      {
        if ( ! this.mPlayerChangeInitiated )
        {
          // A Back press only arms the change; the switch happens on a later frame.
          if ( this.mBackButton.isTriggered( Microsoft.Xna.Framework.Input.GamePad.GetState( this.mPlayerIndex ), elapsedSeconds ) )
            this.mPlayerChangeInitiated = true;
        }
        else
        {
          GamePadState gamePadState = Microsoft.Xna.Framework.Input.GamePad.GetState( this.mPlayerIndex );
          GamePadButtons gamePadButtons = gamePadState.Buttons;
          // Once armed, the first frame where Start is not held plays the select cue and restarts
          // player detection.
          if ( gamePadButtons.Start == ButtonState.Released )
          {
            if ( this.mSelectCue != null )
              this.mMyGame.SoundBank.PlayCue( this.mSelectCue );
            this.returnToPlayerDetectPage();
          }
        }
      }
      else
      {
        // Held for the whole step so background threads cannot change the state halfway through a
        // frame.
        lock ( this.SYNC )
        {
          base.Update( gameTime );
          if ( this.mDelayTimer != null )
          {
            this.mDelayTimer.update( elapsedSeconds );
            if ( this.mDelayTimer.isExpired() )
              this.mDelayTimer = null;
          }
          if ( this.mShowTimeCounter != null )
            this.mShowTimeCounter.update( gameTime );
          switch ( this.mMainThreadAction )
          {
            case MainThreadAction.HIDE_SPLASH_SCREEN:
              // The fade-out's end delegate shows the loading message and then, directly or after
              // the returned delay, moves to FINISH_GAME_DATA_LOADING with a fresh counter for the
              // minimum message time.
              if ( this.mShowTimeCounter.Elapsed >= SPLASH_SCREEN_DURATION )
              {
                this.mShowTimeCounter = null;
                this.mSplashScreenFadeOut.start();
                this.mSplashScreenFadeOut.EndDelegate = delegate( float totalProgress )
                {
                  TimerExpiredDelegate expiredDelegate = delegate()
                    {
                      this.mMainThreadAction = MainThreadAction.FINISH_GAME_DATA_LOADING;
                      this.mShowTimeCounter = new TimeCounter();
                    };
                  int messageTime = this.showLoadingGameDataMessage();
                  if ( messageTime > 0 )
                    this.mDelayTimer = new GameTimer( messageTime, expiredDelegate );
                  else
                    expiredDelegate();
                };
                // NONE stops this branch from running again while the fade-out plays.
                this.mMainThreadAction = MainThreadAction.NONE;
              }
              break;

            case MainThreadAction.FINISH_GAME_DATA_LOADING:
              // Waits for both the loader thread's first part and the minimum time the loading
              // message must stay visible.
              if ( this.mLoadPart1Complete && this.mShowTimeCounter.Elapsed >= this.mMinimumLoadGameDataMessage )
              {
                this.mShowTimeCounter = null;
                this.mMainThreadAction = MainThreadAction.NONE;
                this.detectPlayer( false );
              }
              break;

            case MainThreadAction.DETECT_PLAYER:
              // Controllers are polled only while no system overlay is open, so presses meant for
              // the overlay are not taken as Start.
              if ( ! Guide.IsVisible )
              {
                // Checks all four controllers each frame; the one pressing Start becomes the
                // active player.
                for ( PlayerIndex index = PlayerIndex.One; index <= PlayerIndex.Four; index++ )
                {
                  GamePadState gamePadState = Microsoft.Xna.Framework.Input.GamePad.GetState( index );
                  if ( gamePadState.IsConnected )
                  {
                    GamePadButtons gamePadButtons = gamePadState.Buttons;
                    if ( gamePadButtons.Start == ButtonState.Pressed )
                    {
                      this.mPlayerIndex = index;
                      this.mMyGame.PlayerIndex = index;
                      if ( this.mSelectCue != null )
                        this.mMyGame.SoundBank.PlayCue( this.mSelectCue );
                      // A controller with no signed-in profile gives null here, which leads to the
                      // sign-in overlay.
                      this.mPlayer = SignedInGamer.SignedInGamers[ this.mPlayerIndex ];
                      if ( this.mPlayer != null )
                      {
                        this.mPlayer.Presence.PresenceMode = GamerPresenceMode.AtMenu;
                        this.showStorageDeviceSelector();
                      }
                      else
                      {
                        try
                        {
                          // Asks for a single profile, not limited to online ones. If the call
                          // throws, the state stays DETECT_PLAYER and detection keeps going.
                          Guide.ShowSignIn( 1, false );
                          this.mMainThreadAction = MainThreadAction.SIGN_IN_PLAYER;
                        }
                        catch ( Exception )
                        {
                        }
                      }
                    }
                  }
                }
              }
              break;

            case MainThreadAction.SIGN_IN_PLAYER:
              // Runs once the sign-in overlay has closed and checks whether a profile is now
              // signed in on the chosen controller.
              if ( ! Guide.IsVisible )
              {
                this.mPlayer = SignedInGamer.SignedInGamers[ this.mPlayerIndex ];
                if ( this.mPlayer != null )
                {
                  this.mPlayer.Presence.PresenceMode = GamerPresenceMode.AtMenu;
                  this.showStorageDeviceSelector();
                }
                else
                {
                  this.mMainThreadAction = MainThreadAction.NONE;
                  // Asks whether to go on without a profile: choice 0 continues to storage
                  // selection with mPlayer null, and any other answer or a cancel returns to
                  // detection.
                  this.mMyGame.MessageBoxQueue.addMessage( this.mMyGame.getResourceText( "gameInit_noProfileDialog_title" ), this.mMyGame.getResourceText( "gameInit_noProfileDialog_msg" ), new string[] { this.mMyGame.getResourceText( "gameInit_noProfileDialog_choice_1" ), this.mMyGame.getResourceText( "gameInit_noProfileDialog_choice_2" ) }, 1, MessageBoxQueue.Icon.QUESTION,
                    delegate( IAsyncResult callbackResult )
                    {
                      if ( callbackResult.IsCompleted )
                      {
                        int? callbackDialogResult = Guide.EndShowMessageBox( callbackResult );
                        if ( callbackDialogResult.HasValue && callbackDialogResult.Value == 0 )
                          this.showStorageDeviceSelector();
                        else
                          this.mMainThreadAction = MainThreadAction.DETECT_PLAYER;
                      }
                    },
                    null
                  );
                }
              }
              break;

            case MainThreadAction.SELECT_STORAGE_DEVICE:
            case MainThreadAction.IN_GAME_SELECT_STORAGE_DEVICE:
              if ( ! Guide.IsVisible )
              {
                // A null counter means no minimum wait, as for in-game selection; otherwise the
                // loading-player message must have been shown long enough.
                if ( this.mShowTimeCounter == null || this.mShowTimeCounter.Elapsed >= this.mMinimumLoadPlayerDataMessage )
                {
                  this.mShowTimeCounter = null;
                  this.mMyGame.SaveWorker.startStopwatch();
                  try
                  {
                    // The current state goes along as the async state so setStorageDevice can tell
                    // startup from in-game selection.
                    Guide.BeginShowStorageDeviceSelector( this.setStorageDevice, this.mMainThreadAction );
                    this.mMainThreadAction = MainThreadAction.NONE;
                  }
                  catch ( Exception )
                  {
                    this.mMyGame.SaveWorker.stopStopwatch();
                  }
                }
              }
              break;

            case MainThreadAction.FINISH_INITIALIZATION:
              // setTitleSafeZoom either finishes, leaving INIT_COMPLETE, or opens the adjustment
              // screen, leaving SET_TITLE_SAFE_ZOOM, in which case initComplete waits until the
              // player confirms.
              this.setTitleSafeZoom();
              if ( this.mMainThreadAction == MainThreadAction.INIT_COMPLETE )
                this.initComplete();
              else
                this.mIsZoomDefinitionDuringInitialStartup = true;
              break;

            case MainThreadAction.SET_TITLE_SAFE_ZOOM:
              GamePadState gamePadState2 = Microsoft.Xna.Framework.Input.GamePad.GetState( this.mPlayerIndex );
              if ( gamePadState2.IsConnected )
              {
                if ( this.mAButton.isTriggered( gamePadState2, elapsedSeconds ) )
                {
                  // Saves the chosen factor to the options data off the game thread.
                  new Thread( delegate()
                    {
                      Thread.CurrentThread.SetProcessorAffinity( new int[] { 4 } );
                      this.mOptionsData.TitleSafeZoomFactor = this.mTitleSafeZoomFactor;
                    }
                  ).Start();
                  // The factor is now 0 or more, so this applies it and leaves the adjustment
                  // screen.
                  this.setTitleSafeZoom();
                  if ( this.mIsZoomDefinitionDuringInitialStartup )
                  {
                    this.initComplete();
                    this.mIsZoomDefinitionDuringInitialStartup = false;
                  }
                  if ( this.mSelectCue != null )
                    this.mMyGame.SoundBank.PlayCue( this.mSelectCue );
                }
                else
                {
                  StickControl.Dir stickDirection = this.mStick.getStickDirection2UpDown( gamePadState2, elapsedSeconds );
                  // Up lowers the factor, which enlarges the rectangle toward full screen; down
                  // shrinks it, up to MAX_TITLE_SAFE_ZOOM. Each change rebuilds the rectangles.
                  if ( StickControl.isUp( stickDirection ) )
                  {
                    if ( this.mTitleSafeZoomFactor > 0 )
                    {
                      this.mTitleSafeZoomFactor--;
                      this.mTitleSafeRectangle = new TitleSafeRectangle( this.mTitleSafeZoomFactor );
                      if ( this.mChangeCue != null )
                        this.mMyGame.SoundBank.PlayCue( this.mChangeCue );
                    }
                  }
                  else if ( StickControl.isDown( stickDirection ) )
                  {
                    if ( this.mTitleSafeZoomFactor < GameInitComponent.MAX_TITLE_SAFE_ZOOM )
                    {
                      this.mTitleSafeZoomFactor++;
                      this.mTitleSafeRectangle = new TitleSafeRectangle( this.mTitleSafeZoomFactor );
                      if ( this.mChangeCue != null )
                        this.mMyGame.SoundBank.PlayCue( this.mChangeCue );
                    }
                  }
                }
              }
              break;
          }
        }
      }
    }

    public override void Draw( GameTime gameTime )
    {
      lock ( this.SYNC )
      {
        // The lock stops the state from changing between drawing the phase screen and ending the
        // sprite batch.
        switch ( this.mMainThreadAction )
        {
          default:
            base.Draw( gameTime );
            this.drawForGameInit( gameTime );
            break;

          case MainThreadAction.SET_TITLE_SAFE_ZOOM:
            base.Draw( gameTime );
            this.drawForGameInit( gameTime );
            // Frame bars stretch the loaded plain texture over each precomputed rectangle: outer
            // color first, then inner color.
            this.mSpriteBatch.Begin( SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState );
            this.mSpriteBatch.Draw( this.mTitleSafeRectangleSprite, this.mTitleSafeRectangle.mOuterFrameTop, this.mTitleSafeOuterFrameColor.Value );
            this.mSpriteBatch.Draw( this.mTitleSafeRectangleSprite, this.mTitleSafeRectangle.mOuterFrameRight, this.mTitleSafeOuterFrameColor.Value );
            this.mSpriteBatch.Draw( this.mTitleSafeRectangleSprite, this.mTitleSafeRectangle.mOuterFrameBottom, this.mTitleSafeOuterFrameColor.Value );
            this.mSpriteBatch.Draw( this.mTitleSafeRectangleSprite, this.mTitleSafeRectangle.mOuterFrameLeft, this.mTitleSafeOuterFrameColor.Value );
            this.mSpriteBatch.Draw( this.mTitleSafeRectangleSprite, this.mTitleSafeRectangle.mInnerFrameTop, this.mTitleSafeInnerFrameColor.Value );
            this.mSpriteBatch.Draw( this.mTitleSafeRectangleSprite, this.mTitleSafeRectangle.mInnerFrameRight, this.mTitleSafeInnerFrameColor.Value );
            this.mSpriteBatch.Draw( this.mTitleSafeRectangleSprite, this.mTitleSafeRectangle.mInnerFrameBottom, this.mTitleSafeInnerFrameColor.Value );
            this.mSpriteBatch.Draw( this.mTitleSafeRectangleSprite, this.mTitleSafeRectangle.mInnerFrameLeft, this.mTitleSafeInnerFrameColor.Value );
            if ( this.mTitleSafeCornerSprite != null )
            {
              Color cornerSpriteColor = Color.White;
              // The corners stay opaque white except from 600 ms into each even second, when they
              // fade.
              if ( ( gameTime.TotalGameTime.Seconds % 2 ) == 0 )
              {
                int gameMilliseconds = gameTime.TotalGameTime.Milliseconds;
                if ( gameMilliseconds >= 600 )
                {
                  // For example, at 700 ms this gives (700-600)*2.5=250, below 500, so alpha is
                  // (1000-250)*255/1000=191.
                  gameMilliseconds = (int)( (float)( gameMilliseconds - 600 ) * 2.5f );
                  if ( gameMilliseconds < 500 )
                    cornerSpriteColor.PackedValue = (uint)( 0x00FFFFFF + ( ( ( MINIMUM_MESSAGE_SHOW_TIME - gameMilliseconds ) * 255 / MINIMUM_MESSAGE_SHOW_TIME ) << 24 ) );
                  else
                    cornerSpriteColor.PackedValue = (uint)( 0x00FFFFFF + ( ( ( gameMilliseconds - MINIMUM_MESSAGE_SHOW_TIME ) * 255 / MINIMUM_MESSAGE_SHOW_TIME ) << 24 ) );
                }
              }
              this.mSpriteBatch.Draw( this.mTitleSafeCornerSprite, new Vector2( this.mTitleSafeRectangle.mRectangle.X, this.mTitleSafeRectangle.mRectangle.Y ), cornerSpriteColor );
              // The same corner texture is mirrored so each copy points into its own corner of the
              // rectangle.
              this.mSpriteBatch.Draw( this.mTitleSafeCornerSprite, new Vector2( ( this.mTitleSafeRectangle.mRectangle.X + this.mTitleSafeRectangle.mRectangle.Width ) - this.mTitleSafeCornerSprite.Width, this.mTitleSafeRectangle.mRectangle.Y ), null, cornerSpriteColor, 0f, Vector2.Zero, 1f, SpriteEffects.FlipHorizontally, 0f );
              this.mSpriteBatch.Draw( this.mTitleSafeCornerSprite, new Vector2( this.mTitleSafeRectangle.mRectangle.X, ( this.mTitleSafeRectangle.mRectangle.Y + this.mTitleSafeRectangle.mRectangle.Height ) - this.mTitleSafeCornerSprite.Height ), null, cornerSpriteColor, 0f, Vector2.Zero, 1f, SpriteEffects.FlipVertically, 0f );
              this.mSpriteBatch.Draw( this.mTitleSafeCornerSprite, new Vector2( ( this.mTitleSafeRectangle.mRectangle.X + this.mTitleSafeRectangle.mRectangle.Width ) - this.mTitleSafeCornerSprite.Width, ( this.mTitleSafeRectangle.mRectangle.Y + this.mTitleSafeRectangle.mRectangle.Height ) - this.mTitleSafeCornerSprite.Height ), null, cornerSpriteColor, 0f, Vector2.Zero, 1f, SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically, 0f );
            }
            this.mSpriteBatch.End();
            break;

          case MainThreadAction.INIT_COMPLETE:
            if ( this.mShowPlayerDisplay )
            {
              this.mSpriteBatch.Begin( SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState );
              this.mPlayerDisplay.draw();
              this.mSpriteBatch.End();
            }
            // The game has drawn into mRenderTarget since prepareForTitleSafeZoomDraw. This
            // switches back to the screen, clears the borders to black and draws that image scaled
            // into the title safe rectangle.
            if ( this.mTitleSafeZoomFactor > 0 )
            {
              this.mGraphics.SetRenderTarget( 0, null );
              this.mGraphics.Clear( Color.Black );
              this.mSpriteBatch.Begin( SpriteBlendMode.None, SpriteSortMode.Deferred, SaveStateMode.SaveState );
              this.mSpriteBatch.Draw( this.mRenderTarget.GetTexture(), this.mTitleSafeRectangle.mRectangle, Color.White );
              this.mSpriteBatch.End();
            }
            break;
        }
      }
    }

    /// <summary>
    /// Needs to be called before the game draws each frame so its output lands in the render
    /// target; it does nothing unless startup is complete and the zoom factor is above 0.
    /// </summary>
    public void prepareForTitleSafeZoomDraw()
    {
      lock ( this.SYNC )
      {
        if ( this.mMainThreadAction == MainThreadAction.INIT_COMPLETE && this.mTitleSafeZoomFactor > 0 )
          this.mGraphics.SetRenderTarget( 0, this.mRenderTarget );
      }
    }

    /// <summary>
    /// Loads on a background thread. HIDE_SPLASH_SCREEN is set after the subclass content loads and
    /// before the game's first part loads, so the splash timing can begin while loading goes on,
    /// and mLoadPart1Complete marks when that first part is done.
    /// </summary>
    public void startInitialization()
    {
      new Thread( delegate()
        {
          Thread.CurrentThread.SetProcessorAffinity( new int[] { 4 } );
          this.loadContentAsync();
          lock ( this.SYNC )
            this.mMainThreadAction = MainThreadAction.HIDE_SPLASH_SCREEN;
          this.mMyGame.loadContentAsyncPart1();
          lock ( this.SYNC )
            this.mLoadPart1Complete = true;
        }
      ).Start();
    }

    /// <summary>
    /// Also callable after startup, for example from an options menu, with
    /// deactivateStandardComponents true to hide the rest of the game while adjusting.
    /// </summary>
    public void startTitleSafeZoomDefinition( bool deactivateStandardComponents )
    {
      this.Visible = true;
      this.Enabled = true;
      // An undefined (negative) factor starts at the smallest rectangle.
      if ( this.mTitleSafeZoomFactor < 0 )
        this.mTitleSafeZoomFactor = GameInitComponent.MAX_TITLE_SAFE_ZOOM;
      this.mTitleSafeRectangle = new TitleSafeRectangle( this.mTitleSafeZoomFactor );
      this.mMainThreadAction = MainThreadAction.SET_TITLE_SAFE_ZOOM;
      // The message gets true when called from startup, where standard components are left as they
      // are.
      this.showDefineZoomMessage( ! deactivateStandardComponents );
      if ( deactivateStandardComponents )
      {
        this.mMyGame.setStandardComponentsEnabled( false );
        this.mMyGame.setStandardComponentsVisible( false );
      }
      // Drawing goes straight to the screen while adjusting, so any render target set earlier is
      // unset.
      if ( this.mRenderTarget != null )
        this.mGraphics.SetRenderTarget( 0, null );
    }

    protected virtual void initComplete()
    {
    }

    /// <summary>
    /// Delay in the same units as GameTimer; 0 moves on without waiting.
    /// </summary>
    protected virtual int showLoadingPlayerDataMessage()
    {
      return 0;
    }

    protected virtual int showPressStartToBeginMessage( bool afterSignout )
    {
      return 0;
    }

    /// <summary>
    /// Clears the storage device and player before asking again for Start, so nothing from the
    /// previous player carries over.
    /// </summary>
    private void detectPlayer( bool afterSignout )
    {
      this.mMyGame.SaveWorker.StorageDevice = null;
      this.mPlayer = null;
      TimerExpiredDelegate expiredDelegate = delegate()
        {
          this.mMainThreadAction = MainThreadAction.DETECT_PLAYER;
        };
      int messageTime = this.showPressStartToBeginMessage( afterSignout );
      if ( messageTime > 0 )
        this.mDelayTimer = new GameTimer( messageTime, expiredDelegate );
      else
        expiredDelegate();
    }

    /// <summary>
    /// Callback for the storage selector, run from a system callback rather than from Update. A
    /// connected device either loads data (startup) or reports success to the save worker
    /// (in-game).
    /// </summary>
    protected void setStorageDevice( IAsyncResult result )
    {
      if ( result.IsCompleted )
      {
        this.mMyGame.SaveWorker.stopStopwatch();
        lock ( this.SYNC )
        {
          StorageDevice storageDevice = Guide.EndShowStorageDeviceSelector( result );
          this.mMyGame.SaveWorker.StorageDevice = storageDevice;
          if ( storageDevice != null && storageDevice.IsConnected )
          {
            if ( ( MainThreadAction )result.AsyncState == MainThreadAction.SELECT_STORAGE_DEVICE )
              this.loadDataFromStorageDevice( storageDevice );
            else
              this.mMyGame.SaveWorker.storageSelectionCompleted( true );
          }
          else if ( ( MainThreadAction )result.AsyncState == MainThreadAction.SELECT_STORAGE_DEVICE )
          {
            this.mMyGame.MessageBoxQueue.addMessage( this.mMyGame.getResourceText( "saveWorker_noDeviceSelectedDialog_title" ), this.mMyGame.getResourceText( "saveWorker_noDeviceSelectedDialog_msg" ), new string[] { this.mMyGame.getResourceText( "saveWorker_noDeviceSelectedDialog_choice_1" ), this.mMyGame.getResourceText( "saveWorker_noDeviceSelectedDialog_choice_2" ) }, 1, MessageBoxQueue.Icon.QUESTION,
              delegate( IAsyncResult callbackResult )
              {
                if ( callbackResult.IsCompleted )
                {
                  int? callbackDialogResult = Guide.EndShowMessageBox( callbackResult );
                  if ( callbackDialogResult.HasValue && callbackDialogResult.Value == 0 )
                    loadDataFromStorageDevice( null );
                  else
                  {
                    lock ( this.SYNC )
                      this.mMainThreadAction = MainThreadAction.SELECT_STORAGE_DEVICE;
                  }
                }
              },
              null
            );
          }
          else
            this.mMyGame.SaveWorker.storageSelectionCompleted( false );
        }
      }
    }

    /// <summary>
    /// Runs the second loading part, the options and the player data on a background thread, then
    /// sets FINISH_INITIALIZATION. With no outer frame color the zoom factor is forced to 0 and no
    /// options data is read.
    /// </summary>
    private void loadDataFromStorageDevice( StorageDevice device )
    {
      new Thread( delegate()
        {
          Thread.CurrentThread.SetProcessorAffinity( new int[] { 4 } );
          try
          {
            this.mMyGame.loadContentAsyncPart2();
            if ( ! this.mTitleSafeOuterFrameColor.HasValue )
              this.mTitleSafeZoomFactor = 0;
            else
            {
              this.mOptionsData = new OptionsData( device, SavedDataBase.getGameDataStorageContainerName( this.mMyGame ) );
              this.mTitleSafeZoomFactor = this.mOptionsData.TitleSafeZoomFactor;
              this.mTitleSafeRectangleSprite = this.mMyGame.Content.Load<Texture2D>( "Images/white" );
              this.mTitleSafeCornerSprite = this.getTitleSafeCornerSprite();
            }
            this.mMyGame.loadPlayerData();
            lock ( this.SYNC )
              this.mMainThreadAction = MainThreadAction.FINISH_INITIALIZATION;
          }
          catch ( StorageDeviceNotConnectedException )
          {
            this.mMyGame.MessageBoxQueue.addMessage( this.mMyGame.getResourceText( "saveWorker_deviceRemovedDuringLoadDialog_title" ), this.mMyGame.getResourceText( "saveWorker_deviceRemovedDuringLoadDialog_msg" ), MessageBoxQueue.OK_BUTTON, 0, MessageBoxQueue.Icon.RED_X,
              delegate( IAsyncResult callbackResult )
              {
                lock ( this.SYNC )
                  this.mMainThreadAction = MainThreadAction.SELECT_STORAGE_DEVICE;
              },
              null
            );
          }
        }
      ).Start();
    }

    /// <summary>
    /// Only reacts once startup has reached completion or the adjustment screen, and only to the
    /// current player's sign-out.
    /// </summary>
    protected void receiveSignedOutEvent( object sender, SignedOutEventArgs args )
    {
      lock ( this.SYNC )
        if ( this.mMainThreadAction == MainThreadAction.INIT_COMPLETE || this.mMainThreadAction == MainThreadAction.SET_TITLE_SAFE_ZOOM )
          if ( args.Gamer == this.mPlayer )
            this.returnToPlayerDetectPage();
    }

    /// <summary>
    /// Clears the player panel, resets the game and its standard components and starts detection
    /// again with the after-sign-out message. It re-enables this component because setTitleSafeZoom
    /// and hidePlayerDisplay may have turned it off.
    /// </summary>
    public void returnToPlayerDetectPage()
    {
      this.mPlayerDisplay = null;
      this.mShowPlayerDisplay = false;
      this.mPlayerChangeInitiated = false;
      this.mMyGame.resetGameToDetectPlayerState();
      this.mMyGame.resetStandardComponents();
      this.detectPlayer( true );
      this.Enabled = true;
      this.Visible = true;
    }

    /// <summary>
    /// Enables this component so Update runs the selector step while the rest of the game is
    /// paused.
    /// </summary>
    public void prepareForInGameStorageDeviceSelection()
    {
      lock ( this.SYNC )
      {
        this.Enabled = true;
        this.mMyGame.setStandardComponentsEnabled( false );
      }
    }

    public void performInGameStorageDeviceSelection()
    {
      lock ( this.SYNC )
      {
        // A null counter skips the minimum message wait in the selector step.
        this.mShowTimeCounter = null;
        this.mMainThreadAction = MainThreadAction.IN_GAME_SELECT_STORAGE_DEVICE;
      }
    }

    /// <summary>
    /// Restores normal play; the selection result itself has already gone to the save worker from
    /// setStorageDevice.
    /// </summary>
    public void completeInGameStorageDeviceSelection()
    {
      lock ( this.SYNC )
      {
        this.Enabled = false;
        this.mMyGame.setStandardComponentsEnabled( true );
        this.mMainThreadAction = MainThreadAction.INIT_COMPLETE;
      }
    }

    /// <summary>
    /// Returns the previous mode so the caller can restore it; with no profile nothing changes and
    /// None is returned.
    /// </summary>
    public GamerPresenceMode setGamerPresence( GamerPresenceMode mode, Nullable<int> value = null )
    {
      if ( this.mPlayer != null )
      {
        GamerPresenceMode oldMode = this.mPlayer.Presence.PresenceMode;
        this.mPlayer.Presence.PresenceMode = mode;
        if ( value != null )
          this.mPlayer.Presence.PresenceValue = (int)value;
        return oldMode;
      }
      return GamerPresenceMode.None;
    }

    /// <summary>
    /// Set to NONE at once so Update does not call this again while the thread runs. The thread
    /// loads the profile picture, or a default picture if there is none or the request fails, then
    /// waits for the loading-player message before moving to SELECT_STORAGE_DEVICE.
    /// </summary>
    private void showStorageDeviceSelector()
    {
      this.mMainThreadAction = MainThreadAction.NONE;
      new Thread( delegate()
        {
          Thread.CurrentThread.SetProcessorAffinity( new int[] { 4 } );
          this.mGamerPicture = null;
          try
          {
            if ( this.mPlayer != null )
            {
              GamerProfile gamerProfile = this.mPlayer.GetProfile();
              if ( gamerProfile != null )
                this.mGamerPicture = gamerProfile.GamerPicture;
            }
          }
          catch
          {
          }
          if ( this.mGamerPicture == null )
            this.mGamerPicture = this.mMyGame.Content.Load<Texture2D>( "Images/noProfileGamerpic" );
          TimerExpiredDelegate expiredDelegate = delegate()
            {
              this.mShowTimeCounter = new TimeCounter();
              this.mMainThreadAction = MainThreadAction.SELECT_STORAGE_DEVICE;
            };
          int messageTime = this.showLoadingPlayerDataMessage();
          if ( messageTime > 0 )
          {
            this.mDelayTimer = new GameTimer( messageTime, expiredDelegate );
            this.mMainThreadAction = MainThreadAction.NONE;
          }
          else
            expiredDelegate();
        }
      ).Start();
    }

    /// <summary>
    /// A negative factor with zoom enabled opens the adjustment screen instead of finishing.
    /// Otherwise it applies the factor, restores the standard components and sets INIT_COMPLETE.
    /// </summary>
    private void setTitleSafeZoom()
    {
      if ( this.mTitleSafeZoomFactor < 0 && this.mTitleSafeOuterFrameColor.HasValue )
      {
        this.startTitleSafeZoomDefinition( false );
        return;
      }
      // Update is no longer needed after startup; Visible stays on only when the scaled blit is
      // needed.
      this.Enabled = false;
      if ( this.mTitleSafeZoomFactor > 0 )
      {
        this.mTitleSafeRectangle = new TitleSafeRectangle( this.mTitleSafeZoomFactor );
        if ( this.mRenderTarget == null )
        {
          PresentationParameters parameters = this.mGraphics.PresentationParameters;
          // Sized like the back buffer, so the game draws at full size before Draw scales it down.
          this.mRenderTarget = new RenderTarget2D( this.mGraphics, parameters.BackBufferWidth, parameters.BackBufferHeight, false, parameters.BackBufferFormat, DepthFormat.Depth24Stencil8, (int)parameters.MultiSampleType, RenderTargetUsage.PreserveContents );
        }
      }
      else
      {
        // Factor 0 needs no scaling, so the render target is unset and released.
        if ( this.mRenderTarget != null )
        {
          this.mGraphics.SetRenderTarget( 0, null );
          this.mRenderTarget.Dispose();
          this.mRenderTarget = null;
        }
        this.mTitleSafeRectangle = new TitleSafeRectangle( this.mTitleSafeZoomFactor );
        this.Visible = false;
      }
      this.mMyGame.setStandardComponentsEnabled( true );
      this.mMyGame.setStandardComponentsVisible( true );
      this.mMainThreadAction = MainThreadAction.INIT_COMPLETE;
    }

    /// <summary>
    /// Makes the next showPlayerDisplay rebuild the panel, for example after player or storage data
    /// changed.
    /// </summary>
    public void resetPlayerDisplay()
    {
      this.mPlayerDisplay = null;
    }

    /// <summary>
    /// Builds the panel once and caches it: gamertag, controller number, a warning when no storage
    /// device is set (saving off), the gamer picture and a change-player hint. Later calls only
    /// move it to the new anchor.
    /// </summary>
    public void showPlayerDisplay( Anchor anchor, SpriteFont font, float fontScale, Color fontColor, Color warningFontColor, Align align, float backButtonScale )
    {
      this.mShowPlayerDisplay = true;
      this.Visible = true;
      this.Enabled = true;
      if ( this.mPlayerDisplay == null )
      {
        this.mPlayerDisplay = new Frame( this.mMyGame );
        this.mPlayerDisplay.Lines.setTextAttributes( font, fontScale, fontColor, align );
        this.mPlayerDisplay.Lines.addText( new string[] { this.Gamertag } );
        this.mPlayerDisplay.Lines.addBreak();
        // PlayerIndex is zero-based, so +1 gives the number shown to the player.
        this.mPlayerDisplay.Lines.addText( new string[] { string.Format( this.mMyGame.getResourceText( "playerDisplay_msg_controller" ), (int)this.PlayerIndex + 1 ) } );
        if ( this.mMyGame.SaveWorker.StorageDevice == null )
        {
          this.mPlayerDisplay.Lines.addBreak();
          this.mPlayerDisplay.Lines.setTextAttributes( font, fontScale, warningFontColor, align );
          this.mPlayerDisplay.Lines.addText( new string[] { this.mMyGame.getResourceText( "playerDisplay_msg_savingDisabled" ) } );
        }
        this.mPlayerDisplay.Lines.addVertPadding( 3.0f );
        this.mPlayerDisplay.Lines.addElem( new ImageElem( this.mGamerPicture, Color.White ) );
        this.mPlayerDisplay.Lines.addVertPadding( 3.0f );
        this.mPlayerDisplay.Lines.setTextAttributes( this.mMyGame.XBoxSysButtonsFont, backButtonScale, Color.White, align );
        this.mPlayerDisplay.Lines.addText( new string[] { "a" } );
        this.mPlayerDisplay.Lines.setTextAttributes( font, fontScale, fontColor, align );
        this.mPlayerDisplay.Lines.addText( new string[] { " " + this.mMyGame.getResourceText( "playerDisplay_msg_change" ) } );
      }
      this.mPlayerDisplay.Anchor = anchor;
      this.mPlayerDisplay.calcBoundsAndPositions();
    }

    public void hidePlayerDisplay()
    {
      this.mShowPlayerDisplay = false;
      // Stays visible only when a zoom factor above 0 needs Draw to blit the scaled output.
      this.Visible = this.mTitleSafeZoomFactor > 0;
      this.Enabled = false;
    }
  }
}
