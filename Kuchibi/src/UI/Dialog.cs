/*
 * Implements the shared behavior of menu dialogs: a title, a vertical list of text choices and
 * optional confirm/back hints, with the chosen index reported to a subclass once the dialog has
 * finished hiding. A subclass appends lines to mLines through setTitle, setChoices and the
 * button-option methods, in that order, and then lays them out. The first and last choice line
 * indices recorded by setChoices are what every later selection step indexes with. Each update
 * either waits out an optional intro delay, lets a choice-change cross-fade finish, or reads the
 * pad. A, or B/Start, starts the hide animation, and the left stick moves the highlight up and
 * down with wrap-around. When the hide animation ends, its delegate passes the selected index or
 * BACK_CHOICE to dialogClosed.
 */
using System.Collections.Generic;
using GameLib;
using GameLib.UI;
using GameLib.Animation;
using GameLib.GamePad;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using GameLib.Animation.Predef;

namespace Kuchibi.UI
{
    public abstract class Dialog : Dialog2DBase
    {
        /// <summary>
        /// Passed to dialogClosed when the dialog is closed with B or Start; being negative, it
        /// cannot collide with a zero-based choice index.
        /// </summary>
        protected const int BACK_CHOICE = -1;
        /// <summary>
        /// Used as the dialog's padding only for non-opaque dialogs, together with centered
        /// anchoring.
        /// </summary>
        public const int DIALOG_TOP_PADDING = 240;
        /// <summary>
        /// Destination of the back strip drawn by drawBackStrip.
        /// </summary>
        public static readonly Rectangle STRAIGHT_STRIP_DEST = new Rectangle(1070,680,210,40);
        /// <summary>
        /// The rounded cap sits immediately left of the straight strip at the same Y and is 40x40,
        /// e.g. its X is 1070 - 40 = 1030.
        /// </summary>
        public static readonly Rectangle ROUND_STRIP_DEST = new Rectangle(STRAIGHT_STRIP_DEST.X - 40,STRAIGHT_STRIP_DEST.Y,40,40);
        /// <summary>
        /// Source rectangles reuse the X, Y and width of HUD strip sources, but clip the height to
        /// 40 to match the destination strips.
        /// </summary>
        public static readonly Rectangle STRAIGHT_STRIP_SRC =  new Rectangle(Scene.HUD.STRIP_SOURCES[3].X,Scene.HUD.STRIP_SOURCES[3].Y,Scene.HUD.STRIP_SOURCES[3].Width,40);
        public static readonly Rectangle ROUND_STRIP_SRC = new Rectangle(Scene.HUD.STRIP_SOURCES[7].X,Scene.HUD.STRIP_SOURCES[7].Y,Scene.HUD.STRIP_SOURCES[7].Width,40);
        public static readonly Vector2 BACK_TEXT_POS = new Vector2(STRAIGHT_STRIP_DEST.X,681);
        /// <summary>
        /// Seconds taken by each move and alpha animation of a choice change; input is ignored
        /// until they finish.
        /// </summary>
        private const float TEXT_EFFECT_DURATION = 0.1f;

        protected KuchibiGame mMyGame;
        private ButtonControl mAButton = null;
        private ButtonControl mBButton = null;
        private ButtonControl mBackButton = null; // there are two back buttons: B and start
        private StickControl mStick = StickControl.getControl(StickControl.St.LEFT);
        /// <summary>
        /// Zero-based offset from mIndexOfFirstChoice, not a line index in mLines.
        /// </summary>
        private int mSelectedChoice = 0;
        /// <summary>
        /// Both stay -1 until setChoices runs; every selection method indexes mLines with them, so
        /// choices must be set before the dialog is shown or updated.
        /// </summary>
        private int mIndexOfFirstChoice = -1,mIndexOfLastChoice = -1;
        /// <summary>
        /// Set by selectionButtonPressed and read by the hide animation's end delegate to decide
        /// which index to report.
        /// </summary>
        private bool mWasClosedWithBackChoice = false;

        /// <summary>
        /// Looping scale animation on the highlighted choice; null while no choice is highlighted.
        /// </summary>
        private UniformScaleLoop mSelectedItemAnim;
        /// <summary>
        /// Non-null only while an intro delay is counting down; during that time update ignores
        /// input and no choice is highlighted.
        /// </summary>
        private GameTimer mIntroDelayTimer = null;

        /// <summary>
        /// Temporary copies of choice strings drawn above the dialog while the highlight moves; the
        /// last animation's end delegate removes them.
        /// </summary>
        List<TextEffect> mTextEffects = new List<TextEffect>();
        AnimationContainer mTextEffectAnimations = new AnimationContainer();

        /// <summary>
        /// A non-opaque dialog gets top padding and centered anchoring. The hide delegate reads
        /// mWasClosedWithBackChoice when the animation ends, not at construction, so it reports
        /// whatever selectionButtonPressed last recorded.
        /// </summary>
        public Dialog(bool opaqueBackground, KuchibiGame myGame) : base(null,myGame)
        {
            mMyGame = myGame;
            if(!opaqueBackground)
            {
                mPadding = DIALOG_TOP_PADDING;
                Anchor = Anchor.CENTER;
            }
            Background = new DialogBackground(opaqueBackground,myGame);

            // setup show / hide animations
            createDialogShowHideAnimations(this,delegate(float totalProgress) {
                if(mWasClosedWithBackChoice)
                    dialogClosed(BACK_CHOICE);
                else
                    dialogClosed(mSelectedChoice);
            });
        }

        public override Matrix getTransformMatrix()
        {
            return mTransformMatrix;
        }

        protected override Vector2 calcInnerBounds()
        {
            Vector2 bounds = base.calcInnerBounds();
            bounds.Y -= 74;   // shave off the border + background row
            return bounds;
        }

        protected override void setInnerPos(Vector2 pos)
        {
            pos.Y -= 41; // the message in the upper row of the background has to be shifted up by 1/2 the height of a line of text
            base.setInnerPos(pos);
        }

        /// <summary>
        /// Called once the hide animation completes, with either a zero-based choice index or
        /// BACK_CHOICE.
        /// </summary>
        protected abstract void dialogClosed(int selectedIndex);

        /// <summary>
        /// Appends the title in the small font followed by 20 units of vertical padding, so it must
        /// be called before setChoices to end up above the choices.
        /// </summary>
        protected void setTitle(string title)
        {
            mLines.setTextAttributes(mMyGame.SmallFont,KuchibiGame.DIALOG_STRIP_TEXT_COLOR);
            mLines.addText(title);
            mLines.addVertPadding(20);
        }

        // indicies are zero based, don't include choices preceeded by a dash
        protected void setChoices(params string[] choices)
        {
            mLines.setTextAttributes(mMyGame.StandardFont,KuchibiGame.DIALOG_CHOICE_COLOR);
            mIndexOfFirstChoice = mLines.Count;
            mIndexOfLastChoice = mIndexOfFirstChoice + choices.Length-1;
            mLines.addText(choices);
        }

        /// <summary>
        /// The index is relative to the first choice. After the line is deleted, the range shrinks
        /// by one, the highlight resets to the first choice and layout is recomputed so the
        /// remaining lines get new positions.
        /// </summary>
        protected void removeChoice(int index)
        {
            mLines.deleteLine(mIndexOfFirstChoice + index);
            mIndexOfLastChoice--;
            setSelectedChoice(0);
            calcBoundsAndPositions();
        }

        /// <summary>
        /// Shorthand for setAandBButtonOptions with no B option and no horizontal padding.
        /// </summary>
        protected void setAButtonOption(string aButtonText,float vertPaddingBeforeButtons)
        {
            setAandBButtonOptions(aButtonText,null,vertPaddingBeforeButtons,0);
        }

        /// <summary>
        /// Shorthand for setAandBButtonOptions with no A option and no horizontal padding.
        /// </summary>
        protected void setBButtonOption(string bButtonText,float vertPaddingBeforeButtons)
        {
            setAandBButtonOptions(null,bButtonText,vertPaddingBeforeButtons,0);
        }

        /// <summary>
        /// Only a non-null text enables its buttons, so update ignores A, or B and Start, when that
        /// option was never set. With both options, B's hint follows A's on the same row after
        /// horizontal padding; with B alone, B takes the vertical padding itself.
        /// </summary>
        protected void setAandBButtonOptions(string aButtonText,string bButtonText,float vertPaddingBeforeButtons,float horzPaddingBetweenChoices)
        {
            if(aButtonText != null)
            {
                mAButton = ButtonControl.getControl(ButtonControl.Bt.A);
                mLines.addVertPadding(vertPaddingBeforeButtons);
                mLines.setTextAttributes(mMyGame.SmallFont,KuchibiGame.DIALOG_STRIP_TEXT_COLOR);
                mLines.addText('\x80'+" "+aButtonText);
            }

            if(bButtonText != null)
            {
                mBButton = ButtonControl.getControl(ButtonControl.Bt.B);
                mBackButton = ButtonControl.getControl(ButtonControl.Bt.START);
                if(aButtonText != null)
                    mLines.addHorzPadding(horzPaddingBetweenChoices);
                else
                    mLines.addVertPadding(vertPaddingBeforeButtons);
                mLines.setTextAttributes(mMyGame.SmallFont,KuchibiGame.DIALOG_STRIP_TEXT_COLOR);
                mLines.addText('\x81'+" "+bButtonText);
            }
        }

        /// <summary>
        /// With an intro delay pending, the highlight is left off here; update applies it when the
        /// timer expires.
        /// </summary>
        public override void showDialog()
        {
            if(mIntroDelayTimer == null)
                selectChoice(true);
            base.showDialog();
        }

        /// <summary>
        /// Resets the color and scale of the current choice and drops its scale animation.
        /// </summary>
        public override void dialogWasHidden()
        {
            selectChoice(false);
        }

        public override void draw()
        {
            // Text effects are drawn after the base dialog so they appear over the choice lines.
            base.draw();
            if(mTextEffects.Count > 0)
            {
                foreach(TextEffect fx in mTextEffects)
                {
                    fx.draw(mSpriteBatch,mMyGame.StandardFont);
                }
            }
        }

        public override void update(GamePadState pad,float elapsedSeconds)
        {
            base.update(pad,elapsedSeconds);

            // When the timer expires, the choice is highlighted and input is processed in that
            // same frame; until then the method returns early.
            if(mIntroDelayTimer != null)
            {
                mIntroDelayTimer.update(elapsedSeconds);
                if(mIntroDelayTimer.isExpired())
                {
                    mIntroDelayTimer = null;
                    selectChoice(true);
                }
                else
                    return; // skip input while we are counting down
            }

            if(mSelectedItemAnim != null)
                mSelectedItemAnim.update(elapsedSeconds);

            // Finished animations are cleared first. Input is read this frame only if none remain,
            // so a stick move cannot start a new transition while one is still running.
            if(mTextEffectAnimations.hasAnimations())
            {
                mTextEffectAnimations.update(elapsedSeconds);
                mTextEffectAnimations.clearInactive();
                if(mTextEffectAnimations.hasAnimations())
                    return;
            }

            // A takes precedence over B and Start. mBackButton is only checked when mBButton is
            // set, because the two are assigned together.
            if(mAButton != null && mAButton.isTriggered(pad,elapsedSeconds))
                selectionButtonPressed(false);
            else if(mBButton != null && (mBButton.isTriggered(pad,elapsedSeconds) || mBackButton.isTriggered(pad,elapsedSeconds)))
                selectionButtonPressed(true);
            else if(!handleAdditionalUpdateLogic(pad,elapsedSeconds))
            {
                // default behavior is to move up and down between the choices
                GameLib.UI.TextElem currentChoice = null,newChoice = null;
                Vector2 currentChoicePos = Vector2.Zero,newChoicePos = Vector2.Zero;
                bool animatedChoice = false;

                // The outgoing choice is unhighlighted before mSelectedChoice changes, because
                // selectChoice works on the current index.
                StickControl.Dir updown = mStick.getStickDirection2UpDown(pad,elapsedSeconds);
                if(updown == StickControl.Dir.UP)
                {
                    animatedChoice = true;
                    selectChoice(false);
                    mSelectedChoice--;
                    if(mSelectedChoice < 0) // wrap to last choice
                    {
                        mSelectedChoice = mIndexOfLastChoice - mIndexOfFirstChoice;
                        currentChoice = mLines.getLine(mIndexOfFirstChoice).getLastText();
                        newChoice = mLines.getLine(mIndexOfLastChoice).getLastText();
                        // The spacing is measured between the first choice and the line after it.
                        // The first choice slides one spacing above its slot, while the last
                        // choice enters from one spacing below its own slot, so both still travel
                        // upward.
                        float padding = mLines.getLine(mIndexOfFirstChoice+1).getLastText().Pos.Y - currentChoice.Pos.Y;
                        newChoicePos = new Vector2(newChoice.Pos.X,newChoice.Pos.Y + padding);
                        currentChoicePos = new Vector2(currentChoice.Pos.X,currentChoice.Pos.Y - padding);
                    }
                    else
                    {
                        // Without a wrap, the outgoing text slides from its own slot into the new
                        // one while fading out, and the incoming text starts in the old slot and
                        // slides into its own. Both therefore move in the stick's direction.
                        currentChoice = mLines.getLine(mIndexOfFirstChoice+mSelectedChoice+1).getLastText();
                        newChoice = mLines.getLine(mIndexOfFirstChoice+mSelectedChoice).getLastText();
                        currentChoicePos = newChoice.Pos;
                        newChoicePos = currentChoice.Pos;
                    }
                }
                else if(updown == StickControl.Dir.DOWN)
                {
                    animatedChoice = true;
                    selectChoice(false);
                    mSelectedChoice++;
                    if(mSelectedChoice > mIndexOfLastChoice - mIndexOfFirstChoice) // wrap to first choice
                    {
                        mSelectedChoice = 0;
                        currentChoice = mLines.getLine(mIndexOfLastChoice).getLastText();
                        newChoice = mLines.getLine(mIndexOfFirstChoice).getLastText();
                        // The spacing is measured between the last two choice lines. The incoming
                        // first choice starts one spacing above its slot, and the outgoing last
                        // choice exits one spacing below, so both travel downward.
                        float padding = currentChoice.Pos.Y - mLines.getLine(mIndexOfLastChoice-1).getLastText().Pos.Y;
                        newChoicePos = new Vector2(newChoice.Pos.X,newChoice.Pos.Y - padding);
                        currentChoicePos = new Vector2(currentChoice.Pos.X,currentChoice.Pos.Y + padding);
                    }
                    else
                    {
                        currentChoice = mLines.getLine(mIndexOfFirstChoice+mSelectedChoice-1).getLastText();
                        newChoice = mLines.getLine(mIndexOfFirstChoice+mSelectedChoice).getLastText();
                        currentChoicePos = newChoice.Pos;
                        newChoicePos = currentChoice.Pos;
                    }
                }

                // Start alphas of 1 and 0 make the old text fade out and the new text fade in over
                // the same duration.
                if(animatedChoice)
                {
                    // create effects that will fade in and out the strings in their starting (current) and end (new) positions
                    TextEffect fadeOutOldEffect = new TextEffect(currentChoice.Text,currentChoice.Pos,1f,mMyGame.StandardFont);
                    TextEffect fadeInNewEffect = new TextEffect(newChoice.Text,newChoicePos,0f,mMyGame.StandardFont);
                    mTextEffects.Add(fadeOutOldEffect);
                    mTextEffects.Add(fadeInNewEffect);
                    mTextEffectAnimations.add(new MoveAnimation2D()).move(fadeOutOldEffect,TEXT_EFFECT_DURATION,1f,currentChoicePos);
                    mTextEffectAnimations.add(new MoveAnimation2D()).move(fadeInNewEffect,TEXT_EFFECT_DURATION,1f,newChoice.Pos);
                    mTextEffectAnimations.add(new AlphaAnimation()).changeAlpha(fadeOutOldEffect,TEXT_EFFECT_DURATION,1f,1f,0);
                    mTextEffectAnimations.add(new AlphaAnimation()).changeAlpha(fadeInNewEffect,TEXT_EFFECT_DURATION,1f,0f,1);
                    // Attached to the last animation added; because all four share
                    // TEXT_EFFECT_DURATION, it runs when the transition ends. It removes both
                    // effects and highlights the new choice.
                    mTextEffectAnimations.getLast().EndDelegate = delegate(float totalProgress) {
                        mTextEffects.Remove(fadeOutOldEffect);
                        mTextEffects.Remove(fadeInNewEffect);
                        selectChoice(true);
                    };

                    mMyGame.SoundBank.PlayCue("Menu Change");
                }
            }
        }

        /// <summary>
        /// Reached only when neither A nor B/Start was triggered. Returning true from an override
        /// skips the default stick navigation for that frame.
        /// </summary>
        protected virtual bool handleAdditionalUpdateLogic(GamePadState pad,float elapsedSeconds)
        {
            return false;
        }

        /// <summary>
        /// The result is not reported here; it reaches dialogClosed only when the hide animation's
        /// end delegate runs.
        /// </summary>
        protected virtual void selectionButtonPressed(bool backChoice)
        {
            mWasClosedWithBackChoice = backChoice;
            mHideAnimation.start();
            mMyGame.SoundBank.PlayCue("Menu Select");
        }

        /// <summary>
        /// Works on the choice at mSelectedChoice. Highlighting sets the selected color and starts
        /// a new looping scale animation; unhighlighting drops the animation and restores the
        /// normal color and a scale of 1.
        /// </summary>
        private void selectChoice(bool select)
        {
            GameLib.UI.TextElem item = mLines.getLine(mIndexOfFirstChoice + mSelectedChoice).getLastText();
            if(select)
            {
                item.Color = KuchibiGame.DIALOG_SELECTED_CHOICE_COLOR;
                mSelectedItemAnim = new UniformScaleLoop(item,1.1f,1f,1,0.5f);
                mSelectedItemAnim.start();
            }
            else
            {
                mSelectedItemAnim = null;
                item.Color = KuchibiGame.DIALOG_CHOICE_COLOR;
                item.Scale = 1;
            }
        }

        /// <summary>
        /// Every choice line is reset first, so any earlier highlight is cleared no matter which
        /// choice held it. The index is relative to the first choice.
        /// </summary>
        public void setSelectedChoice(int index)
        {
            for(int ctr = mIndexOfFirstChoice;ctr <= mIndexOfLastChoice;++ctr)
            {
                GameLib.UI.TextElem item = mLines.getLine(ctr).getLastText();
                item.Color = KuchibiGame.DIALOG_CHOICE_COLOR;
                item.Scale = 1;
            }
            mSelectedChoice = index;
            GameLib.UI.TextElem selectedItem = mLines.getLine(mIndexOfFirstChoice + index).getLastText();
            selectedItem.Color = KuchibiGame.DIALOG_SELECTED_CHOICE_COLOR;
            selectedItem.Scale = 1;
            mSelectedItemAnim = new UniformScaleLoop(selectedItem,1.1f,1f,1,0.5f);
            mSelectedItemAnim.start();
        }

        /// <summary>
        /// Removes the current highlight; showDialog then leaves it off, and update restores it
        /// once the delay expires.
        /// </summary>
        public void setDelayTimer(float delay)
        {
            mIntroDelayTimer = new GameTimer(delay);
            selectChoice(false);
        }

        /// <summary>
        /// Static, so that any Dialog2DBase can reuse it. The delegate moves the screen center to
        /// the origin, scales and rotates by the current value, then moves it back, so the dialog
        /// spins and shrinks around the screen center. For a value of 0.5 this gives half size and
        /// a rotation of minus pi; a value of 1 gives full size and a whole turn.
        /// </summary>
        public static void createDialogShowHideAnimations(GameLib.UI.Dialog2DBase dialog,AnimationEndDelegate hideEndDelegate)
        {
            // scale down the dialog and rotate it; this makes it look like we are spinning-sucking the dialog into a point when we fade it out
            SetValueDelegate scaleAndRotateDialog = delegate(float currentValue) {
                dialog.TransformationMatrix = Matrix.CreateTranslation(-GameBase.SCREEN_CENTER_V3) * Matrix.CreateScale(currentValue) * Matrix.CreateRotationZ(currentValue*MathHelper.TwoPi*-1) * Matrix.CreateTranslation(GameBase.SCREEN_CENTER_V3);
            };

            // show animation
            AnimationContainer showAnim = new AnimationContainer();
            GenericAnimation ga = new GenericAnimation();
            ga.init(scaleAndRotateDialog,0);
            ga.add(0.3f,1,1);
            showAnim.add(ga);
            showAnim.add(new AlphaFadeIn(dialog,0.3f));
            dialog.ShowAnimation = showAnim;

            // hide animation
            AnimationContainer hideAnim = new AnimationContainer();
            // The hide animation reuses the same delegate, starting from 1. The end delegate is
            // attached to this animation rather than to the fade.
            ga = new GenericAnimation();
            ga.init(scaleAndRotateDialog,1);
            ga.add(0.3f,1,0);
            ga.EndDelegate = hideEndDelegate;
            hideAnim.add(ga);
            hideAnim.add(new AlphaFadeOut(dialog,0.3f));
            dialog.HideAnimation = hideAnim;
        }

        /// <summary>
        /// Draws the straight strip and its rounded cap in the text color, then the back label over
        /// the strip in white.
        /// </summary>
        public static void drawBackStrip(SpriteBatch spriteBatch,Texture2D stripTexture,KuchibiGame myGame)
        {
            spriteBatch.Draw(stripTexture,STRAIGHT_STRIP_DEST,STRAIGHT_STRIP_SRC,KuchibiGame.TEXT_COLOR);
            spriteBatch.Draw(stripTexture,ROUND_STRIP_DEST,ROUND_STRIP_SRC,KuchibiGame.TEXT_COLOR);
            spriteBatch.DrawString(myGame.SmallFont,'\x81'+" "+Properties.Resources.msg_back,BACK_TEXT_POS,Color.White);
        }

        /// <summary>
        /// A free-standing copy of a choice string. MoveAnimation2D drives it through setPos and
        /// AlphaAnimation through Alpha, and it is always drawn in the selected-choice color.
        /// </summary>
        class TextEffect : MoveAnimationTarget2D, AlphaAnimationTarget
        {
            public Vector2 Pos {
                get { return mPos; }
            }

            string mText;
            Vector2 mOrigin;
            Vector2 mPos;
            float mAlpha;
            Color mColor = KuchibiGame.DIALOG_SELECTED_CHOICE_COLOR;

            public TextEffect(string text,Vector2 pos,float alpha,SpriteFont font)
            {
                mText = text;
                mPos = pos;
                // Using half the measured size as the origin makes mPos the text's center when
                // drawn.
                mOrigin = font.MeasureString(text)/2;
                Alpha = alpha;
            }

            public void setPos(float x,float y)
            {
                mPos.X = x;
                mPos.Y = y;
            }

            public void draw(SpriteBatch spriteBatch,SpriteFont font)
            {
                spriteBatch.DrawString(font,mText,mPos,mColor,0,mOrigin,1,SpriteEffects.None,0);
            }

            public virtual float Alpha {
                get { return mAlpha; }
                // Only the alpha channel changes. For example, 0.5 becomes (byte)127.5, which is
                // 127.
                set { mAlpha = value; mColor = new Color(mColor.R,mColor.G,mColor.B,(byte)(value*255f)); }
            }
        }
    }
}
