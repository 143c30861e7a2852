/*
 * Abstract HUD component that draws coloured strip shapes cut from one texture, with text labels
 * on top, all tinted by one shared colour that a colour animation can drive through the Color
 * property. Strip and Text each keep a base position that move animations change through setPos,
 * and each recomputes its on-screen placement from it. NumberText turns a long into grouped digits
 * plus an optional suffix. Elements are kept in mStrips and mTexts keyed by ElemType, and slide
 * groups are kept in mShowHideAnimations. show() slides each group right by its width, and hide()
 * slides it back and switches the component off when the slide ends. Update advances those slides
 * and the general animation container.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using GameLib.Animation;

namespace Kuchibi.Scene
{
    /**
     * HUD in game state.
     * Structured roughly like a CompositeRenderable.
     */
    public abstract class HUD : DrawableKuchibiGameComponent, ColorAnimationTarget
    {
        /**
         * Offsets to position things in the HUD.
         */
        public const int TEXT_OFFSET = 25;
        /// <summary>
        /// Entries 0 to 3 of STRIP_SOURCES are straight parts indexed by StripType and entries 4 to
        /// 7 are the matching round ends, so draw adds this offset; for example RIGHT_BOTTOM (2)
        /// uses sources 2 and 6.
        /// </summary>
        public const int STRIP_INDEX_OFFSET = 4;
        public const int STRIP_ROUND_END_WIDTH = 40;
        protected const int STRIP_STRAIGHT_PART_WIDTH = 35;
        protected const int STRIP_HEIGHT = 49;
        protected const int STRIP_INNER_HEIGHT = 30;
        /// <summary>
        /// Subtracted from the y passed to the Strip constructor, so a strip is drawn 9 pixels
        /// higher than requested.
        /// </summary>
        protected const int STRIP_SHADOW_OFFSET = 9;
        protected const int STRIP_RIGHT_OFFSET = 3;

        /// <summary>
        /// Right-side strips and right-aligned texts anchor their right edge at base X plus this
        /// width, so they grow leftward as they get wider.
        /// </summary>
        protected const int MAX_STRIP_WIDTH = 320;

        /**
         * Sources for various HUD Strips in the hudStrips.png image.
         */
        public static readonly Rectangle[] STRIP_SOURCES =
        {
            // STRIP_BORDER_BLUE_SOURCE
            new Rectangle(0, 0, STRIP_STRAIGHT_PART_WIDTH, STRIP_HEIGHT),
            // STRIP_BORDER_RED_SOURCE
            new Rectangle(0, 50, STRIP_STRAIGHT_PART_WIDTH, STRIP_HEIGHT),
            // STRIP_BORDER_GREEN_SOURCE
            new Rectangle(43, 100, STRIP_STRAIGHT_PART_WIDTH, STRIP_HEIGHT),
            // STRIP_BORDER_YELLOW_SOURCE
            new Rectangle(43, 150, STRIP_STRAIGHT_PART_WIDTH, STRIP_HEIGHT),

            // STRIP_BORDER_BLUE_SOURCE
            new Rectangle(STRIP_STRAIGHT_PART_WIDTH, 0, STRIP_ROUND_END_WIDTH, STRIP_HEIGHT),
            // STRIP_BORDER_RED_SOURCE
            new Rectangle(STRIP_STRAIGHT_PART_WIDTH, 50, STRIP_ROUND_END_WIDTH, STRIP_HEIGHT),
            // STRIP_BORDER_GREEN_SOURCE
            new Rectangle(3, 100, STRIP_ROUND_END_WIDTH, STRIP_HEIGHT),
            // STRIP_BORDER_YELLOW_SOURCE
            new Rectangle(3, 150, STRIP_ROUND_END_WIDTH, STRIP_HEIGHT)
        };

        /**
         * Colors for various elements in the HUD.
         */
        public static readonly Color[] COLORS =
        {
            // STRIP_BLUE
            new Color(0, 0, 130),
            // STRIP_RED
            new Color(130, 0, 0),
            // STRIP_GREEN
            new Color(0, 130, 0),
            // STRIP_YELLOW
            new Color(0, 64, 130),
            // STRIP_PINK
            new Color(130, 0, 64),
            // STRIP_LIGHT_GREEN
            new Color(0, 130, 64),
            // STRIP_PURPLE
            new Color(130, 0, 130),
            // STRIP_CYAN
            new Color(0, 130, 130),
            // STRIP_ORANGE
            new Color(130, 64, 0)
        };

        /**
         * HUD strips types.
         */
        public enum StripType { LEFT_BOTTOM = 0, LEFT_TOP = 1, RIGHT_BOTTOM = 2, RIGHT_TOP = 3 };


        /**
         * ipmlementation for a Strip, shapes in the HUD that contain text.
         */
        protected class Strip : MoveAnimationTarget2D
        {
            private StripType mType;
            private HUD mHUD;
            /// <summary>
            /// Top-left anchor that move animations change; the destination rectangles are rebuilt
            /// from it on every change.
            /// </summary>
            private Vector2 mBasePos;
            /// <summary>
            /// Its Width doubles as the strip's stored width, which setPos and setWidthIfLarger
            /// read back.
            /// </summary>
            private Rectangle mStraightPartDest;
            private Rectangle mRoundPartDest;

            public Strip(StripType type, int y, int width, HUD hud)
            {
                this.mType = type;
                this.mHUD = hud;

                // Applies the shadow shift once, at construction only; setPos later takes
                // positions as given.
                y -= STRIP_SHADOW_OFFSET;

                if (this.mType == StripType.RIGHT_BOTTOM || this.mType == StripType.RIGHT_TOP)
                {
                    // Right strips start at x 960, so with MAX_STRIP_WIDTH their straight part
                    // ends at x 1280.
                    mBasePos = new Vector2(960, y);
                }
                else
                {
                    mBasePos = new Vector2(0, y);
                }

                this.calcPos(width);
            }

            public void draw()
            {
                // Both parts use the HUD's current colour, so fading mColor fades every strip
                // together.
                mHUD.mSpriteBatch.Draw(mHUD.mHUDStrips, mStraightPartDest,
                    STRIP_SOURCES[(int)mType],
                    mHUD.mColor);
                mHUD.mSpriteBatch.Draw(mHUD.mHUDStrips, mRoundPartDest,
                    STRIP_SOURCES[((int)mType) + STRIP_INDEX_OFFSET],
                    mHUD.mColor);
            }

            /// <summary>
            /// Only grows the strip: calling with 100 and then 80 leaves it 100 wide, so it never
            /// shrinks through this method.
            /// </summary>
            public void setWidthIfLarger(int width)
            {
                if (this.mStraightPartDest.Width < width)
                {
                    this.calcPos(width);
                }
            }

            public int getStraightPartWidth()
            {
                return this.mStraightPartDest.Width;
            }


            #region Animation interface
            public Vector2 Pos
            {
                get { return this.mBasePos; }
            }


            /// <summary>
            /// Called by move animations; it keeps the current width and only moves the rectangles.
            /// </summary>
            public void setPos(float x, float y)
            {
                this.mBasePos.X = x;
                this.mBasePos.Y = y;

                this.calcPos(this.mStraightPartDest.Width);
            }
            #endregion

            /// <summary>
            /// For right strips the straight part fills [base X + 320 - width, base X + 320) and
            /// the round end sits just left of it; with base X 960 and width 100 the straight part
            /// covers x 1180 to 1280 and the round end 1140 to 1180. For left strips the straight
            /// part starts at base X and the round end follows it, so with base X 0 and width 100
            /// it covers 0 to 100 and then 100 to 140.
            /// </summary>
            private void calcPos(int width)
            {
                if (this.mType == StripType.RIGHT_BOTTOM || this.mType == StripType.RIGHT_TOP)
                {
                    this.mStraightPartDest = new Rectangle((int)mBasePos.X + MAX_STRIP_WIDTH - width, (int)mBasePos.Y,
                        width, HUD.STRIP_HEIGHT);
                    this.mRoundPartDest = new Rectangle((int)mBasePos.X + MAX_STRIP_WIDTH - width - HUD.STRIP_ROUND_END_WIDTH,
                        (int)mBasePos.Y, HUD.STRIP_ROUND_END_WIDTH, HUD.STRIP_HEIGHT);
                }
                else
                {
                    this.mStraightPartDest = new Rectangle((int)mBasePos.X, (int)mBasePos.Y,
                        width, HUD.STRIP_HEIGHT);
                    this.mRoundPartDest = new Rectangle((int)mBasePos.X + width,
                        (int)mBasePos.Y, HUD.STRIP_ROUND_END_WIDTH, HUD.STRIP_HEIGHT);
                }
            }
        }

        /**
         * Implemenation for a text in the HUD.
         */
        protected class Text : MoveAnimationTarget2D
        {
            private string mText;
            private SpriteFont mFont;
            private bool mUseColor;
            private Vector2 mBasePos;
            private Vector2 mPos;
            private Vector2 mBounds;
            private bool mRightAlign;
            private HUD mHUD;
            /// <summary>
            /// Zero disables the shrink-to-fit loop in setText.
            /// </summary>
            private float mMaxWidth;
            /// <summary>
            /// Only ever lowered by setText and never raised again, so a text that later gets
            /// shorter keeps the smaller scale.
            /// </summary>
            private float mScale = 1.0f;

            /// <summary>
            /// Passes a maxWidth of 0, so text built this way is never scaled down.
            /// </summary>
            public Text(string text, int basePosX, int basePosY, bool rightAlign, SpriteFont font, bool useColor,
                HUD hud)
                : this(text, basePosX, basePosY, rightAlign, font, useColor, 0, hud) { }


            public Text(string text, int basePosX, int basePosY, bool rightAlign, SpriteFont font, bool useColor,
                float maxWidth, HUD hud)
            {
                this.mBasePos = new Vector2(basePosX, basePosY);
                this.mFont = font;
                this.mUseColor = useColor;
                this.mHUD = hud;
                this.mRightAlign = rightAlign;
                this.mMaxWidth = maxWidth;

                this.setText(text);
            }

            public void draw()
            {
                // The text takes the HUD tint only when useColor is set and is otherwise drawn
                // white; in both cases it is drawn at mScale.
                this.mHUD.mSpriteBatch.DrawString(this.mFont, this.mText, this.mPos,
                    this.mUseColor ? this.mHUD.mColor : Color.White, 0, Vector2.Zero, this.mScale, SpriteEffects.None, 0);
            }

            public void setText(string text)
            {
                this.mText = text;

                // mBounds holds the scaled size, and calcPos uses it for alignment and vertical
                // centring.
                mBounds = this.mFont.MeasureString(this.mText) * mScale;
                // Lowers the scale in steps of 0.01 until the text fits; a 250-pixel text with
                // maxWidth 200 ends near scale 0.8.
                while (mMaxWidth > 0 && mBounds.X > mMaxWidth)
                {
                    mScale -= 0.01f;
                    mBounds = this.mFont.MeasureString(this.mText) * mScale;
                }

                this.calcPos();
            }

            /// <summary>
            /// Measures the unscaled text, so it can differ from the drawn width after shrinking.
            /// </summary>
            public float getWidth()
            {
                return this.mFont.MeasureString(this.mText).X;
            }

            public float getHeight()
            {
                return this.mFont.MeasureString(this.mText).Y;
            }


            #region Animation interface
            public Vector2 Pos
            {
                get { return this.mBasePos; }
            }


            public void setPos(float x, float y)
            {
                this.mBasePos.X = x;
                this.mBasePos.Y = y;

                this.calcPos();
            }
            #endregion

            /// <summary>
            /// Centres the text vertically on base Y. Right-aligned text ends TEXT_OFFSET short of
            /// base X + 320, so with base X 960 and width 100 it starts at 960 + 320 - 25 - 100 =
            /// 1155. Left-aligned text starts at base X + 25.
            /// </summary>
            private void calcPos()
            {
                if (this.mRightAlign)
                {
                    this.mPos = new Vector2(mBasePos.X + MAX_STRIP_WIDTH - TEXT_OFFSET - mBounds.X,
                        mBasePos.Y - (mBounds.Y / 2));
                }
                else
                {
                    this.mPos = new Vector2(mBasePos.X + HUD.TEXT_OFFSET, mBasePos.Y - (mBounds.Y / 2));
                }
            }
        }


        protected class NumberText : HUD.Text, NumberTickAnimationTarget
        {
            private string mSuffix;

            private long mNumberValue;
            /// <summary>
            /// The setter rebuilds the text only when the value changes, so number-tick animations
            /// setting the same value each frame cost nothing. "N0" adds group separators for the
            /// current culture and no decimals.
            /// </summary>
            public long NumberValue
            {
                get { return this.mNumberValue; }
                set
                {
                    if (this.mNumberValue != value)
                    {
                        this.mNumberValue = value;

                        if (this.mSuffix == null)
                        {
                            this.setText(this.mNumberValue.ToString("N0"));
                        }
                        else
                        {
                            this.setText(this.mNumberValue.ToString("N0") + this.mSuffix);
                        }
                    }
                }
            }

            public NumberText(int value, string suffix, int basePosX, int basePosY, bool rightAlign, SpriteFont font, bool useColor,
                HUD hud)
                : this(value, suffix, basePosX, basePosY, rightAlign, font, useColor, 0, hud) { }


            public NumberText(int value, string suffix, int basePosX, int basePosY, bool rightAlign, SpriteFont font, bool useColor,
                float maxWidth, HUD hud)
                : base("", basePosX, basePosY, rightAlign, font, useColor, maxWidth, hud)
            {
                this.mSuffix = suffix;

                // Seeding a different value forces the NumberValue setter's inequality check to
                // pass, so the initial text is built.
                this.mNumberValue = value + 1; // Make sure they aren't equal
                this.NumberValue = value;
            }
        }

        /**
         * Info for showing and hiding tweens in the HUD.
         */
        protected struct ShowHideAnimationInfo
        {
            /// <summary>
            /// The same animation object is re-initialised on every show and hide. Because this is
            /// a class reference, the copies of the struct made in foreach still drive the shared
            /// animation.
            /// </summary>
            public MultiMoveAnimation2D mShowHideAnimation;
            public MoveAnimationTarget2D[] mShowHideAnimationTargets;
            /// <summary>
            /// Horizontal slide distance: show moves targets by +mMoveWidth and hide by
            /// -mMoveWidth.
            /// </summary>
            public float mMoveWidth;
            public float mMoveDuration;
            public float mMoveFactor;

            public ShowHideAnimationInfo(float moveWidth, float moveDuration, float moveFactor,
                params MoveAnimationTarget2D[] showHideAnimationsTargets)
            {
                this.mShowHideAnimation = new MultiMoveAnimation2D();
                this.mShowHideAnimationTargets = showHideAnimationsTargets;
                this.mMoveWidth = moveWidth;
                this.mMoveDuration = moveDuration;
                this.mMoveFactor = moveFactor;
            }
        }

        /**
         * Various types of HUD elements.
         */
        protected enum ElemType
        {
            /// <summary>
            /// Keys for mStrips and mTexts; a key holds one element, so adding again under the same
            /// key replaces nothing unless the dictionary entry is reassigned.
            /// </summary>
            LEVEL, SCORE, KUCHIBI_POWER, GENERAL_POWER, STREAK_POWER, LOOP_POWER, TIME,
            LEVEL_TEXT, SCORE_TEXT, KUCHIBI_POWER_TEXT, GENERAL_POWER_TEXT, STREAK_POWER_TEXT, LOOP_POWER_TEXT, TIME_TEXT,
            DIFFICULTY, REPLAY,
            X_BUTTON, X_BUTTON_HINT,
            JOKER_SELECTOR_TOP, JOKER_SELECTOR_BOTTOM
        };


        protected Texture2D mHUDStrips;
        protected Dictionary<ElemType, Strip> mStrips;
        protected Dictionary<ElemType, Text> mTexts;
        /// <summary>
        /// Starts fully transparent, so strips and tinted texts are invisible until the colour is
        /// set.
        /// </summary>
        protected Color mColor = Color.TransparentBlack;


        protected AnimationContainer mAnimations;
        protected List<ShowHideAnimationInfo> mShowHideAnimations;


        #region Implementation of ColorAnimationTarget
        public Color Color
        {
            get { return this.mColor; }
            set { this.mColor = value; }
        }
        #endregion



        public HUD(KuchibiGame myGame)
            : base(myGame)
        {
            // The strip texture is loaded once here and shared by every Strip through the HUD
            // reference.
            this.mHUDStrips = ((Game)this.mMyGame).Content.Load<Texture2D>("Images/hudStrips");

            this.mAnimations = new AnimationContainer();
            this.mShowHideAnimations = new List<ShowHideAnimationInfo>();
            this.mTexts = new Dictionary<ElemType, Text>();
            this.mStrips = new Dictionary<ElemType, Strip>();

            // A high update order makes the HUD update after components with lower values.
            this.UpdateOrder = 1000;

            // The HUD stays inactive and hidden until show() is called.
            this.Enabled = false;
            this.Visible = false;
        }

        /// <summary>
        /// Empties every element and animation list; any elements needed again must be added afresh
        /// after this.
        /// </summary>
        public virtual void reset()
        {
            this.mAnimations.clear();
            this.mShowHideAnimations.Clear();
            this.mTexts.Clear();
            this.mStrips.Clear();
        }

        #region Implementation of DrawableKuchibiGameComponent
        /// <summary>
        /// Strips are drawn before texts so the labels appear on top of their strips.
        /// </summary>
        public override void Draw(Microsoft.Xna.Framework.GameTime gameTime)
        {
            foreach (Strip strip in this.mStrips.Values)
            {
                strip.draw();
            }

            foreach (Text text in this.mTexts.Values)
            {
                text.draw();
            }
        }

        public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Slides are updated every frame whether or not they are running; they are never
            // removed here.
            foreach (ShowHideAnimationInfo showHideAnimation in this.mShowHideAnimations)
            {
                showHideAnimation.mShowHideAnimation.update(elapsedSeconds);
            }

            // General animations are cleared once none is running, so later animations start in an
            // empty container.
            if (this.mAnimations != null)
            {
                this.mAnimations.update(elapsedSeconds);

                if (!(this.mAnimations.isRunning()))
                {
                    this.mAnimations.clear();
                }
            }
        }
        #endregion


        /// <summary>
        /// Each slide is rebuilt from the targets' current positions and moved right by its width.
        /// Clearing EndDelegate stops a callback left over from an earlier hide from turning the
        /// HUD off mid-show.
        /// </summary>
        public virtual void show()
        {
            this.Visible = true;
            this.Enabled = true;

            foreach (ShowHideAnimationInfo showHideAnimation in this.mShowHideAnimations)
            {
                showHideAnimation.mShowHideAnimation.init(showHideAnimation.mShowHideAnimationTargets);
                showHideAnimation.mShowHideAnimation.addMoveByX(showHideAnimation.mMoveDuration, showHideAnimation.mMoveFactor,
                    new float[] { showHideAnimation.mMoveWidth });
                showHideAnimation.mShowHideAnimation.start();
                showHideAnimation.mShowHideAnimation.EndDelegate = null;
            }
        }

        public virtual void hide()
        {
            // Skipped when already hidden, so hiding twice does not slide the elements off
            // further.
            if (this.Visible)
            {
                foreach (ShowHideAnimationInfo showHideAnimation in this.mShowHideAnimations)
                {
                    showHideAnimation.mShowHideAnimation.init(showHideAnimation.mShowHideAnimationTargets);
                    showHideAnimation.mShowHideAnimation.addMoveByX(showHideAnimation.mMoveDuration, showHideAnimation.mMoveFactor,
                        new float[] { -showHideAnimation.mMoveWidth });
                    showHideAnimation.mShowHideAnimation.start();
                    // Every slide gets this callback, so whichever slide ends first turns the
                    // whole component off, including groups still moving.
                    showHideAnimation.mShowHideAnimation.EndDelegate = 
                        (float totalProgress) =>
                        {
                            this.Visible = false;
                            this.Enabled = false;
                        };
                }
            }
        }
    }
}
