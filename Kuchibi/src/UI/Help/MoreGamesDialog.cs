/*
 * Help page listing more games, with text lines and two logo images laid out in one column. When
 * opened during a game, it waits one second before it accepts input or draws the back strip; after
 * that, B or Back closes it. showDialog and dialogWasHidden switch the background into and out of
 * its help page. The title sprite is hidden only when no game is running, and during a game the
 * dialog returned to gets a one-second delay.
 */
using System;
using GameLib.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GameLib;
using Microsoft.Xna.Framework.Net;
using GameLib.GamePad;

namespace Kuchibi.UI.Help
{
    public class MoreGamesDialog : Dialog2DBase
    {
        public MoreGamesDialog(bool gameOngoing, KuchibiGame myGame)
            : base("Menu Select", myGame)
        {
            mMyGame = myGame;
            mGameOngoing = gameOngoing;
            mStripTexture = mMyGame.Content.Load<Texture2D>("Images/hudStrips");
            mPadding = 72;
            base.Anchor = GameLib.UI.Anchor.CENTER;

            // Only an ongoing game gets the intro delay; otherwise input is accepted at once.
            if (gameOngoing)
            {
                mIntroDelayTimer = new GameTimer(1);
            }

            mLines.setTextAttributes(myGame.StandardFont, KuchibiGame.TEXT_COLOR);
            mLines.addText(Properties.Resources.moreGamesDialog_msg_more);
            mLines.addBreak();
            mLines.addElem(new ImageElem(
                mMyGame.Content.Load<Texture2D>("Images/dalriNoLogo"),
                Color.White));
            mLines.addBreak();
            mLines.addText(Properties.Resources.moreGamesDialog_msg_games);
            mLines.addBreak();
            mLines.addText(Properties.Resources.moreGamesDialog_msg_on);
            mLines.addBreak();
            mLines.addText(Properties.Resources.moreGamesDialog_msg_xboxLive);
            mLines.addBreak();
            mLines.addText(Properties.Resources.moreGamesDialog_msg_indieGames);
            mLines.addBreak();
            ImageElem gamesLogo = new ImageElem("Images/moreDalriNoGames", Color.White, myGame.Content);
            mLines.addElem(gamesLogo);
            calcBoundsAndPositions();
            // The logo is moved up 225 px after layout, so it sits higher than its computed place.
            gamesLogo.setPos(gamesLogo.Pos.X, gamesLogo.Pos.Y-225);
        }

        public override void update(GamePadState pad, float elapsedSeconds)
        {
            // While the timer runs, all input is ignored. Once it expires it is set to null, which
            // also lets draw show the back strip.
            if (mIntroDelayTimer != null)
            {
                mIntroDelayTimer.update(elapsedSeconds);
                if (mIntroDelayTimer.isExpired())
                {
                    mIntroDelayTimer = null;
                }
            }
            else
            {
                if (mBButton.isTriggered(pad, elapsedSeconds) || mBackButton.isTriggered(pad, elapsedSeconds))
                {
                    mMyGame.Dialogs.hideCurrentDialog();
                    mMyGame.SoundBank.PlayCue(mSelectSoundName);
                }
                // Recomputed every frame, so the debug line shows only while A and the left
                // shoulder are both held.
                mShowTopscoreDebug = pad.Buttons.A == ButtonState.Pressed && pad.Buttons.LeftShoulder == ButtonState.Pressed;
            }
        }

        public override void draw()
        {
            base.draw();
            if (mIntroDelayTimer == null)
            {
                Dialog.drawBackStrip(mSpriteBatch, mStripTexture, mMyGame);                
            }

            if (mShowTopscoreDebug)
            {
                // Draws the top-score manager's version, mode and state values at half scale near
                // the bottom-left corner.
                mSpriteBatch.DrawString(
                    mMyGame.StandardFont,
                    Convert.ToString(mMyGame.TopScoreManager.MyVersion) + "-" + Convert.ToString(2) + "-" + Convert.ToString((int)mMyGame.TopScoreManager.MyMode) + "-" + Convert.ToString((int)mMyGame.TopScoreManager.MyState),
                    new Vector2(10, 695),
                    Color.Black,
                    0,
                    Vector2.Zero,
                    1.0f/2.0F,
                    SpriteEffects.None,
                    0);
            }
        }

        public override void showDialog()
        {
            mMyGame.Background.enterHelpPage(mGameOngoing);
            if (!mGameOngoing)
            {
                mMyGame.Background.hideTitleSprite();
            }
            base.showDialog();
        }

        public override void dialogWasHidden()
        {
            mMyGame.Background.exitHelpPage(mGameOngoing);
            // The cast requires the dialog that is current after hiding to be a HelpDialog, which
            // is given a one-second delay.
            if (mGameOngoing)
            {
                ((HelpDialog)mMyGame.Dialogs.getCurrent()).setDelayTimer(1);
            }
            else
            {
                // Restores the title sprite that showDialog hid.
                mMyGame.Background.showTitleSprite();
            }
        }

        KuchibiGame mMyGame;
        GameTimer mIntroDelayTimer;
        ButtonControl mBButton = ButtonControl.getControl(ButtonControl.Bt.B);
        ButtonControl mBackButton = ButtonControl.getControl(ButtonControl.Bt.BACK);

        bool mGameOngoing;
        Texture2D mStripTexture;

        bool mShowTopscoreDebug = false;
    }
}
