/*
 * A standalone XNA game shown after a crash. It prints an exception's message and stack trace in
 * white on black and exits when player one presses BACK. The constructor builds the text and
 * display settings. LoadContent loads the font named by the caller, Draw renders the text every
 * frame at the given zoom, and Update polls the pad.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

public class CrashDebugGame : Game {
    #region members
    private String mFontName;
    private float mFontZoom;

    private SpriteBatch mSpriteBatch;
    private SpriteFont mFont;
    private String mText;
    #endregion

    #region constructor
    public CrashDebugGame(Exception exception, String fontName, float fontZoom) {
        // Only the outer exception's message and stack trace are shown; inner exceptions are not
        // included.
        mText = "ERROR: The game encountered an unexpected error and had to shut down.\n" +
                "[ Press BACK to Exit ]\n" +
                "ERROR INFORMATION: " + exception.Message + "\n" + exception.StackTrace;
        mFontName = fontName;
        mFontZoom = fontZoom;

        // The manager must be created in the constructor for the Game to have a graphics device.
        GraphicsDeviceManager gdm = new GraphicsDeviceManager(this);
        gdm.PreferredBackBufferWidth = 1280;
        gdm.PreferredBackBufferHeight = 720;
        Content.RootDirectory = "Content";
        // Gamer services bring player one's controller, whose BACK ends this screen.
        Components.Add(new GamerServicesComponent(this));
    }
    #endregion

    #region overrides
    protected override void LoadContent() {
        mFont = Content.Load<SpriteFont>(mFontName);
        // A character missing from the font draws as '?' instead of making DrawString throw, so
        // any exception text can be shown.
        mFont.DefaultCharacter = '?';
        mSpriteBatch = new SpriteBatch(GraphicsDevice);
    }

    protected override void Update(GameTime gameTime) {
        if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed) {
            this.Exit();
        }

        base.Update(gameTime);
    }

    protected override void Draw(GameTime gameTime) {
        GraphicsDevice.Clear(Color.Black);

        // XNA 3.1's default Begin() blends non-premultiplied, as the fonts are built.
        mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
        // The zoom goes in the scale argument, about a zero origin, so text grows right and down
        // from (50,50).
        mSpriteBatch.DrawString(mFont, mText, new Vector2(50.0f, 50.0f), Color.White, 0.0f, Vector2.Zero, mFontZoom, SpriteEffects.None, 0.0f);
        mSpriteBatch.End();

        base.Draw(gameTime);
    }
    #endregion   
}  
