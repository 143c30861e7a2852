/*
 * Shows medal notifications one at a time as a strip that slides up from the bottom of the screen,
 * with a medal icon and a sparkle burst tinted to the medal. showNotification enqueues a
 * notification and starts it if the queue was empty. Update drives a GenericAnimation that moves
 * the head notification through setPos, dequeues it when the animation ends, and starts the next
 * one. When the queue is empty, the component and its particle component disable themselves.
 * Notifications share the notifier's strip texture, medal sprite and font, so only the head of the
 * queue positions or draws them. A timer chain starts sparkles after the slide-in and later stops
 * them.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GameLib;
using GameLib.Animation;
using GameLib.Particle;
using GameLib.Scene;

using Kuchibi.Properties;

namespace Kuchibi.Scene
{
    public class MedalNotifier : DrawableKuchibiGameComponent
    {
        /// <summary>
        /// One queued message. It holds its own text and strip rectangles, but draws through
        /// resources owned by the notifier.
        /// </summary>
        private class Notification
        {
            private MedalData.Medal mMedal;
            public MedalData.Medal Medal { get { return mMedal; } }

            private MedalNotifier mNotifier;

            private string mText;
            /// <summary>
            /// Sits one pixel below the strip's resting Y of 680, matching the y + 1 offset in
            /// setPos.
            /// </summary>
            private Vector2 mTextPos = new Vector2(55, 681);

            /// <summary>
            /// Reuses the position and width of HUD strip sources 1 and 5 but crops the height to
            /// 40 pixels, the strip height used here.
            /// </summary>
            private static readonly Rectangle STRAIGHT_STRIP_SRC = 
                new Rectangle(HUD.STRIP_SOURCES[1].X, HUD.STRIP_SOURCES[1].Y, HUD.STRIP_SOURCES[1].Width, 40);
            private static readonly Rectangle ROUND_STRIP_SRC =
                new Rectangle(HUD.STRIP_SOURCES[5].X, HUD.STRIP_SOURCES[5].Y, HUD.STRIP_SOURCES[5].Width, 40);

            private Rectangle mStraightStripDest;
            private Rectangle mRoundStripDest;

            public Notification(MedalData.MedalType type, MedalData.Medal medal, MedalNotifier notifier)
            {
                switch (medal)
                {
                    case MedalData.Medal.BRONZE:
                        mText = Resources.medal_msg_introBronze;
                        break;
                    case MedalData.Medal.SILVER:
                        mText = Resources.medal_msg_introSilver;
                        break;
                    case MedalData.Medal.GOLD:
                        mText = Resources.medal_msg_introGold;
                        break;
                }
                // The medal intro text is a format string. Its placeholder receives the localized
                // name looked up under "medal_msg_" plus the medal type.
                mText = string.Format(mText, Resources.ResourceManager.GetString("medal_msg_" + type, Resources.Culture));
                mMedal = medal;
                mNotifier = notifier;
                Vector2 textSize = mNotifier.mMyGame.SmallFont.MeasureString(mText);
                // Width is the measured text width + 25 + 30 for the icon. The 40-pixel round cap
                // is placed right after it.
                mStraightStripDest = new Rectangle(0, 680, 
                    (int)textSize.X + 25 + TEXT_OFFSET_FOR_ICON, 40);
                mRoundStripDest = new Rectangle(mStraightStripDest.Width, mStraightStripDest.Y, 40, 40);
            }

            public void draw(SpriteBatch spriteBatch)
            {
                // Opens its own batch and closes it at the end of draw, so the caller's batch is
                // not left open.
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);
                // The strip takes the current HUD's tint and falls back to TEXT_COLOR when
                // setCurrentHUD has not supplied a HUD.
                Color color = (mNotifier.mHUD != null) ? mNotifier.mHUD.Color : KuchibiGame.TEXT_COLOR;

                spriteBatch.Draw(mNotifier.mStripTexture, mStraightStripDest, STRAIGHT_STRIP_SRC, color);
                spriteBatch.Draw(mNotifier.mStripTexture, mRoundStripDest, ROUND_STRIP_SRC, color);
                mNotifier.mMedalSprite.draw(spriteBatch);

                spriteBatch.DrawString(mNotifier.mMyGame.SmallFont, mText, mTextPos, Color.White);
                spriteBatch.End();
            }

            /// <summary>
            /// Called by the animation each frame with the current Y. The strips, the text (one
            /// pixel lower) and the shared medal icon (25 lower) all follow it.
            /// </summary>
            public void setPos(float y)
            {
                mStraightStripDest.Y = (int)y;
                mRoundStripDest.Y = (int)y;
                mTextPos.Y = y + 1;
                mNotifier.mMedalSprite.setPos(mNotifier.mMedalSprite.Pos.X, y + 25);
            }

            public void setMedalSprite()
            {
                // The medal's numeric value minus one picks one of the three 27-pixel frames added
                // in the constructor. A value of 1 selects the frame at x = 0.
                mNotifier.mMedalSprite.getLayer(MEDAL_LAYER).CurrentFrame = (int)mMedal - 1;
            }
        }

        private const string MEDAL_LAYER = "medals";

        /// <summary>
        /// Spawns sparkles that drift out toward a 50-pixel radius. After a half-second delay they
        /// fade and shrink to nothing over a 1.5-second lifetime.
        /// </summary>
        private class SparkleSpawner : PointParticle2DSpawner
        {
            public SparkleSpawner(Texture2D texture, Particle2DContainer particleManager)
                : base(2, texture, Vector2.Zero, particleManager,
                ExplosionManager.TINY_SPARKLE_IMAGE_RECT)
            {
                mParticleLifetime = 1.5f;

                mTargetRadius.mValue = 50;
                mTargetRadius.mAnimFactor = 0.75f;

                mTargetAlpha.mValue = 0;
                mTargetAlpha.mDelay = 0.5f;

                mTargetScale.mValue = 0;
                mTargetScale.mDelay = 0.5f;

                mRandomRotationOffset = MathHelper.Pi / 2;
                mTargetRadiusStartOffset = 13;
            }

            protected override void initParticle(Particle2D particle, Vector2 pos)
            {
                // Sets the shared rotation target before each particle is created, so every
                // sparkle gets a random angle between PI/4 and PI/2.
                mTargetRotation.mValue = (float)(MathHelper.PiOver4 + MathHelper.PiOver4 * sRandom.NextDouble());

                base.initParticle(particle, pos);
            }
        }

        private static readonly int TEXT_OFFSET_FOR_ICON = 30;

        private const float SHOW_HIDE_DURATION = 0.5f;
        private const float DISPLAY_DURATION = 5.0f;
        private Queue<Notification> mNotifications;
        private GenericAnimation mAnimation;

        private Texture2D mStripTexture;
        private MultiSprite mMedalSprite;
        private GameHUD mHUD;

        // sparkles
        public static readonly Color BRONZE_COLOR = new Color(201, 85, 40);
        public static readonly Color SILVER_COLOR = new Color(240, 240, 200);
        public static readonly Color GOLD_COLOR = new Color(255, 255, 81);
        private Particle2DGameComponent mParticleManager;
        private Particle2DSource mSparkleSource;
        private SparkleSpawner mSparkleSpawner;
        private bool mSparklesActive;
        private GameTimer mSparklesTimer;

        public MedalNotifier(KuchibiGame myGame)
            : base(myGame)
        {
            mParticleManager = new Particle2DGameComponent(20001, mMyGame);
            // The particle component is registered with the game separately, so it must be enabled
            // and disabled alongside this component.
            mMyGame.registerStandardComponent(mParticleManager);

            mNotifications = new Queue<Notification>();
            mStripTexture = myGame.Content.Load<Texture2D>("Images/hudStrips");
            Texture2D medalTexture = myGame.Content.Load<Texture2D>("Images/medals");
            mMedalSprite = new MultiSprite();
            mMedalSprite.addLayer(MEDAL_LAYER, medalTexture,
                new Rectangle(0, 0, 27, 27),
                new Rectangle(27, 0, 27, 27),
                new Rectangle(54, 0, 27, 27));
            mMedalSprite.setPos(35, 0);
            mAnimation = new GenericAnimation();

            // particle source init
            medalTexture = myGame.Content.Load<Texture2D>("Images/particles");
            mSparkleSpawner = new SparkleSpawner(medalTexture, mParticleManager.ParticleContainer); // rect = tiny sparkle
            // Fixed at (35, 705), where the medal icon rests when the strip is fully shown at 680
            // (x 35, y + 25).
            mSparkleSource = new Particle2DSource(new Vector2(35, 680 + 25), -1, -1, null,
                mSparkleSpawner);

            // Stays off until showNotification enables it.
            DrawOrder = 20000;
            Enabled = false;
            Visible = false;
        }

        /// <summary>
        /// Empties the queue only. The next Update then finds it empty and switches everything off.
        /// </summary>
        public void reset()
        {
            mNotifications.Clear();
        }

        public void setCurrentHUD(GameHUD hud)
        {
            mHUD = hud;
        }

        public override void Update(GameTime gameTime)
        {
            float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (mNotifications.Count > 0)
            {
                mAnimation.update(elapsedSeconds);
                if (!mAnimation.isRunning())
                {
                    // The head is removed once its animation finishes, and any waiting
                    // notification starts at once.
                    mNotifications.Dequeue();
                    if (mNotifications.Count > 0)
                    {
                        startNextNotification();
                    }
                }

                if (mSparklesActive)
                {
                    mSparkleSource.update(elapsedSeconds);
                }
                // The sparkle timer advances only while a notification exists.
                if (mSparklesTimer != null)
                {
                    mSparklesTimer.update(elapsedSeconds);
                }
            }
            else
            {
                // Nothing is left to show, so both this component and the particle component stop
                // updating and drawing until showNotification turns them back on.
                Enabled = false;
                Visible = false;
                mParticleManager.Enabled = false;
                mParticleManager.Visible = false;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            if (mNotifications.Count > 0)
            {
                mNotifications.Peek().draw(mSpriteBatch);
            }
        }

        /// <summary>
        /// The new notification starts immediately only if it is alone in the queue. Otherwise
        /// Update reaches it when earlier ones finish.
        /// </summary>
        public void showNotification(MedalData.MedalType type, MedalData.Medal medal)
        {
            mNotifications.Enqueue(new Notification(type, medal, this));
            if (mNotifications.Count == 1)
            {
                startNextNotification();
            }
            Enabled = true;
            Visible = true;
            mParticleManager.Enabled = true;
            mParticleManager.Visible = true;
        }

        private void startNextNotification()
        {
            Notification notification = mNotifications.Peek();
            notification.setMedalSprite();
            // Trace: Y starts at 720, slides to 680 in 0.5 s, holds for 5 s (a change of 0), then
            // slides back to 720 in 0.5 s, for 6 s in total.
            mAnimation.init(notification.setPos, 720);
            mAnimation.add(SHOW_HIDE_DURATION, 1, 680);
            mAnimation.addChangeBy(DISPLAY_DURATION, 1, 0);
            mAnimation.add(SHOW_HIDE_DURATION, 1, 720);
            mAnimation.start();

            // sparkle thing
            switch (notification.Medal)
            {
                case MedalData.Medal.BRONZE:
                    mSparkleSpawner.Color = BRONZE_COLOR;
                    break;
                case MedalData.Medal.SILVER:
                    mSparkleSpawner.Color = SILVER_COLOR;
                    break;
                case MedalData.Medal.GOLD:
                    mSparkleSpawner.Color = GOLD_COLOR;
                    break;
            }
            // Sparkles wait for the slide-in duration, so they begin as the strip arrives.
            mSparklesTimer = new GameTimer(SHOW_HIDE_DURATION, startSparklesDelegate);
        }

        public void startSparklesDelegate()
        {
            mSparklesActive = true;
            // Replaces the start timer with one that calls stopSparklesDelegate. The Medal sound
            // plays together with the sparkles.
            mSparklesTimer = new GameTimer(800, stopSparklesDelegate);
            mMyGame.SoundBank.PlayCue("Medal");
        }

        public void stopSparklesDelegate()
        {
            mSparklesActive = false;
            // Dropping the timer stops Update from advancing it.
            mSparklesTimer = null;
        }
    }
}
