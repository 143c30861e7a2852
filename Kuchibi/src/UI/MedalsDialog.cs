/*
 * Shows a scrolling list of medal categories, with the player's value and earned medal for each,
 * plus a large spinning medal with sparkles for the selected category. The constructor builds the
 * fixed controls and animations, then calls setDisplayTexts. That method rebuilds all three
 * columns from the save data, trims the rows to a window around the selection and places
 * everything on screen; update calls it again each time the stick changes the selection. A change
 * of selection also drives the large medal: the old layer fades out, the new one fades in, and a
 * timer holds back sparkles until the fade has run. Pressing A starts a replay when one is stored,
 * and initAfterReplayDelay then blocks input and the idle animations for one second.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GameLib;
using GameLib.UI;
using GameLib.Animation;
using GameLib.Animation.Predef;
using GameLib.Scene;
using GameLib.Particle;

namespace Kuchibi.UI
{
	public class MedalsDialog : Dialog2DBase
	{
        private const int GAP = 10;
        private static readonly Color HIGHLIGHT_COLOR = new Color(153, 198, 229);
        /// <summary>
        /// Source rectangles of the 27x27 small medal icons in "Images/medals"; they are used both
        /// in the list and in the threshold line.
        /// </summary>
        public static readonly Rectangle BRONZE_SOURCE_RECT = new Rectangle(0, 0, 27, 27);
        public static readonly Rectangle SILVER_SOURCE_RECT = new Rectangle(27, 0, 27, 27);
        public static readonly Rectangle GOLD_SOURCE_RECT = new Rectangle(54, 0, 27, 27);
        /// <summary>
        /// Source rectangles of the 20x20 sparkle images; one of them is handed to the spawner to
        /// match the selected medal.
        /// </summary>
        private static readonly Rectangle BRONZE_PARTICLE_RECT = new Rectangle(78, 0, 20, 20);
        private static readonly Rectangle SILVER_PARTICLE_RECT = new Rectangle(98, 0, 20, 20);
        private static readonly Rectangle GOLD_PARTICLE_RECT = new Rectangle(118, 0, 20, 20);
        /// <summary>
        /// Equals the icon size. It spaces the description column to the right of the icons, and it
        /// is subtracted from the row padding so an icon row is as tall as a text row.
        /// </summary>
        private const float MEDAL_COL_WIDTH = 27;
        private const float BOARD_HEIGHT = 548;
        private const float VERT_PADDING_BETWEEN_ROWS = 1;
        private const float MEDAL_ROTATION_DURATION = 20f;
        private const float MEDAL_FADE_DURATION = 0.3f;
        private const string BRONZE_LAYER = "bronze";
        private const string SILVER_LAYER = "silver";
        private const string GOLD_LAYER = "gold";
        /// <summary>
        /// Indexed by the integer value of MedalData.Medal, so positions 1 to 3 must line up with
        /// the layer names added in the constructor; both lookups are skipped for NONE.
        /// </summary>
        private static readonly String[] LAYERS_AS_ARRAY = { "", BRONZE_LAYER, SILVER_LAYER, GOLD_LAYER };
 		private GameLib.GamePad.ButtonControl mBButton = GameLib.GamePad.ButtonControl.getControl(GameLib.GamePad.ButtonControl.Bt.B);
		private GameLib.GamePad.ButtonControl mBackButton = GameLib.GamePad.ButtonControl.getControl(GameLib.GamePad.ButtonControl.Bt.BACK);
		private GameLib.GamePad.ButtonControl mAButton = GameLib.GamePad.ButtonControl.getControl(GameLib.GamePad.ButtonControl.Bt.A);
		private GameLib.GamePad.StickControl mLeftStick = GameLib.GamePad.StickControl.getControl(GameLib.GamePad.StickControl.St.LEFT);

        /// <summary>
        /// Category index that is highlighted. It is kept between 0 and MedalData.TYPE_COUNT - 1 by
        /// the wrap in update and is cast straight to MedalData.MedalType.
        /// </summary>
        private int mCurrentSelectedIndex = 0;
        private LineContainer mMedalColumn, mDescriptionColumn, mValueColumn, mUpDownCtrl;
        private LineElem mReplayCtrl;
        private bool mShowReplayMessage;
        /// <summary>
        /// Non-null only during the pause after a replay; while it exists, update returns early and
        /// draw hides the controls and the large medal.
        /// </summary>
        private GameTimer mAfterReplayDelayTimer;

		private Texture2D mStripTexture;
		public Rectangle mHighlightRect;
		private Texture2D mHighlightTexture;
        private KuchibiGame mMyGame;
        private MultiSprite mMedalSprite;
        /// <summary>
        /// Medal whose large layer is currently shown, compared on each rebuild to decide whether a
        /// fade and sparkles are needed.
        /// </summary>
        private MedalData.Medal mCurrentSelectedMedal;
        private RotateAnimation2D mMedalRotateAnim;
        private AlphaFadeIn mMedalFadeInAnim;
        private AlphaFadeOut mMedalFadeOutAnim;
        private Particle2DSource mSparkleSource;
        private MedalParticleSpawner mMedalParticleSpawner;
        /// <summary>
        /// Null when the selected category has no medal; otherwise sparkles are emitted only once
        /// this timer has expired.
        /// </summary>
        private GameTimer mMedalParticleTimer;

        public MedalsDialog(KuchibiGame myGame)
            : base("Menu Select", myGame)
        {
            mMyGame = myGame;
            
            // The board's destination is not set here; setDisplayTexts sizes it around the
            // measured columns.
            Background = new UIBackground("Images/Boards/boardLevel1", Color.White, 30, 30, 30, 30, mMyGame.Content);

            mStripTexture = myGame.Content.Load<Texture2D>("Images/hudStrips");
            mHighlightTexture = myGame.Content.Load<Texture2D>("Images/medalsListHighlight");

            mMedalColumn = new LineContainer();
            mDescriptionColumn = new LineContainer();
            mValueColumn = new LineContainer();

            // Fixed footer hint: the lines are built once and measured with calcBounds, and only
            // its position changes later.
            mUpDownCtrl = new LineContainer();
            mUpDownCtrl.setTextAttributes(myGame.XBoxStickArrowsUpDownFont, 0.5f, Color.White, Align.LEFT);
            mUpDownCtrl.addHorzPadding(6);
            mUpDownCtrl.addText("a");
            mUpDownCtrl.addBreak();
            mUpDownCtrl.setTextAttributes(myGame.XBoxSticksFont, 0.5f, Color.White, Align.LEFT);
            mUpDownCtrl.addText("a");
            mUpDownCtrl.setTextAttributes(myGame.SmallFont, 1.0f, KuchibiGame.DIALOG_TITLE_COLOR, Align.LEFT);
            mUpDownCtrl.addText(" " + Kuchibi.Properties.Resources.msg_select);
            mUpDownCtrl.addBreak();
            mUpDownCtrl.setTextAttributes(myGame.XBoxStickArrowsUpDownFont, 0.5f, Color.White, Align.LEFT);
            mUpDownCtrl.addHorzPadding(6);
            mUpDownCtrl.addText("b");
            mUpDownCtrl.calcBounds();
            
            // Replay hint shown at the bottom right only when the selected category has stored
            // replay data.
            mReplayCtrl = new LineElem();
            mReplayCtrl.addElems(myGame.SmallFont, 1.0f, Color.White, "\u0080");
            mReplayCtrl.addElems(myGame.SmallFont, 1.0f, KuchibiGame.DIALOG_TITLE_COLOR, " " + Kuchibi.Properties.Resources.medalsDialog_msg_showReplay);

            Texture2D medalSpriteSheet = myGame.Content.Load<Texture2D>("Images/medalsLarge");
            mMedalSprite = new MultiSprite();
            mMedalSprite.addLayer(BRONZE_LAYER, medalSpriteSheet, new Rectangle(0, 0, 124, 124));
            mMedalSprite.addLayer(SILVER_LAYER, medalSpriteSheet, new Rectangle(124, 0, 124, 124));
            mMedalSprite.addLayer(GOLD_LAYER, medalSpriteSheet, new Rectangle(248, 0, 124, 124));
            // All three large layers start invisible, and the first setDisplayTexts call fades in
            // the layer for the initial selection.
            mMedalSprite.getLayer(BRONZE_LAYER).Alpha = 0f;
            mMedalSprite.getLayer(SILVER_LAYER).Alpha = 0f;
            mMedalSprite.getLayer(GOLD_LAYER).Alpha = 0f;
            mMedalRotateAnim = new RotateAnimation2D();
            // One full turn (2π) every MEDAL_ROTATION_DURATION seconds, looped, so the large medal
            // spins slowly for as long as the dialog is idle.
            mMedalRotateAnim.rotateBy(mMedalSprite, MEDAL_ROTATION_DURATION, 1f, 0, (float) (2 * Math.PI));
            mMedalRotateAnim.Loop = true;

            Texture2D particleSheet = myGame.Content.Load<Texture2D>("Images/particles");
            mMedalParticleSpawner = new MedalParticleSpawner(particleSheet, myGame.Background.ParticleManager.ParticleContainer);
            mSparkleSource = new Particle2DSource(Vector2.Zero, -1f, -1f, null, mMedalParticleSpawner);

            Anchor = Anchor.CENTER;
            mPadding = 0;
            // Must run before the sparkle source takes its position, because setDisplayTexts is
            // what places the medal sprite.
            setDisplayTexts();

            mSparkleSource.Pos = mMedalSprite.Pos;

            // The callback passed here asks the game's dialog manager to hide the current dialog.
            Dialog.createDialogShowHideAnimations(this,
                delegate(float totalProgress) { mMyGame.Dialogs.hideCurrentDialog(); }
                );
        }

        public override void showDialog()
        {
            // The title sprite stays hidden while this dialog is up and is shown again in
            // dialogWasHidden.
            mMyGame.Background.hideTitleSprite();
            base.showDialog();
        }
        public override void dialogWasHidden()
        {
            mMyGame.Background.showTitleSprite();
        }

        public override void update(Microsoft.Xna.Framework.Input.GamePadState pad, float elapsedSeconds)
        {
            // During the post-replay pause only the timer advances: no input is read and nothing
            // else is updated until it expires.
            if (mAfterReplayDelayTimer != null)
            {
                mAfterReplayDelayTimer.update(elapsedSeconds);
                if (mAfterReplayDelayTimer.isExpired())
                {                    
                    mAfterReplayDelayTimer = null;
                }
                return;
            }
            // Medal rotation, fades and sparkles advance only while neither the show nor the hide
            // animation runs, which matches when draw shows the medal.
            if (!mShowAnimation.isRunning() && !mHideAnimation.isRunning() && mAfterReplayDelayTimer == null)
            {
                // Update particles for medals
                if (mMedalParticleTimer != null)
                {
                    // The timer was started with the fade duration, so sparkles begin once the
                    // fade-in should have finished.
                    if (mMedalParticleTimer.isExpired())
                    {
                        mSparkleSource.update(elapsedSeconds);
                    }
                    else
                    {
                        mMedalParticleTimer.update(elapsedSeconds);
                    }
                }

                mMedalRotateAnim.update(elapsedSeconds);
                // Finished fade animations are dropped, so a later rebuild can start fresh ones
                // without overlap.
                if (mMedalFadeInAnim != null)
                {
                    mMedalFadeInAnim.update(elapsedSeconds);
                    if (!mMedalFadeInAnim.isRunning())
                    {
                        mMedalFadeInAnim = null;
                    }
                }
                if (mMedalFadeOutAnim != null)
                {
                    mMedalFadeOutAnim.update(elapsedSeconds);
                    if (!mMedalFadeOutAnim.isRunning())
                    {
                        mMedalFadeOutAnim = null;
                    }
                }
                
            }

            // Stick input is read on every frame outside the replay pause, including while the
            // show or hide animation is playing.
            GameLib.GamePad.StickControl.Dir choiceChange = mLeftStick.getStickDirection2UpDown(pad, elapsedSeconds);
            if (choiceChange == GameLib.GamePad.StickControl.Dir.UP)
            {
                mCurrentSelectedIndex--;
                if (mCurrentSelectedIndex < 0)
                { // Wrap around if going beyond the end
                    // TYPE_COUNT is the category count, so the
                    // index wraps around to the last real category.
                    mCurrentSelectedIndex = MedalData.TYPE_COUNT - 1;
                }
                // Moving the selection changes the highlight, the visible row window and the large
                // medal, so the whole list is rebuilt.
                setDisplayTexts();
                mMyGame.SoundBank.PlayCue("Menu Change");
            }
            else if (choiceChange == GameLib.GamePad.StickControl.Dir.DOWN)
            {
                mCurrentSelectedIndex++;
                // Example: with the last index selected, DOWN goes past the end and wraps to index
                // 0.
                if (mCurrentSelectedIndex >= MedalData.TYPE_COUNT)
                { // Wrap around if going beyond the end
                    mCurrentSelectedIndex = 0;
                }
                setDisplayTexts();
                mMyGame.SoundBank.PlayCue("Menu Change");
            }
            else if (mBButton.isTriggered(pad, elapsedSeconds) || mBackButton.isTriggered(pad, elapsedSeconds))
            {
                mHideAnimation.start();
                mMyGame.SoundBank.PlayCue(mSelectSoundName);                
            }
            else if (mAButton.isTriggered(pad, elapsedSeconds))
            {
                // The index is cast to MedalType, so the selected row and the replay slot refer to
                // the same category; without stored data, A does nothing.
                byte[] replayData = mMyGame.SaveGame.MedalData.getReplayData((MedalData.MedalType) mCurrentSelectedIndex);
                if (replayData != null)
                {
                    mMyGame.ExclamationManager.showExclamation(Kuchibi.Properties.Resources.exclamation_medalReplay, GameBase.SCREEN_CENTER, Color.White, Color.Yellow, "Medal");                    
                    mMyGame.replayMedal(replayData);
                }
            }
        }

        public override void draw()
        {
            // The highlight is drawn after the base dialog and before the columns, so the selected
            // row's text sits on top of it.
            base.draw();

            mSpriteBatch.Draw(mHighlightTexture, mHighlightRect, HIGHLIGHT_COLOR);

            mMedalColumn.draw(mSpriteBatch);
            mDescriptionColumn.draw(mSpriteBatch);
            mValueColumn.draw(mSpriteBatch);

            // The footer hints, back strip and large medal are only drawn when idle, matching the
            // condition under which update animates them.
            if (!mShowAnimation.isRunning() && !mHideAnimation.isRunning() && mAfterReplayDelayTimer == null)
            {
                mUpDownCtrl.draw(mSpriteBatch);
                if (mShowReplayMessage)
                {
                    mReplayCtrl.draw(mSpriteBatch);
                }

                Dialog.drawBackStrip(mSpriteBatch, mStripTexture, mMyGame);

                mMedalSprite.draw(mSpriteBatch);
            }
        }

        public void initAfterReplayDelay()
        {
            // Starts a one-second pause during which update returns early and draw leaves out the
            // controls and the large medal.
            mAfterReplayDelayTimer = new GameTimer(1f);
        }

        /// <summary>
        /// Rebuilds the whole list for the current selection, places the columns and board, and
        /// switches the large medal if the selected category's medal differs from the one shown.
        /// </summary>
        private void setDisplayTexts()
        {
            mLines.clearLines();
            mLines.setTextAttributes(mMyGame.LargeFont, KuchibiGame.DIALOG_TITLE_COLOR);
            mLines.addText(Kuchibi.Properties.Resources.medalsDialog_title);
            mLines.addVertPadding(GAP);
            // Measured now, because detailsY below is read from mLines.Bounds.Y to place the
            // column tops.
            calcBoundsAndPositions();

            mMedalColumn.clearLines();
            mMedalColumn.setTextAttributes(mMyGame.SmallFont, KuchibiGame.DIALOG_CHOICE_COLOR, Align.LEFT);
            // The header rows of all three columns are filled in first, so the category rows start
            // at the same line slot in each column.
            mMedalColumn.addText(" ");
            mMedalColumn.addVertPadding(VERT_PADDING_BETWEEN_ROWS);
            
            mDescriptionColumn.clearLines();
            mDescriptionColumn.setTextAttributes(mMyGame.SmallFont, KuchibiGame.DIALOG_CHOICE_COLOR, Align.LEFT);
            mDescriptionColumn.addText(Kuchibi.Properties.Resources.medalsDialog_msg_category);
            mDescriptionColumn.addVertPadding(VERT_PADDING_BETWEEN_ROWS);
            
            mValueColumn.clearLines();
            mValueColumn.setTextAttributes(mMyGame.SmallFont, KuchibiGame.DIALOG_CHOICE_COLOR, Align.RIGHT);
            mValueColumn.addText(Kuchibi.Properties.Resources.medalsDialog_msg_value);
            mValueColumn.addVertPadding(VERT_PADDING_BETWEEN_ROWS);

            // Width and height of the widest value expected; the width limits each value's scale
            // and the height sets the row height and the highlight size.
            Vector2 maxMeasure = mMyGame.SmallFont.MeasureString(9999999.ToString("N0"));

            MedalData medals = mMyGame.SaveGame.MedalData;
            // The counter starts at HIGHEST_SCORE_PER_TURN and steps once per enumerated entry, so
            // the entries must come in MedalType order for the row to match mCurrentSelectedIndex.
            MedalData.MedalType medalType = MedalData.MedalType.HIGHEST_SCORE_PER_TURN;
            foreach (MedalData.MedalInfo medalInfo in medals)
            {
                switch (medalInfo.mMedal)
                {
                    case MedalData.Medal.NONE:
                        // A category without a medal gets blank space as tall as an icon, so the
                        // following rows stay aligned with the text columns.
                        mMedalColumn.addVertPadding(BRONZE_SOURCE_RECT.Height);
                        break;
                    case MedalData.Medal.BRONZE:
                        mMedalColumn.addElem(new ImageElem("Images/medals", BRONZE_SOURCE_RECT, Color.White, mMyGame.Content));
                        break;
                    case MedalData.Medal.SILVER:
                        mMedalColumn.addElem(new ImageElem("Images/medals", SILVER_SOURCE_RECT, Color.White, mMyGame.Content));
                        break;
                    case MedalData.Medal.GOLD:
                        mMedalColumn.addElem(new ImageElem("Images/medals", GOLD_SOURCE_RECT, Color.White, mMyGame.Content));
                        break;
                }
                // Tops up the icon row to the text row height: icon height plus this padding
                // equals maxMeasure.Y plus the row gap.
                mMedalColumn.addVertPadding(VERT_PADDING_BETWEEN_ROWS + maxMeasure.Y - MEDAL_COL_WIDTH);

                if ((int) medalType == mCurrentSelectedIndex)
                {
                    mDescriptionColumn.setTextAttributes(mMyGame.SmallFont, KuchibiGame.DIALOG_TITLE_COLOR, Align.LEFT);
                }
                else
                {
                    mDescriptionColumn.setTextAttributes(mMyGame.SmallFont, Color.White, Align.LEFT);
                }
                // The localized description key is "medal_msg_" followed by the enum name of the
                // category.
                string descriptionText = Kuchibi.Properties.Resources.ResourceManager.GetString("medal_msg_" + medalType, Kuchibi.Properties.Resources.Culture);
                mDescriptionColumn.addText(descriptionText);
                mDescriptionColumn.addVertPadding(VERT_PADDING_BETWEEN_ROWS);

                string valueStr;
                // Playtime is stored as TimeSpan ticks and shown as hours and minutes; every other
                // value is shown as a grouped integer.
                if (medalType == MedalData.MedalType.TOTAL_PLAYTIME)
                {
                    valueStr = getTimeText(medalInfo.mValue);
                }
                else
                {
                    valueStr = medalInfo.mValue.ToString("N0");
                }
                addTextInsideOfMaxLen(mValueColumn, valueStr, maxMeasure, (int)medalType == mCurrentSelectedIndex ? KuchibiGame.DIALOG_TITLE_COLOR : Color.White); 


                // The selected category gets an extra row under it: blank space in the icon and
                // value columns and the bronze/silver/gold thresholds in the description column.
                if ((int) medalType == mCurrentSelectedIndex)
                {
                    mMedalColumn.addVertPadding(maxMeasure.Y);
                    mMedalColumn.addVertPadding(VERT_PADDING_BETWEEN_ROWS);
                    addMedalDescriptionLine(medalType);
                    mDescriptionColumn.addVertPadding(VERT_PADDING_BETWEEN_ROWS);
                    addTextInsideOfMaxLen(mValueColumn, " ", maxMeasure, Color.White);

                    if (mCurrentSelectedMedal != medalInfo.mMedal)
                    {
                        // Before the new layer fades in, the old one fades out and the other two
                        // are set invisible, so any layer left mid-fade from a quick earlier
                        // change does not linger.
                        if (mCurrentSelectedMedal != MedalData.Medal.NONE)
                        {
                            mMedalFadeOutAnim = new AlphaFadeOut(mMedalSprite.getLayer(LAYERS_AS_ARRAY[(int) mCurrentSelectedMedal]), MEDAL_FADE_DURATION);
                            mMedalFadeOutAnim.start();
                            if (mCurrentSelectedMedal != MedalData.Medal.BRONZE)
                            {
                                mMedalSprite.getLayer(BRONZE_LAYER).Alpha = 0f;
                            }
                            if (mCurrentSelectedMedal != MedalData.Medal.SILVER)
                            {
                                mMedalSprite.getLayer(SILVER_LAYER).Alpha = 0f;
                            }
                            if (mCurrentSelectedMedal != MedalData.Medal.GOLD)
                            {
                                mMedalSprite.getLayer(GOLD_LAYER).Alpha = 0f;
                            }
                        }
                        mCurrentSelectedMedal = medalInfo.mMedal;
                        if (mCurrentSelectedMedal != MedalData.Medal.NONE)
                        {
                            mMedalFadeInAnim = new AlphaFadeIn(mMedalSprite.getLayer(LAYERS_AS_ARRAY[(int)mCurrentSelectedMedal]), MEDAL_FADE_DURATION);
                            mMedalFadeInAnim.start();
                            // Delays the sparkles until the fade-in has run for its full duration.
                            mMedalParticleTimer = new GameTimer(MEDAL_FADE_DURATION);
                            switch (mCurrentSelectedMedal)
                            {
                                case MedalData.Medal.BRONZE:
                                    mMedalParticleSpawner.setSourceRect(BRONZE_PARTICLE_RECT);
                                    break;
                                case MedalData.Medal.SILVER:
                                    mMedalParticleSpawner.setSourceRect(SILVER_PARTICLE_RECT);
                                    break;
                                case MedalData.Medal.GOLD:
                                    mMedalParticleSpawner.setSourceRect(GOLD_PARTICLE_RECT);
                                    break;
                            }
                        }
                        else
                        { 
                            // With no medal there is nothing to fade in and no sparkles; the old
                            // layer, if any, still fades out.
                            mMedalFadeInAnim = null;
                            mMedalParticleTimer = null;
                        }
                    }
                }
                medalType++;
            }
            // Adds a threshold line only for measuring: calcBounds then includes its width, and
            // deleteLastLine removes it again.
            addMedalDescriptionLine(MedalData.MedalType.TOTAL_SCORE);

            mMedalColumn.calcBounds();
            mDescriptionColumn.calcBounds();
            mValueColumn.calcBounds();
            mDescriptionColumn.deleteLastLine();

            // Offset by one because the header row comes before the first category row.
            int highlightY = mCurrentSelectedIndex + 1;
            
 
            // The window starts five rows above the selection, but not below 0 and not past 17,
            // and keeps 12 row slots. Example: index 8 gives lineFirst 3 and lineLast 14; index 2
            // gives lineFirst 0 and lineLast 11.
            int lineFirst = Math.Min(17, Math.Max(0, mCurrentSelectedIndex - 5));
            int lineLast = lineFirst + 11;
            // The loop starts at TYPE_COUNT because the selected category's extra row makes
            // TYPE_COUNT + 1 row slots. Rows are removed from the bottom up so the slot numbers of
            // rows still to be removed do not shift.
            for (int i = MedalData.TYPE_COUNT; i > lineLast; i--)
            { // Delete not visible elements
                // Row i is removed as line slots (i+1)*2 and (i+1)*2+1, after the header's slots;
                // the higher slot goes first so the lower index still points to the same line.
                int index = (i + 1) * 2;
                deleteLine(index + 1);
                deleteLine(index);
            }
            for (int i = lineFirst - 1; i >= 0; i--)
            { // Delete not visible elements and adjust position for highlight
                int index = (i + 1) * 2;
                deleteLine(index + 1);
                deleteLine(index);
                // Each row removed above the selection moves the highlight up one row slot.
                highlightY--;
            }

            // Calculate the total width of the overview list
            float totalWidth = 47 + mDescriptionColumn.Bounds.X + GAP + mValueColumn.Bounds.X + GAP;
            // The list, board and highlight are centred horizontally on x 640 using the total
            // width measured above.
            float leftColX = 640f - totalWidth / 2;
            float rightColEndX = 640f + totalWidth / 2;
            float detailsY = mLines.Bounds.Y;

            mMedalColumn.setPos(new Vector2(leftColX + GAP, detailsY + 9));
            mDescriptionColumn.setPos(new Vector2(leftColX + GAP + MEDAL_COL_WIDTH + GAP, detailsY));
            // The value column is right-aligned, so it is placed from the right edge minus its own
            // measured width.
            mValueColumn.setPos(new Vector2(rightColEndX - GAP - mValueColumn.Bounds.X, detailsY));
            Background.setDestination(new Vector2(640f - totalWidth / 2, 86), new Vector2(totalWidth, BOARD_HEIGHT));
            mUpDownCtrl.setPos(new Vector2(leftColX, 649));

            // Depends on the same index-to-MedalType cast that update uses when A is pressed, so
            // the hint shows exactly when A would start a replay.
            mShowReplayMessage = medals.getReplayData((MedalData.MedalType) mCurrentSelectedIndex) != null;
            if (mShowReplayMessage)
            {
                // Uses rightColEndX + GAP with right alignment, so the hint ends just right of the
                // board's right edge.
                mReplayCtrl.setPosInfo(new Vector2(rightColEndX + GAP, 661), 0f, Align.RIGHT);
                mReplayCtrl.updateBounds();
                mReplayCtrl.updatePos();
            }

            // Covers two row heights plus a small margin, so the selected row and its threshold
            // row are highlighted together; the y value follows each row being maxMeasure.Y + 1
            // tall.
            mHighlightRect = new Rectangle((int)leftColX - 1, (int)(detailsY + highlightY * (maxMeasure.Y + 1)), (int)totalWidth + 3, (int)(maxMeasure.Y * 2) + 5);
            // The large medal is placed from the board's final destination, so it must come after
            // Background.setDestination.
            mMedalSprite.setPos(Background.Destination.X - 5, Background.Destination.Y - 5);
        }

        /// <summary>
        /// Removes the same line slot from all three columns, so their rows stay aligned.
        /// </summary>
        private void deleteLine(int lineIndex)
        {
            mMedalColumn.deleteLine(lineIndex);
            mDescriptionColumn.deleteLine(lineIndex);
            mValueColumn.deleteLine(lineIndex);
        }

        /// <summary>
        /// Adds a single line to the description column with each threshold followed by its medal
        /// icon. Playtime thresholds use the hours-and-minutes format, like the value column.
        /// </summary>
        private void addMedalDescriptionLine(MedalData.MedalType type)
        {
            // Bronze
            if (type == MedalData.MedalType.TOTAL_PLAYTIME)
            {
                mDescriptionColumn.addText(getTimeText(MedalData.getThreshold(type, MedalData.Medal.BRONZE)));
            }
            else
            {
                mDescriptionColumn.addText(MedalData.getThreshold(type, MedalData.Medal.BRONZE).ToString("N0"));
            }
            mDescriptionColumn.addText(": ");
            mDescriptionColumn.addElem(new ImageElem("Images/medals", BRONZE_SOURCE_RECT, Color.White, mMyGame.Content));
                        
            // Silver
            mDescriptionColumn.addText(" / ");
            if (type == MedalData.MedalType.TOTAL_PLAYTIME)
            {
                mDescriptionColumn.addText(getTimeText(MedalData.getThreshold(type, MedalData.Medal.SILVER)));
            }
            else
            {
                mDescriptionColumn.addText(MedalData.getThreshold(type, MedalData.Medal.SILVER).ToString("N0"));
            }
            mDescriptionColumn.addText(": ");
            mDescriptionColumn.addElem(new ImageElem("Images/medals", SILVER_SOURCE_RECT, Color.White, mMyGame.Content));

             // Gold
            mDescriptionColumn.addText(" / ");
            if (type == MedalData.MedalType.TOTAL_PLAYTIME)
            {
                mDescriptionColumn.addText(getTimeText(MedalData.getThreshold(type, MedalData.Medal.GOLD)));
            }
            else
            {
                mDescriptionColumn.addText(MedalData.getThreshold(type, MedalData.Medal.GOLD).ToString("N0"));
            }
            mDescriptionColumn.addText(": ");
            mDescriptionColumn.addElem(new ImageElem("Images/medals", GOLD_SOURCE_RECT, Color.White, mMyGame.Content));
        }

        private string getTimeText(long ticks)
        {
            // The value is read as TimeSpan ticks. Days are folded into hours and seconds are
            // dropped; for example 1 day, 2 hours and 5 minutes gives "26:05h".
            TimeSpan time = new TimeSpan(ticks);
            int hours = time.Hours + time.Days * 24;
            return hours.ToString("D2") + ":" + time.Minutes.ToString("D2") + "h";
        }

        private void addTextInsideOfMaxLen(LineContainer container, string text, Vector2 maxMeasure, Color color)
        {
            // Shrinks the scale in steps of 0.01 until the measured width fits maxMeasure.X; an
            // empty or short text keeps scale 1.
            float textWidth = mMyGame.SmallFont.MeasureString(text).X;
            float scale = 1f;

            // For low resolutions, make sure the entire text fits in the line after scaled
            while ((textWidth * scale) > maxMeasure.X)
            {
                scale -= 0.01f;
            }

            float endVertPadding = 1;
            if (scale < 1f)
            {
                // Half of the lost height is added above the text and half below, keeping it
                // centred in the row. Example: maxMeasure.Y 20 at scale 0.9 gives 1 above and 2
                // below, the 2 including the normal 1.
                float extraPadding = (maxMeasure.Y * (1f - scale)) / 2;
                container.addVertPadding(extraPadding);
                endVertPadding += extraPadding;
            }
            container.setTextAttributes(mMyGame.SmallFont, scale, color);
            container.addText(text);
            container.addVertPadding(endVertPadding);
        }

        /// <summary>
        /// Emits sparkles around the large medal from a single source rectangle, which
        /// setSourceRect swaps to match the medal's colour.
        /// </summary>
        private class MedalParticleSpawner : PointParticle2DSpawner
        {
            /// <summary>
            /// Created with the bronze image; setDisplayTexts replaces it whenever a medal is
            /// selected.
            /// </summary>
            public MedalParticleSpawner(Texture2D texture, Particle2DContainer particleManager) : base(1, texture, Vector2.Zero, particleManager, BRONZE_PARTICLE_RECT)
            {
                // Each particle lives 1.5 seconds, moves out to a radius of 70 from an offset of
                // 40, and fades and shrinks to zero after a 0.25 second delay.
                mParticleLifetime = 1.5f;
                mTargetRadiusStartOffset = 40;
                mTargetRadius.mValue = 70;
                mTargetAlpha.mValue = 0f;
                mTargetAlpha.mDelay = 0.25f;
                mTargetScale.mValue = 0f;
                mTargetScale.mDelay = 0.25f;
                mRandomRotationOffset = MathHelper.PiOver2;
            }

            protected override void initParticle(Particle2D particle, Vector2 pos)
            {
                // Set just before the base initialization so that each particle gets its own
                // target rotation, between π and π + π/4.
                mTargetRotation.mValue = MathHelper.Pi + MathHelper.PiOver4 * ((float) sRandom.NextDouble());
                base.initParticle(particle, pos);
            }

            public void setSourceRect(Rectangle rect)
            {
                // Replaces only the first entry, which is the single rectangle passed to the base
                // constructor.
                mSourceRects[0] = rect;
            }
        }
	}
}
