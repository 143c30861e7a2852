/*
 * Draws the animated backdrop behind the screens and owns the game's music. Each background is six
 * translucent layer sprites, a left and a right strip for each of three depths, cut from three
 * textures by SOURCE_RECTS. New layers slide in from outside the screen while older ones slide out
 * and are removed. Index 0 of the sprite list is the title sprite, so the layers sit at indexes 1
 * to 6. The main background (level 0) also shows the title and drives two mirrored particle
 * sources that throw stones in from both sides. Entering and leaving the help page moves the same
 * layers between normal and widened positions, and music cues and volume categories are switched
 * alongside.
 */
using GameLib.Animation;
using GameLib.Animation.Predef;
using GameLib.Particle;
using GameLib.Scene;
using Kuchibi.Properties;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Kuchibi {
    public class GameBackground : Background {
        /// <summary>
        /// These index the second dimension of SOURCE_RECTS; setBackground pairs the texture
        /// suffixes -1, -2 and -3 with NEAR, MIDDLE and FAR.
        /// </summary>
        private const int NEAR = 0;
        private const int MIDDLE = 1;
        private const int FAR = 2;

        /// <summary>
        /// These index the third dimension of SOURCE_RECTS; left strips become the odd sprite
        /// indexes 1, 3 and 5, and right strips become 2, 4 and 6.
        /// </summary>
        private const int LEFT = 0;
        private const int RIGHT = 1;
        
        /// <summary>
        /// Shared by every layer slide in this class: each slide lasts one second, and 0.75 is
        /// passed as the MoveAnimation2D factor.
        /// </summary>
        public const float SPRITE_MOVE_DURATION = 1f;
        public const float SPRITE_MOVE_FACTOR = 0.75f;

        /// <summary>
        /// Alpha 76 out of 255, about 30 percent, is the tint every layer sprite is created with.
        /// </summary>
        private static readonly Color TRANSPARENT_WHITE = new Color(255, 255, 255, 76);
        
        /// <summary>
        /// Six zero offsets place left strips with their left edge at x 0 and right strips with
        /// their right edge at x 1280.
        /// </summary>
        private static readonly int[] BACKGROUND_OFFSETS_DEFAULT = new int[6];
        /// <summary>
        /// The order is FAR left, FAR right, MIDDLE left, MIDDLE right, NEAR left, NEAR right.
        /// Negative values push left strips further left and positive values push right strips
        /// further right; for example, the level 0 far left strip of width 676 centres at 338 - 500
        /// = -162 instead of 338.
        /// </summary>
        private static readonly int[] BACKGROUND_OFFSETS_FOR_HELP_PAGE = new int[] { -500, 365, -190, 455, -360, 340 };

        #region Sprite Source Rectangles
        /// <summary>
        /// Eighteen 60 by 60 cells from two columns of the stones texture, at x 0 and x 60, which
        /// the particles are drawn from.
        /// </summary>
        public static readonly Rectangle[] STONE_SOURCE_RECTS = new Rectangle[] {
            new Rectangle(0, 0, 60, 60),
            new Rectangle(60, 300, 60, 60),
            new Rectangle(0, 60, 60, 60),
            new Rectangle(60, 360, 60, 60),
            new Rectangle(0, 120, 60, 60),
            new Rectangle(60, 420, 60, 60),
            new Rectangle(0, 180, 60, 60),
            new Rectangle(60, 480, 60, 60),
            new Rectangle(0, 240, 60, 60),
            new Rectangle(60, 0, 60, 60),
            new Rectangle(0, 300, 60, 60),
            new Rectangle(60, 60, 60, 60),
            new Rectangle(0, 360, 60, 60),
            new Rectangle(60, 120, 60, 60),
            new Rectangle(0, 420, 60, 60),
            new Rectangle(60, 180, 60, 60),
            new Rectangle(0, 480, 60, 60),
            new Rectangle(60, 240, 60, 60)
        };

        /// <summary>
        /// Indexed as [level][depth][side] for levels 0 to 9. Every left rectangle starts at x 0
        /// and every right rectangle ends at x 1280 (for example 728 + 552), so the two strips come
        /// from the outer edges of the texture and the part between them is not drawn.
        /// </summary>
        private static readonly Rectangle[][][] SOURCE_RECTS = new Rectangle[][][] {
            new Rectangle[][] {
                new Rectangle[] {
                    new Rectangle(0, 0, 544, 720),
                    new Rectangle(0 + 728, 0, 552, 720)
                },
                new Rectangle[] {
                    new Rectangle(0, 0, 400, 720),
                    new Rectangle(0 + 640, 0, 640, 720)
                },
                new Rectangle[] {
                    new Rectangle(0, 0, 676, 720),
                    new Rectangle(0 + 764, 0, 516, 720)
                }
            },
            new Rectangle[][] {
                new Rectangle[] {
                    new Rectangle(0, 0, 330, 720),
                    new Rectangle(0 + 830, 0, 450, 720)
                },
                new Rectangle[] {
                    new Rectangle(0, 0, 716, 720),
                    new Rectangle(0 + 810, 0, 470, 720)
                },
                new Rectangle[] {
                    new Rectangle(0, 0, 430, 720),
                    new Rectangle(0 + 860, 0, 420, 720)
                }
            },
            new Rectangle[][] {
                new Rectangle[] {
                    new Rectangle(0, 0, 370, 720),
                    new Rectangle(0 + 640, 0, 640, 720)
                },
                new Rectangle[] {
                    new Rectangle(0, 0, 676, 720),
                    new Rectangle(0 + 888, 0, 392, 720)
                },
                new Rectangle[] {
                    new Rectangle(0, 0, 640, 720),
                    new Rectangle(0 + 930, 0, 350, 720)
                }
            },
            new Rectangle[][] { 
                new Rectangle[] { 
                    new Rectangle(0, 0, 574, 720),
                    new Rectangle(0 + 810, 0, 470, 720)
                },
                new Rectangle[] {
                    new Rectangle(0, 0, 680, 720),
                    new Rectangle(0 + 890, 0, 390, 720)
                },
                new Rectangle[] {
                    new Rectangle(0, 0, 370, 720),
                    new Rectangle(0 + 646, 0, 634, 720)
                }
            },
            new Rectangle[][] {
                new Rectangle[] {
                    new Rectangle(0, 0, 450, 720),
                    new Rectangle(0 + 780, 0, 500, 720)
                },
                new Rectangle[] {
                    new Rectangle(0, 0, 610, 720),
                    new Rectangle(0 + 930, 0, 350, 720)
                },
                new Rectangle[] {
                    new Rectangle(0, 0, 504, 720),
                    new Rectangle(0 + 660, 0, 620, 720)
                }
            },
            new Rectangle[][] {
                new Rectangle[] {
                    new Rectangle(0, 0, 604, 720),
                    new Rectangle(0 + 850, 0, 430, 720)
                },
                new Rectangle[] {
                    new Rectangle(0, 0, 430, 720),
                    new Rectangle(0 + 686, 0, 594, 720)
                },
                new Rectangle[] {
                    new Rectangle(0, 0, 524, 720),
                    new Rectangle(0 + 834, 0, 446, 720)
                }
            },
            new Rectangle[][] {
                new Rectangle[] {
                    new Rectangle(0, 0, 686, 720),
                    new Rectangle(0 + 920, 0, 360, 720)
                },
                new Rectangle[] {
                    new Rectangle(0, 0, 544, 720),
                    new Rectangle(0 + 810, 0, 470, 720)
                },
                new Rectangle[] {
                    new Rectangle(0, 0, 536, 720),
                    new Rectangle(0 + 904, 0, 376, 720)
                }
            },
            new Rectangle[][] {
                new Rectangle[] {
                    new Rectangle(0, 0, 444, 720),
                    new Rectangle(0 + 690, 0, 590, 720)
                },
                new Rectangle[] {
                    new Rectangle(0, 0, 360, 720),
                    new Rectangle(0 + 740, 0, 540, 720)
                },
                new Rectangle[] {
                    new Rectangle(0, 0, 570, 720),
                    new Rectangle(0 + 850, 0, 430, 720)
                }
            },
            new Rectangle[][] { 
                new Rectangle[] { 
                    new Rectangle(0, 0, 628, 720),
                    new Rectangle(0 + 750, 0, 530, 720)
                },
                new Rectangle[] {
                    new Rectangle(0, 0, 620, 720),
                    new Rectangle(0 + 894, 0, 386, 720)
                },
                new Rectangle[] {
                    new Rectangle(0, 0, 470, 720),
                    new Rectangle(0 + 826, 0, 454, 720)
                }
            },
            new Rectangle[][] {
                new Rectangle[] {
                    new Rectangle(0, 0, 686, 720),
                    new Rectangle(0 + 976, 0, 304, 720)
                },
                new Rectangle[] {
                    new Rectangle(0, 0, 500, 720),
                    new Rectangle(0 + 670, 0, 610, 720)
                },
                new Rectangle[] {
                    new Rectangle(0, 0, 540, 720),
                    new Rectangle(0 + 920, 0, 360, 720)
                }
            }
        };
        #endregion

        /// <summary>
        /// Configures the line spawner for one side of the screen. The two sides differ only in the
        /// sign of rotation and line and in a start angle shifted by half a turn, so the two
        /// streams mirror each other.
        /// </summary>
        private class ParticleSpawner : LineParticle2DSpawner {

            public ParticleSpawner(bool left, GameBackground background) : base(1, background.mParticleTexture, Vector2.Zero, background.mParticleManager.ParticleContainer, STONE_SOURCE_RECTS) {

                // Each particle lives six seconds and heads out to a radius of 453, with alpha and
                // scale both going to zero after delays of 0.3 and 0.1.
                this.mParticleLifetime = 6f;

                this.mTargetRadius.mValue = 453f;
                this.mTargetAlpha.mValue = 0f;
                this.mTargetAlpha.mDelay = 0.3f;
                this.mTargetScale.mValue = 0f;
                this.mTargetScale.mDelay = 0.1f;
                // The spread of Pi/15 is twice the Pi/30 by which each start angle sits below
                // TwoPi or Pi.
                this.mAngle = MathHelper.Pi / 15;

                if (left) {
                    // Two full turns: positive on the left side and negative on the right.
                    this.mTargetRotation.mValue = MathHelper.TwoPi * 2;
                    this.mStartAngle = MathHelper.TwoPi - MathHelper.Pi / 30;
                    this.mLine = new Vector2(0, -100);
                } else {
                    this.mTargetRotation.mValue = -MathHelper.TwoPi * 2;
                    this.mStartAngle = MathHelper.Pi - MathHelper.Pi / 30;
                    this.mLine = new Vector2(0, 100);
                }
            }
        }

        /// <summary>
        /// Level of the background last built by setBackground, with 0 meaning the main background.
        /// setBackground and reset read it to decide whether the title fades and whether the main
        /// theme is restarted.
        /// </summary>
        private int mCurrentLevel;

        public Particle2DGameComponent ParticleManager {
            get {
                return mParticleManager;
            }
        }


        /// <summary>
        /// The cue currently playing; each switch stops it as authored before a new cue is fetched
        /// and played.
        /// </summary>
        private Cue mBackgroundMusic;
        private Sprite mTitleSprite;

        private bool mGenerateParticles;
        private Particle2DSource mParticleSourceLeft;
        private Particle2DSource mParticleSourceRight;
        private Texture2D mParticleTexture;

        private AudioCategory mMusicCategory;
        private AudioCategory mSoundFXCategory;
        private VolumeAnimation mMusicFadeAnimation;

        private Particle2DGameComponent mParticleManager;

        private float mMusicVolume;
        public float MusicVolume {
            get {
                return mMusicVolume;
            }
            // The new volume applies at once to the Music category of the audio engine.
            set {
                mMusicVolume = value;
                mMusicCategory.SetVolume(mMusicVolume);
            }
        }

        private float mSoundFXVolume;
        public float SoundFXVolume {
            get {
                return mSoundFXVolume;
            }
            set {
                mSoundFXVolume = value;
                // The new volume applies at once to the Default category, which carries the sound
                // effects.
                mSoundFXCategory.SetVolume(mSoundFXVolume);
            }
        }

        public GameBackground(KuchibiGame myGame) : base(Color.White, myGame) {

            // Set one above this component's DrawOrder so the particles are drawn over the
            // background.
            mParticleManager = new Particle2DGameComponent(this.DrawOrder + 1, myGame);
            myGame.registerStandardComponent(mParticleManager);

            mParticleTexture = myGame.Content.Load<Texture2D>("Images/stones with connectors");

            // The sources sit 60 pixels, one stone width, outside the left and right edges of the
            // 1280 wide screen, at height 100.
            mParticleSourceLeft = new Particle2DSource(new Vector2(-60, 100), -1f, 0.2f, null, new ParticleSpawner(true, this));
            mParticleSourceRight = new Particle2DSource(new Vector2(1340, 100), -1f, 0.2f, null, new ParticleSpawner(false, this));

            mTitleSprite = new Sprite("Images/kuchibi title", new Vector2(640, 100), Color.White, Game.Content);
            mTitleSprite.Alpha = 0f;
            // The title is the first sprite, at index 0, which setBackground and the help-page
            // moves rely on when they treat indexes 1 to 6 as layers.
            this.addSprite(mTitleSprite);

            mSoundFXCategory = myGame.AudioEngine.GetCategory("Default");
            mMusicCategory = myGame.AudioEngine.GetCategory("Music");

            mBackgroundMusic = myGame.SoundBank.GetCue("One Sly Move");
            // The main theme starts with the game, before any background is set.
            mBackgroundMusic.Play();
        }

        public void reset() {
            // Returns to an empty main state with only the hidden title left, so the next
            // setBackground skips the slide-out and just slides new layers in.
            mAnimations.clear();
            removeSprites();
            mTitleSprite.Alpha = 0f;
            this.addSprite(mTitleSprite);
            mParticleManager.ParticleContainer.reset();
            mGenerateParticles = false;
            mMusicFadeAnimation = null;
            
            // The main theme is restarted only when a level background was active; on the main
            // background it keeps playing.
            if (mCurrentLevel != 0) {
                mBackgroundMusic.Stop(AudioStopOptions.AsAuthored);
                mBackgroundMusic = ((KuchibiGame)Game).SoundBank.GetCue("One Sly Move");
                mBackgroundMusic.Play();
                mCurrentLevel = 0;
            }
            
            // Both categories go back to full volume without changing mMusicVolume or
            // mSoundFXVolume.
            mMusicCategory.SetVolume(1f);
            mSoundFXCategory.SetVolume(1f);
        }


        public override void Update(GameTime gameTime) {
            base.Update(gameTime);

            float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // The particle sources advance only while the main background is up; setBackground
            // sets this flag.
            if (mGenerateParticles) {
                mParticleSourceLeft.update(elapsedSeconds);
                mParticleSourceRight.update(elapsedSeconds);
            }

            if (mMusicFadeAnimation != null) {
                mMusicFadeAnimation.update(elapsedSeconds);

                // A finished fade is dropped so later frames skip it.
                if (!mMusicFadeAnimation.isRunning()) {
                    mMusicFadeAnimation = null;
                }
            }
        }

        public void setLevelBackground(int level, ContentManager content) {
            this.setBackground(level, false, BACKGROUND_OFFSETS_DEFAULT, true, content);
        }

        public void setMainBackground(bool showTitle, bool showForHelpPage) {
            if (showForHelpPage) {
                // The help-page variant uses the widened offsets and leaves the current music
                // playing.
                this.setBackground(0, showTitle, BACKGROUND_OFFSETS_FOR_HELP_PAGE, false, Game.Content);
            } else {
                this.setBackground(0, showTitle, BACKGROUND_OFFSETS_DEFAULT, true, Game.Content);
            }
        }

        private void setBackground(int level, bool showTitle, int[] offsets, bool startMusic, ContentManager content) {
            // Layers still sliding out from an earlier change sit at indexes 1 to 6 ahead of the
            // current six; their removal would be lost with the cleared animations, so drop them now.
            while (this.getSpriteCount() > 7) {
                this.removeSprite(this.getSprite(1));
            }
            mAnimations.clear();

            // More sprites than the title means old layers exist. Each slides outward by its own
            // width, odd indexes (left strips) to the left and even ones to the right, and removes
            // itself when done, so the new layers appended after them end up at indexes 1 to 6.
            if (this.getSpriteCount() > 1) {
                for (int i = 1; i <= 6; i++) {

                    Sprite sprite = this.getSprite(i);

                    MoveAnimation2D animation = new MoveAnimation2D(); //deleted in background.update
                    animation.init(sprite);

                    if (i % 2 == 1) {
                        animation.addMoveByX(SPRITE_MOVE_DURATION, SPRITE_MOVE_FACTOR, -sprite.Width);
                    } else {
                        animation.addMoveByX(SPRITE_MOVE_DURATION, SPRITE_MOVE_FACTOR, sprite.Width);
                    }

                    animation.start();
                    // The sprite variable is declared inside the loop, so each delegate removes
                    // its own layer.
                    animation.EndDelegate = (totalProgress) => this.removeSprite(sprite);

                    mAnimations.add(animation);
                }

                // mCurrentLevel still holds the previous level here, so the title fades whenever
                // the main background is left or rebuilt; showTitleSprite below brings it back
                // when showTitle is set.
                if (mCurrentLevel == 0) {
                    this.hideTitleSprite();
                }
            }

            string spriteName;
            if (level == 0) {
                spriteName = "Images/Backgrounds/backgroundMain";
            } else {
                spriteName = "Images/Backgrounds/backgroundLevel" + level;
            }

            // One coin flip is shared by all six layers. The left and right strips of a depth, and
            // neighbouring depths on one side, get opposite flags, so their alpha loops run in
            // opposite order.
            bool flip = KuchibiGame.sRandom.NextDouble() < 0.5;

            // Left strips centre at half their width plus the offset, and right strips at 1280
            // minus half their width plus the offset; with default offsets, level 0 FAR gives 676
            // / 2 = 338 on the left and 1280 - 516 / 2 = 1022 on the right. Adding FAR, MIDDLE and
            // NEAR in that order, left before right, gives the odd and even index rule used above.
            this.addSprite(spriteName + "-3", new Vector2(SOURCE_RECTS[level][FAR][LEFT].Width / 2 + offsets[0], 360), SOURCE_RECTS[level][FAR][LEFT], flip, true, content);
            this.addSprite(spriteName + "-3", new Vector2(1280 - SOURCE_RECTS[level][FAR][RIGHT].Width / 2 + offsets[1], 360), SOURCE_RECTS[level][FAR][RIGHT], !flip, false, content);
            this.addSprite(spriteName + "-2", new Vector2(SOURCE_RECTS[level][MIDDLE][LEFT].Width / 2 + offsets[2], 360), SOURCE_RECTS[level][MIDDLE][LEFT], !flip, true, content);
            this.addSprite(spriteName + "-2", new Vector2(1280 - SOURCE_RECTS[level][MIDDLE][RIGHT].Width / 2 + offsets[3], 360), SOURCE_RECTS[level][MIDDLE][RIGHT], flip, false, content);
            this.addSprite(spriteName + "-1", new Vector2(SOURCE_RECTS[level][NEAR][LEFT].Width / 2 + offsets[4], 360), SOURCE_RECTS[level][NEAR][LEFT], flip, true, content);
            this.addSprite(spriteName + "-1", new Vector2(1280 - SOURCE_RECTS[level][NEAR][RIGHT].Width / 2 + offsets[5], 360), SOURCE_RECTS[level][NEAR][RIGHT], !flip, false, content);
            
            if (level == 0) {
                if (showTitle) {
                    this.showTitleSprite();
                }
                mGenerateParticles = true;
            } else {
                mGenerateParticles = false;
            }

            if (startMusic) {
                string musicName;
                if (level == 0) {
                    musicName = "One Sly Move";
                } else {
                    musicName = ((KuchibiGame)Game).getMusicNameForCurrentMode();
                }

                // Comparing cue names keeps the music playing without a restart when consecutive
                // backgrounds want the same cue.
                if (mBackgroundMusic.Name != musicName) {
                    mBackgroundMusic.Stop(AudioStopOptions.AsAuthored);
                    mBackgroundMusic = ((KuchibiGame)Game).SoundBank.GetCue(musicName);
                    mBackgroundMusic.Play();
                }
            }
            
            mCurrentLevel = level;
        }

        /// <summary>
        /// Here destination is the source rectangle in the texture, and pos is the centre where the
        /// layer comes to rest.
        /// </summary>
        private void addSprite(string name, Vector2 pos, Rectangle destination, bool flip, bool left, ContentManager content) {
            // The sprite starts one width further out, off its own side of the screen, and the
            // move animation below slides it to pos.
            Vector2 destinationPos = new Vector2(left ? pos.X - destination.Width : pos.X + destination.Width, pos.Y);
            Sprite sprite = new Sprite(name, destinationPos, destination, TRANSPARENT_WHITE, content);
            this.addSprite(sprite);

            // Each layer gets its own random timing, a duration of 7.5 to 10.5 and a fade time of
            // 0.1 to 0.5, so the layers pulse out of step.
            float fadeDuration = (7.5f + ((float)KuchibiGame.sRandom.NextDouble() * 3f));
            float fadeTime = 0.1f + ((float)KuchibiGame.sRandom.NextDouble() * 0.4f);
            
            AnimationBase animation;
            // flip only swaps the order of the alpha values 0.5 and 0.1 passed to AlphaLoop.
            if (flip) {
                animation = new AlphaLoop(sprite, 0.5f, 0.1f, fadeTime, fadeDuration);
            } else {
                animation = new AlphaLoop(sprite, 0.1f, 0.5f, fadeTime, fadeDuration);
            }

            animation.start();
            mAnimations.add(animation);

            MoveAnimation2D animation2 = new MoveAnimation2D();
            animation2.move(sprite, SPRITE_MOVE_DURATION, SPRITE_MOVE_FACTOR, pos);
            mAnimations.add(animation2);
        }

        public void hideTitleSprite() {
            // Any running fade-in is cancelled first so two fades never act on the title at once;
            // showTitleSprite does the same with fade-outs.
            mAnimations.removeType(typeof(AlphaFadeIn));
            AnimationBase animation = new AlphaFadeOut(mTitleSprite, 1f);
            animation.start();
            mAnimations.add(animation);
        }

        public void showTitleSprite() {
            mAnimations.removeType(typeof(AlphaFadeOut));
            AnimationBase animation = new AlphaFadeIn(mTitleSprite, 1);
            animation.start();
            mAnimations.add(animation);
        }

        public void enterHelpPage(bool gameOngoing) {
            // During a game the board is hidden and the main background is rebuilt in help layout,
            // without the title and without a music change.
            if (gameOngoing) {
                ((KuchibiGame)Game).getBoard().hide();
                this.setMainBackground(false, true);
                return;
            }
            
            // Without a game the main layers are already up, so they are only moved. Cancelling
            // every MoveAnimation2D first stops a slide still in progress from fighting the new
            // move. Each left layer, sprite i + 1, takes offset i, and each right layer, sprite i
            // + 2, takes offset i + 1.
            mAnimations.removeType(typeof(MoveAnimation2D));

            for (int i = 0; i <= 4; i+=2) {
                Sprite sprite = this.getSprite(i + 1);

                MoveAnimation2D animation = new MoveAnimation2D(); //deleted in background.update
                animation.move(sprite, SPRITE_MOVE_DURATION, SPRITE_MOVE_FACTOR, new Vector2(sprite.Width / 2 + BACKGROUND_OFFSETS_FOR_HELP_PAGE[i], 360));

                mAnimations.add(animation);

                sprite = this.getSprite(i + 2);

                animation = new MoveAnimation2D(); //deleted in background.update
                animation.move(sprite, SPRITE_MOVE_DURATION, SPRITE_MOVE_FACTOR, new Vector2(1280 - sprite.Width / 2 + BACKGROUND_OFFSETS_FOR_HELP_PAGE[i + 1], 360));

                mAnimations.add(animation);
            }
        }

        public void exitHelpPage(bool gameOngoing) {
            if (gameOngoing) {
                BoardBase board = ((KuchibiGame)Game).getBoard();
                board.exitHelpPage();
                // The board rebuilds the background for the saved level, taken through
                // getLevelInRange1To9.
                board.setBackgroundForLevel(((KuchibiGame)Game).SaveGame.getGameData().getLevelInRange1To9());
                return;
            }

            // Moves the layers back to their default resting places, with left edges at x 0 and
            // right edges at x 1280.
            mAnimations.removeType(typeof(MoveAnimation2D));

            for (int i = 0; i <= 4; i += 2) {
                Sprite sprite = this.getSprite(i + 1);

                MoveAnimation2D animation = new MoveAnimation2D(); //deleted in background.update
                animation.move(sprite, SPRITE_MOVE_DURATION, SPRITE_MOVE_FACTOR, new Vector2(sprite.Width / 2, 360));

                mAnimations.add(animation);

                sprite = this.getSprite(i + 2);

                animation = new MoveAnimation2D(); //deleted in background.update
                animation.move(sprite, SPRITE_MOVE_DURATION, SPRITE_MOVE_FACTOR, new Vector2(1280 - sprite.Width / 2, 360));

                mAnimations.add(animation);
            }

        }

        public void setMusicVolumeAfterLoad(float volume) {
            mMusicVolume = volume;
            // At exactly 1 no fade is created. Otherwise a VolumeFadeIn on the music category is
            // built from 2, 1 and the stored volume, and Update advances it until it stops
            // running.
            if (mMusicVolume != 1f) {
                mMusicFadeAnimation = new VolumeFadeIn(mMusicCategory, 2f, 1f, mMusicVolume);
                mMusicFadeAnimation.start();
            }
        }

        public void playGameWonMusic() {
            // Replaces whichever cue is playing; a later setBackground with startMusic compares
            // cue names and switches away from this one.
            mBackgroundMusic.Stop(AudioStopOptions.AsAuthored);
            mBackgroundMusic = ((KuchibiGame)Game).SoundBank.GetCue("Game Won Music");
            mBackgroundMusic.Play();
        }
    }
}
