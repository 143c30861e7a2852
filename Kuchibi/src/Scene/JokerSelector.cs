/*
 * Runs a HUD overlay in which the player picks one of six stones, laid out in a hexagon, with a
 * stick or the D-pad, then confirms with A or cancels with B. reset builds every text, strip,
 * stone and pointer sprite shifted off to the right and registers them all with one show/hide
 * slide. Update ignores input until that slide finishes and while the game is paused. show and
 * setColorsForLevel tint the stones, the pointer and the sparkles to the current level, and
 * hide(true) passes the chosen index to the board.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GameLib.GamePad;
using GameLib.Particle;
using GameLib.Scene;

namespace Kuchibi.Scene {
    public class JokerSelector : HUD {

        private const int STRIP_WIDTH = 280;
        private const float MOVE_DURATION = 0.3f;
        private const float MOVE_ANIM_FACTOR = 0.5f;
        private const int POINTER_SIZE = 92;
        private const float SELECTED_STONE_SCALE = 1.1f;
        private const string SHADOW_LAYER = "shadow";
        private const string STONE_LAYER = "stone";
        private const string FUSE_LAYER = "fuse";
        private const string POINTER_LAYER = "pointer";

        /// <summary>
        /// One 60x60 cell per level in column 0 of the stones sheet. setColorsForLevel picks the
        /// frame by a level index from 0 to 8.
        /// </summary>
        public static readonly Rectangle[] STONE_RECTANGLES = new Rectangle[] {
            new Rectangle(0 * 60, 0 * 60, 60, 60),
            new Rectangle(0 * 60, 1 * 60, 60, 60),
            new Rectangle(0 * 60, 2 * 60, 60, 60),
            new Rectangle(0 * 60, 3 * 60, 60, 60),
            new Rectangle(0 * 60, 4 * 60, 60, 60),
            new Rectangle(0 * 60, 5 * 60, 60, 60),
            new Rectangle(0 * 60, 6 * 60, 60, 60),
            new Rectangle(0 * 60, 7 * 60, 60, 60),
            new Rectangle(0 * 60, 8 * 60, 60, 60)};
        /// <summary>
        /// Fuse graphics for the six stones, indexed like STONES_POS. In reset each stone gets only
        /// its own entry, as a single-frame layer.
        /// </summary>
        public static readonly Rectangle[] FUSE_RECTANGLES = new Rectangle[] {
            new Rectangle(4 * 60, 11 * 60 + 0, 60+0, 0+8),
            new Rectangle(2 * 60, 11 * 60 + 0, 60+0, 0+60),
            new Rectangle(3 * 60, 11 * 60 + 0, 60+0, 0+60),
            new Rectangle(5 * 60, 11 * 60 + 0, 0+8, 0+60),
            new Rectangle(0 * 60, 11 * 60 + 0, 0+60, 0+60),
            new Rectangle(1 * 60, 11 * 60 + 0, 0+60, 0+60)};
        public static readonly Rectangle SHADOW_RECTANGLE = new Rectangle(
            0 * 78,
            2 * 78 + 44,
            78,
            78);
        /// <summary>
        /// Resting screen centres of the six stones, clockwise from the top: 0 top, 1 upper right,
        /// 2 lower right, 3 bottom, 4 lower left, 5 upper left, all around POINTER_POS. Update maps
        /// stick angles onto these indices, and the sparkle source is placed at these points
        /// directly.
        /// </summary>
        private static Vector2[] STONES_POS = new Vector2[] {
            new Vector2(1120, 365),
            new Vector2(1210, 395),
            new Vector2(1210, 485),
            new Vector2(1120, 515),
            new Vector2(1030, 485),
            new Vector2(1030, 395)
        };
        /// <summary>
        /// Six 92-pixel pointer frames, one per direction. reset rewrites the Y of every entry
        /// before adding each level layer, so after reset the array holds the Y of the last row.
        /// </summary>
        private static readonly Rectangle[] POINTER_RECTANGLES = new Rectangle[] {
            new Rectangle(0 * POINTER_SIZE, 0, POINTER_SIZE, POINTER_SIZE),
            new Rectangle(1 * POINTER_SIZE, 0, POINTER_SIZE, POINTER_SIZE),
            new Rectangle(2 * POINTER_SIZE, 0, POINTER_SIZE, POINTER_SIZE),
            new Rectangle(3 * POINTER_SIZE, 0, POINTER_SIZE, POINTER_SIZE),
            new Rectangle(4 * POINTER_SIZE, 0, POINTER_SIZE, POINTER_SIZE),
            new Rectangle(5 * POINTER_SIZE, 0, POINTER_SIZE, POINTER_SIZE),
        };
        private static Vector2 POINTER_POS = new Vector2(1120, 440);

        /// <summary>
        /// Index 0 to 5 of the highlighted stone. It starts at 0 and is not cleared by reset, which
        /// re-applies the enlarged scale to it.
        /// </summary>
        private int mCurrentDir;
        private MultiSprite[] mStoneSprites;
        private MultiSprite mPointer;
        private Particle2DSource mSparkleSource;
        private SparkleSpawner mSparkleSpawner;

        private ButtonControl mAButton = ButtonControl.getControl(ButtonControl.Bt.A);
        private ButtonControl mBButton = ButtonControl.getControl(ButtonControl.Bt.B);

        private class SparkleSpawner : BoxParticle2DSpawner {
            public SparkleSpawner(Texture2D texture, Particle2DContainer particleManager) :
                base(1, 
                    texture, 
                    Vector2.Zero, 
                    particleManager,
                    new Rectangle[] {
                        ExplosionManager.SMALL_PARTICLE_IMAGE_RECT_1,
                        ExplosionManager.SMALL_PARTICLE_IMAGE_RECT_2,
                        ExplosionManager.SMALL_PARTICLE_IMAGE_RECT_3
                    }) {
                // Each sparkle lives one second and drifts out toward a 50-pixel radius. After a
                // 0.5 s delay it fades and shrinks to nothing.
                mParticleLifetime = 1.0f;
                mTargetRadius.mValue = 50f;
                mTargetAlpha.mValue = 0f;
                mTargetAlpha.mDelay = 0.5f;
                mTargetScale.mValue = 0f;
                mTargetScale.mDelay = 0.5f;
                mRandomStartOffset = 5f;
                mRandomRotationOffset = MathHelper.PiOver2;
                mSize = new Vector2(30, 30);
            }

            protected override void initParticle(Particle2D particle, Vector2 pos) {
                // Draws a new target rotation between Pi and Pi plus a quarter Pi (180 to 225
                // degrees) for each particle before the base initialisation runs, so the sparkles
                // don't all turn alike.
                mTargetRotation.mValue = MathHelper.Pi + MathHelper.PiOver4 * (float)Particle2DSpawner.sRandom.NextDouble();
                base.initParticle(particle, pos);
            }
        }

        public JokerSelector(KuchibiGame myGame)
            : base(myGame) {
                mStoneSprites = new MultiSprite[6];
                DrawOrder = 2010;
                reset();
        }

        public override void reset() {
            base.reset();
            // Eleven slots, filled in order through cnt: the two texts and two strips added below,
            // then six stones, then the pointer.
            GameLib.Animation.MoveAnimationTarget2D[] animationTargets = new GameLib.Animation.MoveAnimationTarget2D[6 + 4 + 1];
            int cnt = 0;

            // load stones
            Texture2D stonesTexture = Game.Content.Load<Texture2D>("Images/stones");

            // set texts and strips
            mTexts.Add(ElemType.JOKER_SELECTOR_TOP, new HUD.Text(Properties.Resources.jokerSelector_title, 960, 303, true, mMyGame.SmallFont, false, this));
            mTexts.Add(ElemType.JOKER_SELECTOR_BOTTOM, new HUD.Text(Properties.Resources.jokerSelector_buttonDescription.Replace('@', '\x80').Replace('§', '\x81'), 960, 573, true, mMyGame.SmallFont, false, this));
            mStrips.Add(ElemType.JOKER_SELECTOR_TOP, new Strip(StripType.RIGHT_TOP, 289, STRIP_WIDTH, this));
            mStrips.Add(ElemType.JOKER_SELECTOR_BOTTOM, new Strip(StripType.RIGHT_BOTTOM, 560, STRIP_WIDTH, this));
            // Shift that puts the top strip's left edge at x = 1280. Every element gets the same
            // shift, and the slide of -shiftX brings it back. For example, a strip at x 1000 gives
            // 280, which moves a stone at 1120 to 1400.
            float shiftX = 1280 - mStrips[ElemType.JOKER_SELECTOR_TOP].Pos.X;
            foreach (Text text in mTexts.Values) {
                text.setPos(text.Pos.X + shiftX, text.Pos.Y);
                animationTargets[cnt++] = text;
            }
            foreach (Strip strip in mStrips.Values) {
                strip.setPos(strip.Pos.X + shiftX, strip.Pos.Y);
                animationTargets[cnt++] = strip;
            }

            // add animation targets
            for (int i = 0; i < 6; ++i) {
                mStoneSprites[i] = new MultiSprite();
                // Each stone stacks a shadow taken from the HUD strip sheet, then the stone
                // graphic with all nine level frames, then its own fuse, added below.
                mStoneSprites[i].addLayer(SHADOW_LAYER, mHUDStrips, new Rectangle[] { SHADOW_RECTANGLE });
                mStoneSprites[i].addLayer(STONE_LAYER, stonesTexture, STONE_RECTANGLES);
            }
            mStoneSprites[0].addLayer(FUSE_LAYER, stonesTexture, new Rectangle[] { FUSE_RECTANGLES[0] });
            mStoneSprites[1].addLayer(FUSE_LAYER, stonesTexture, new Rectangle[] { FUSE_RECTANGLES[1] });
            mStoneSprites[2].addLayer(FUSE_LAYER, stonesTexture, new Rectangle[] { FUSE_RECTANGLES[2] });
            mStoneSprites[3].addLayer(FUSE_LAYER, stonesTexture, new Rectangle[] { FUSE_RECTANGLES[3] });
            mStoneSprites[4].addLayer(FUSE_LAYER, stonesTexture, new Rectangle[] { FUSE_RECTANGLES[4] });
            mStoneSprites[5].addLayer(FUSE_LAYER, stonesTexture, new Rectangle[] { FUSE_RECTANGLES[5] });
            for (int i = 0; i < 6; ++i) {
                mStoneSprites[i].setPos(STONES_POS[i].X + shiftX, STONES_POS[i].Y);
                animationTargets[cnt++] = mStoneSprites[i];
            }
            // Re-applies the highlight to the stone kept in mCurrentDir.
            mStoneSprites[mCurrentDir].Scale = SELECTED_STONE_SCALE;
            mPointer = new MultiSprite();
            for (int i = 0; i < 9; ++i) {
                for (int j = 0; j < 6; ++j) {
                    // Points the shared rectangles at row i of the pointer sheet before layer i is
                    // added.
                    POINTER_RECTANGLES[j].Y = i * POINTER_SIZE;
                }
                mPointer.addLayer(POINTER_LAYER + i, Game.Content.Load<Texture2D>("Images/joker pointer"), POINTER_RECTANGLES);
                // All level layers start hidden. setColorsForLevel makes just one of them visible.
                mPointer.getLayer(POINTER_LAYER + i).Visible = false;
            }
            mPointer.setPos(POINTER_POS.X + shiftX, POINTER_POS.Y);
            animationTargets[cnt++] = mPointer;
            // One animation moves all eleven targets by -shiftX over MOVE_DURATION. Update checks
            // entry 0 of mShowHideAnimations to tell whether it is still running.
            mShowHideAnimations.Add(
                new ShowHideAnimationInfo(
                    -shiftX,
                    MOVE_DURATION,
                    0.5f,
                    animationTargets));

            // load particles
            Texture2D sparkleTexture = Game.Content.Load<Texture2D>("Images/particles");
            mSparkleSpawner = new SparkleSpawner(sparkleTexture, mMyGame.ExplosionManager.ParticleManager.ParticleContainer);
            mSparkleSource = new Particle2DSource(Vector2.Zero, -1f, -1f, null, mSparkleSpawner);
            // Uses the unshifted stone centre, where the stone rests once the slide is done.
            // Sparkles are only updated after that point.
            mSparkleSource.Pos = STONES_POS[mCurrentDir];
        }

        public override void Draw(GameTime gameTime) {
            // Immediate sorting draws in call order: the base HUD elements first, then the stones,
            // then the pointer on top.
            mSpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);
            base.Draw(gameTime);
            foreach (MultiSprite stoneSprite in mStoneSprites) {
                stoneSprite.draw(mSpriteBatch);
            }
            mPointer.draw(mSpriteBatch);
            mSpriteBatch.End();
        }

        public override void Update(GameTime gameTime) {
            base.Update(gameTime);

            // do nothing while move animations playing
            if (mShowHideAnimations[0].mShowHideAnimation.isRunning()) {
                return;
            }

            // update
            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // Sparkles keep animating while the game is paused; only the input below is blocked.
            mSparkleSource.update(elapsedTime);

            // do nothing while game is paused
            if (mMyGame.isPaused()) {
                return;
            }

            // check input
            GamePadState gamePadState = GamePad.GetState(mMyGame.PlayerIndex);
            // A confirms the highlighted stone and B cancels. Both go through hide(bool), and only
            // one of them acts per frame.
            if (mAButton.isTriggered(gamePadState, elapsedTime)) {
                hide(true);
            } else if (mBButton.isTriggered(gamePadState, elapsedTime)) {
                hide(false);
            } else {
                // Takes the first source whose magnitude exceeds 0.9: the left stick, then the
                // right stick, then the D-pad as a stick-like vector. If none passes, the
                // selection stays as it was, so releasing the stick keeps the last choice.
                Vector2 dir = gamePadState.ThumbSticks.Left;
                if (dir.Length() <= 0.9f) {
                    dir = gamePadState.ThumbSticks.Right;
                }
                if (dir.Length() <= 0.9f) {
                    dir = StickControl.getDPadDirection8AsStick(gamePadState.DPad);
                }
                if (dir.Length() > 0.9f) {
                    // Atan2 gives 0 degrees for right and 90 for up on the stick. Negative results
                    // are wrapped into 0 to 360.
                    float degrees = MathHelper.ToDegrees((float)Math.Atan2(dir.Y, dir.X));
                    if (degrees < 0) {
                        degrees += 360f;
                    }
                    mStoneSprites[mCurrentDir].Scale = 1.0f;
                    // Each stone owns a 60-degree sector counted clockwise from the top. At 90
                    // degrees, (7-1)%6 = 0, the top stone. At 30 degrees, 7%6 = 1, upper right. At
                    // 270 degrees, 7-4 = 3, the bottom stone. At 150 degrees, 7-2 = 5, upper left.
                    mCurrentDir = (7 - (int)(degrees / 60f)) % 6;
                    // Sets the current level's pointer layer to the frame for the new direction.
                    // Level 1 to 9 becomes layer 0 to 8.
                    mPointer.getLayer(POINTER_LAYER + (mMyGame.SaveGame.getGameData().getLevelInRange1To9() - 1)).CurrentFrame = mCurrentDir;
                    mStoneSprites[mCurrentDir].Scale = SELECTED_STONE_SCALE;
                    mSparkleSource.Pos = STONES_POS[mCurrentDir];
                }
            }
        }

        public void setColorsForLevel() {
            // Only applies while visible. The level index 0 to 8 selects the HUD colour, each
            // stone's frame and which of the nine pointer layers shows.
            if (Visible) {
                int level = mMyGame.SaveGame.getGameData().getLevelInRange1To9() - 1;
                mColor = HUD.COLORS[level];
                foreach (MultiSprite stoneSprite in mStoneSprites) {
                    stoneSprite.getLayer(STONE_LAYER).CurrentFrame = level;
                }

                mPointer.getLayer(POINTER_LAYER + level).CurrentFrame = mCurrentDir;
                // Hides all nine pointer layers before showing the current level's layer, so a
                // level change never leaves two visible.
                for (int i = 0; i < 9; mPointer.getLayer(POINTER_LAYER + (i++)).Visible = false);
                mPointer.getLayer(POINTER_LAYER + level).Visible = true;

                // Sparkles use the level colour darkened halfway toward black.
                mSparkleSpawner.Color = Color.Lerp(Color.Black, COLORS[level], 0.5f);
            }
        }

        public override void show() {
            base.show();
            setColorsForLevel();
            mMyGame.SoundBank.PlayCue("Activate Joker");
        }

        public void hide(bool stoneSelected) {
            // Ignored while hidden. Confirming passes the index 0 to 5 to the board; cancelling
            // only plays the close cue.
            if (Visible) {
                if (stoneSelected) {
                    mMyGame.getBoard().setJokerSelection(mCurrentDir);
                } else {
                    mMyGame.SoundBank.PlayCue("Close Joker");
                }
                hide();
            }
        }
    }
}
