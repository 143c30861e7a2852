/*
 * Runs the startup loading screen. loadContentAsync prepares the background, message, gamer
 * picture and zoom frame, all hidden at first. The base class then calls the show* hooks to start
 * fades and swap the message text. Update and the draw method need loadContentAsync to have run
 * first, since the spawn loop uses the timer and list created there. Only while the main-thread
 * action is between HIDE_SPLASH_SCREEN and INIT_COMPLETE, and no zoom message is shown, do stones
 * spawn into free cells of a 20x5 grid, animate, pop and free their cell. initComplete applies the
 * saved vibration setting and opens the main menu.
 */
using System;
using System.Collections.Generic;
using GameLib.GamePad;
using Kuchibi.UI;
using GameLib;
using GameLib.Animation;
using GameLib.Animation.Predef;
using GameLib.Scene;
using GameLib.UI;
using Kuchibi.Properties;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Audio;

namespace Kuchibi
{
	/// <summary>
	/// Kuchibi-specific GameInitComponent
	/// </summary>
	public class KuchibiGameInitComponent : GameInitComponent
	{
		/// <summary>
		/// Used for the message's text-change fades and for the gamer picture fade-in.
		/// </summary>
		private const float TEXT_FADE_IN_FADE_OUT_DURATION = 0.25f;

		/// <summary>
		/// The timer is restarted after every spawn, so at most one stone appears per expiry.
		/// </summary>
		private const float STONE_SPAWN_INTERVAL = 0.1f;
		private const float STONE_FADE_IN_DURATION = 0.75f;

		/// <summary>
		/// Visible time is BASE - VARIATION + NextDouble() * 2 * VARIATION, so 1.0 to 3.0 s;
		/// NextDouble 0.25 gives 1.5 s.
		/// </summary>
		private const float STONE_SHOW_DURATION_BASE = 2.0f;
		private const float STONE_SHOW_DURATION_VARIATION = 1.0f;

		/// <summary>
		/// Occupancy grid indexed [column, row]; true means a stone (or a permanent reservation)
		/// holds the cell.
		/// </summary>
		private bool[,] mStoneSlots = new bool[20, 5];

		private TextElem mMessage;
		private Frame mDefineZoomMessage;
		private bool mShowDefineZoomMessage;
		private Sprite mBackground;
		private AlphaFadeIn mTextFadeIn;
		private AlphaFadeIn mBackgroundFadeIn;
		private UniformScaleLoop mPulse;
		private List<StoneInfo> mStones;
		private GameTimer mStonesTimer;
		private GenericAnimation mGamerPictureFade;
		private Color mGamerPictureColor = Color.TransparentWhite;
		private Rectangle mGamerPictureDestRect;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="myGame">The KuchibiGame instance.</param>
		public KuchibiGameInitComponent(KuchibiGame myGame)
			: base(
				"Menu Select",
				"Menu Change",
				Color.White,
				Color.Red,
				KuchibiGame.DIALOG_TITLE_COLOR,
				myGame
			)
		{}

		/// <summary>
		/// Everything built here starts at alpha 0; the fades are registered but only started later
		/// by the show* hooks, while the pulse starts at once.
		/// </summary>
		protected override void loadContentAsync()
		{
			// just trigger loading so it's in the cache
			mMyGame.Content.Load<Texture2D>("Images/stones with connectors");

			// initialize stones
			mStones = new List<StoneInfo>();
			mStonesTimer = new GameTimer(STONE_SPAWN_INTERVAL);
			// These two cells are never freed, so no stone appears at x 610 or 670 in the top row,
			// the span of the gamer picture rectangle (608 to 672).
			mStoneSlots[9, 0] = true;
			mStoneSlots[10, 0] = true;

			mBackground = new Sprite(
				"Images/Backgrounds/start screen",
				GameBase.SCREEN_CENTER,
				Color.White,
				mMyGame.Content
			);
			mBackground.Alpha = 0;
			addSprite(mBackground);
			mBackgroundFadeIn = new AlphaFadeIn(mBackground, 0.5f);
			mAnimations.add(mBackgroundFadeIn);

			mMessage = new TextElem(Resources.gameInit_msg_loadingGameData, mMyGame.StandardFont, KuchibiGame.DIALOG_TITLE_COLOR);
			// x 640 centers horizontally; subtracting half of Bounds.Y centers the text vertically
			// on 360.
			mMessage.setPosInfo(new Vector2(640, 360 - mMessage.Bounds.Y / 2), 0, Align.CENTER);
			mMessage.Alpha = 0;
			mTextFadeIn = new AlphaFadeIn(mMessage, 0.5f);
			mAnimations.add(mTextFadeIn);
			// As before/after-change animations, these fades play when mMessage.Text is assigned;
			// setTextIgnoringBeforeAndAfterAnimations skips them.
			AlphaFadeOut messageFadeOut = new AlphaFadeOut(mMessage, TEXT_FADE_IN_FADE_OUT_DURATION);
			mAnimations.add(messageFadeOut);
			mMessage.addBeforeChangeAnimation(messageFadeOut);
			AlphaFadeIn messageFadeIn = new AlphaFadeIn(mMessage, TEXT_FADE_IN_FADE_OUT_DURATION);
			mAnimations.add(messageFadeIn);
			mMessage.addAfterChangeAnimation(messageFadeIn);

			mGamerPictureFade = new GenericAnimation();
			mAnimations.add(mGamerPictureFade);
			// A 64x64 rectangle centered on x 640, placed 10 px below the message's lower edge.
			mGamerPictureDestRect = new Rectangle(608, 360 + (int)mMessage.Bounds.Y / 2 + 10, 64, 64);

			// Looping scale pulse on the message, timed by the stone fade-in duration.
			mPulse = new UniformScaleLoop(mMessage, 1.1f, 1.0f, 1.0f, STONE_FADE_IN_DURATION);
			mPulse.Loop = true;
			mPulse.start();
			mAnimations.add(mPulse);

			mDefineZoomMessage = new Frame(mMyGame);
			mDefineZoomMessage.Anchor = Anchor.CENTER;
			mDefineZoomMessage.Padding = 280;
		}

		public override void Update(GameTime gameTime)
		{
			// Outside the spawn window below, existing stones are neither updated nor removed, so
			// they freeze in place.
			base.Update(gameTime);

			// add some stones
			if (mMainThreadAction > MainThreadAction.HIDE_SPLASH_SCREEN
			&&  mMainThreadAction < MainThreadAction.INIT_COMPLETE
			&&  !mShowDefineZoomMessage)
			{
				float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
				mStonesTimer.update(elapsedSeconds);
				if (mStonesTimer.isExpired())
				{
					Point slot;
					// Random retry until a free cell turns up; 98 of the 100 cells can take a
					// stone.
					do
					{
						// pick a slot, make sure it hasn't been taken
						slot = new Point(KuchibiGame.sRandom.Next(20), KuchibiGame.sRandom.Next(5));
					} while (mStoneSlots[slot.X, slot.Y]);
					mStoneSlots[slot.X, slot.Y] = true;
					// 60 px cells offset to (70, 450); cell (3, 2) lands at (250, 570).
					Vector2 pos = new Vector2(slot.X * 60 + 70, slot.Y * 60 + 450);

					// create the sprite
					Sprite stoneSprite = new Sprite(
						"Images/stones with connectors",
						pos,
						GameBackground.STONE_SOURCE_RECTS[KuchibiGame.sRandom.Next(GameBackground.STONE_SOURCE_RECTS.Length)],
						Color.White,
						mMyGame.Content
					);

					// calculate how long the stone will be visible
					float visibleDuration = (float)(STONE_SHOW_DURATION_BASE - STONE_SHOW_DURATION_VARIATION + KuchibiGame.sRandom.NextDouble() * STONE_SHOW_DURATION_VARIATION * 2);

					// animate fade in, show, and fade out
					AnimationContainer animations = new AnimationContainer();
					// Three alpha phases: fade in over STONE_FADE_IN_DURATION, hold for
					// visibleDuration, then 0.2 s to zero.
					AlphaAnimation alphaAnim = new AlphaAnimation();
					alphaAnim.init(stoneSprite, 0);
					alphaAnim.addAlphas(STONE_FADE_IN_DURATION, 1.0f, 1);
					alphaAnim.addAlphas(visibleDuration, 1.0f, float.PositiveInfinity);
					alphaAnim.addAlphas(0.2f, 1.0f, 0);
					alphaAnim.start();
					animations.add(alphaAnim);

					// animate scale when disappearing
					UniformScaleAnimation scaleAnim = new UniformScaleAnimation();
					scaleAnim.init(stoneSprite, 1);
					// Scale stays at 1 until the alpha fade-out begins, then grows to 1.3 over the
					// same 0.2 s.
					scaleAnim.addScales(STONE_FADE_IN_DURATION + visibleDuration, 1.0f, float.PositiveInfinity);
					scaleAnim.addScales(0.2f, 1.0f, 1.3f);
					scaleAnim.start();
					animations.add(scaleAnim);

					// animate rotate when disappearing
					RotateAnimation2D rotateAnim = new RotateAnimation2D();
					// Random start angle of 0, 90, 180 or 270 degrees; the quarter turn begins
					// 0.05 s into the fade-out and lasts 0.15 s, so it ends with the fade.
					rotateAnim.init(stoneSprite, (float)Math.PI / 2 * KuchibiGame.sRandom.Next(4));
					rotateAnim.addRotateBy(STONE_FADE_IN_DURATION + visibleDuration + 0.05f, 1, 0);
					rotateAnim.addRotateBy(0.15f, 1, (float)Math.PI / 2);
					rotateAnim.start();
					animations.add(rotateAnim);

					// play sound when disappearing
					animations.add(new TimerAnimation(STONE_FADE_IN_DURATION + visibleDuration, delegate(float totalProgress)
					{
						// Fires as the pop begins; freeing the cell here lets a new stone take it
						// while this one is still fading out.
						mMyGame.SoundBank.PlayCue("Stone Pop");
						// slot is declared inside the expiry block, so each delegate captures the
						// cell of its own stone.
						mStoneSlots[slot.X, slot.Y] = false;
					}));

					// add the stone
					mStones.Add(new StoneInfo(stoneSprite, animations));

					// start again
					mStonesTimer.restart(STONE_SPAWN_INTERVAL);
				}

				// move the stones
				for (int i = mStones.Count - 1; i >= 0; i--)
				{
					// Backward iteration keeps RemoveAt from skipping the next entry; a stone is
					// dropped once its whole container stops running.
					StoneInfo stone = mStones[i];
					stone.mAnimations.update(elapsedSeconds);
					if (!stone.mAnimations.isRunning())
					{
						mStones.RemoveAt(i);
					}
				}
			}
		}

		protected override void drawForGameInit(GameTime gameTime)
		{
			mSpriteBatch.Begin(
				SpriteBlendMode.AlphaBlend,
				SpriteSortMode.Deferred,
				SaveStateMode.SaveState
			);
			
			// The zoom frame replaces the picture, message and stones entirely; the null checks
			// cover draws before loadContentAsync has run.
			if (mShowDefineZoomMessage)
			{
				mDefineZoomMessage.draw();
			}
			else if (mMessage != null)
			{
				// gamer picture
				if (mGamerPictureColor.A > 0)
				{
					// Skipped until the fade has raised alpha above zero.
					mSpriteBatch.Draw(GamerPicture, mGamerPictureDestRect, mGamerPictureColor);
				}

				// message
				mMessage.draw(mSpriteBatch);

				// stones
				if (mStones != null)
				{
					foreach (StoneInfo i in mStones)
					{
						i.mSprite.draw(mSpriteBatch);
					}
				}
			}

			mSpriteBatch.End();
		}

		protected override void initComplete()
		{
			RumbleManager.setActive(((KuchibiGame)mMyGame).SaveGame.VibrationActive);
			((KuchibiGame)mMyGame).switchPhase(Phase.MAIN_MENU);
		}

		protected override int showLoadingGameDataMessage()
		{
			// The message text was set at construction, so no change animation plays here.
			mTextFadeIn.start();
			mBackgroundFadeIn.start();
			return 500; // [ms]
		}

		protected override int showLoadingPlayerDataMessage()
		{
			mGamerPictureFade.change(
				delegate(float currentValue)
				{
					// Maps the animated value to a byte alpha; 0.5 gives 127.
					mGamerPictureColor.A = (byte)(currentValue * 255);
				},
				TEXT_FADE_IN_FADE_OUT_DURATION,
				1,
				0,
				0, 1
			);

			// Assigning Text plays the fade-out/fade-in pair hooked up in loadContentAsync.
			mMessage.Text = string.Format(Resources.gameInit_msg_loadingPlayerData, Gamertag);
			return 500; // [ms]
		}

		protected override int showPressStartToBeginMessage(bool afterSignout)
		{
			// start over from nothing
			mGamerPictureColor = Color.TransparentWhite;
			// Clearing the flag resumes stone spawning and normal drawing.
			mShowDefineZoomMessage = false;

			if (afterSignout)
			{
				// After a sign-out the text switches instantly and 0 is returned, with no fade to
				// wait for.
				mMessage.setTextIgnoringBeforeAndAfterAnimations(Resources.gameInit_msg_pressStartToBegin);
				return 0;
			}
			else
			{
				mMessage.Text = Resources.gameInit_msg_pressStartToBegin;
				return 500;
			}
		}

		protected override void showDefineZoomMessage(bool firstGameStart)
		{
			// Setting the flag stops stone spawning and swaps drawing over to the frame.
			mShowDefineZoomMessage = true;
			// Cleared first so repeated calls do not pile up lines.
			mDefineZoomMessage.Lines.clearLines();

			mDefineZoomMessage.Lines.setTextAttributes(mMyGame.StandardFont, 0.8f, KuchibiGame.DIALOG_TITLE_COLOR, Align.LEFT);
			if (firstGameStart)
			{
				mDefineZoomMessage.Lines.addText(Resources.gameInit_msg_defineZoomAtFirstStart);
			}
			else
			{
				mDefineZoomMessage.Lines.addText(Resources.gameInit_msg_defineZoom);
			}
			mDefineZoomMessage.Lines.addVertPadding(25);
			mDefineZoomMessage.Lines.setTextAttributes(mMyGame.XBoxButtonsFont, Color.White, Align.CENTER);
			mDefineZoomMessage.Lines.addText("b");

			mDefineZoomMessage.Lines.setTextAttributes(mMyGame.StandardFont, 0.8f, KuchibiGame.DIALOG_TITLE_COLOR, Align.LEFT);
			if (firstGameStart)
			{
				mDefineZoomMessage.Lines.addText(" " + Resources.msg_continue);
				mDefineZoomMessage.Lines.addVertPadding(25);
				mDefineZoomMessage.Lines.setTextAttributes(((KuchibiGame)mMyGame).SmallFont, 0.9f, KuchibiGame.DIALOG_TITLE_COLOR, Align.CENTER);
				mDefineZoomMessage.Lines.addText(Resources.gameInit_msg_defineZoomInOptionsMenu);
			}
			else
			{
				mDefineZoomMessage.Lines.addText(" " + Resources.msg_ok);
			}

			// Layout must be recomputed after the line list changes, before the next draw.
			mDefineZoomMessage.calcBoundsAndPositions();
		}

		protected override Texture2D getTitleSafeCornerSprite()
		{
			return mMyGame.Content.Load<Texture2D>("Images/titleSafeCornerArrow");
		}

		/// <summary>
		/// Pairs each stone sprite with the container that drives and finishes its animations.
		/// </summary>
		private struct StoneInfo
		{
			public Sprite mSprite;
			public AnimationContainer mAnimations;

			public StoneInfo(Sprite sprite, AnimationContainer animations)
			{
				mSprite = sprite;
				mAnimations = animations;
			}
		}
	}
}
