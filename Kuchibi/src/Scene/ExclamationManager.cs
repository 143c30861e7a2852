using System.Collections.Generic;
using GameLib.Animation;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace Kuchibi.Scene
{
	/// <summary>
	/// A manager for exclamations, that handles creation, updating and drawing.
	/// </summary>
	public class ExclamationManager : DrawableKuchibiGameComponent
	{
		/// <summary>
		/// Duration of scale of appearing exclamation. [s]
		/// </summary>
		public const float SCALE_IN_DURATION = 0.25f;

		/// <summary>
		/// Duration of staying exclamation. [s]
		/// </summary>
		public const float DEFAULT_STAY_DURATION = 1.0f;

		/// <summary>
		/// Duration of fade out of exclamation. [s]
		/// </summary>
		public const float FADE_OUT_DURATION = 0.5f;

		/// <summary>
		/// To avoid collisions, exclamations are moved down if another exclamation occupies the
		/// space. This describes how many pixels they are moved down.
		/// </summary>
		private const int COLLISION_AVOIDANCE_Y_OFFSET = 60;

		/// <summary>
		/// The list of active exclamations.
		/// </summary>
		private List<Exclamation> mExclamations;
		
		/// <summary>
		/// The standard exclamation font.
		/// </summary>
		private SpriteFont mFont;

		/// <summary>
		/// The exclamation gradation effect.
		/// </summary>
		private Effect mEffect;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="myGame">Game instance</param>
		public ExclamationManager(KuchibiGame myGame)
			: base(myGame)
		{
			mFont = mMyGame.Content.Load<SpriteFont>("Fonts/PakenhamFree72BlackWhite");
			mEffect = mMyGame.Content.Load<Effect>("FX/Exclamation");
			// Set once here; the per-exclamation parameters are set on every draw.
			mEffect.Parameters["bandingFactor"].SetValue(25F);

			mExclamations = new List<Exclamation>();
			DrawOrder = 2020;
			// Starts hidden; showExclamation enables it, and Update disables it again once the
			// list is empty.
			Enabled = false;
			Visible = false;
		}

		/// <summary>
		/// Remove all exclamations from list.
		/// </summary>
		public void reset()
		{
			mExclamations.Clear();
		}

		/// <summary>
		/// Reset self and make invisible.
		/// </summary>
		public void hide()
		{
			Enabled = false;
			Visible = false;
			reset();
		}

		/// <summary>
		/// Update exclamations.
		/// </summary>
		/// <param name="gameTime">Frame time.</param>
		public override void Update(GameTime gameTime)
		{
			// Backwards so removing finished exclamations does not skip entries.
			for (int i = mExclamations.Count - 1; i >= 0; i--)
			{
				if (!mExclamations[i].update(gameTime))
				{
					mExclamations.RemoveAt(i);
				}
			}

			// If we're done, hide self
			if (mExclamations.Count == 0)
			{
				Enabled = false;
				Visible = false;
			}
		}

		/// <summary>
		/// Draw exclamations.
		/// </summary>
		/// <param name="gameTime">Frame time.</param>
		public override void Draw(GameTime gameTime)
		{
			foreach (Exclamation i in mExclamations)
			{
				i.draw(mSpriteBatch, mEffect, mFont);
			}
		}

		/// <summary>
		/// Show an exclamation with default parameters (no delay, no delegate, avoidCollision == true).
		/// </summary>
		/// <param name="text">Exclamation text.</param>
		/// <param name="pos">Center position of exclamation. Will be adjusted if it collides with other exclamations.</param>
		/// <param name="color1">One of the exclamation gradation colors.</param>
		/// <param name="color2">The other exclamation gradation color.</param>
		/// <param name="cueName">Name of the cue to play. Use {@code null} for no sound.</param>
		public void showExclamation(string text, Vector2 pos, Color color1, Color color2, string cueName)
		{
			showExclamation(text, pos, color1, color2, cueName, 0, SCALE_IN_DURATION, DEFAULT_STAY_DURATION, FADE_OUT_DURATION, null, true);
		}

		/// <summary>
		/// Show an exclamation with a custom end delegate (no delay, avoidCollision == true).
		/// </summary>
		public void showExclamation(string text, Vector2 pos, Color color1, Color color2, string cueName, ExclamationEndDelegate endDelegate)
		{
			showExclamation(text, pos, color1, color2, cueName, 0, SCALE_IN_DURATION, DEFAULT_STAY_DURATION, FADE_OUT_DURATION, endDelegate, true);
		}

		/// <summary>
		/// Show an exclamation with a custom end delegate (no delay).
		/// </summary>
		public void showExclamation(string text, Vector2 pos, Color color1, Color color2, string cueName, ExclamationEndDelegate endDelegate, bool avoidCollision)
		{
			showExclamation(text, pos, color1, color2, cueName, 0, SCALE_IN_DURATION, DEFAULT_STAY_DURATION, FADE_OUT_DURATION, endDelegate, avoidCollision);
		}

		/// <summary>
		/// Show an exclamation with a delay (no delegate, avoidCollision == true).
		/// </summary>
		public void showExclamation(string text, Vector2 pos, Color color1, Color color2, string cueName, float delay)
		{
			showExclamation(text, pos, color1, color2, cueName, delay, SCALE_IN_DURATION, DEFAULT_STAY_DURATION, FADE_OUT_DURATION, null, true);
		}

		/// <summary>
		/// Show an exclamation with a delay (no delegate).
		/// </summary>
		public void showExclamation(string text, Vector2 pos, Color color1, Color color2, string cueName, float delay, bool avoidCollision)
		{
			showExclamation(text, pos, color1, color2, cueName, delay, SCALE_IN_DURATION, DEFAULT_STAY_DURATION, FADE_OUT_DURATION, null, avoidCollision);
		}

		/// <summary>
		/// Show an exclamation with custom scale in/stay/fade out durations (no delegate, avoidCollision == true).
		/// </summary>
		public void showExclamation(string text, Vector2 pos, Color color1, Color color2, string cueName, float delay, float scaleInDuration, float stayDuration, float fadeOutDuration)
		{
			showExclamation(text, pos, color1, color2, cueName, delay, scaleInDuration, stayDuration, fadeOutDuration, null, true);
		}

		/// <summary>
		/// Show an exclamation with a custom end delegate (avoidCollision == true).
		/// </summary>
		public void showExclamation(string text, Vector2 pos, Color color1, Color color2, string cueName, float delay, float scaleInDuration, float stayDuration, float fadeOutDuration, ExclamationEndDelegate endDelegate)
		{
			showExclamation(text, pos, color1, color2, cueName, delay, scaleInDuration, stayDuration, fadeOutDuration, endDelegate, true);
		}

		/// <summary>
		/// Show an exclamation.
		/// </summary>
		/// <param name="text">Exclamation text.</param>
		/// <param name="pos">Center position of exclamation. Will be adjusted if it collides with other exclamations.</param>
		/// <param name="color1">One of the exclamation gradation colors.</param>
		/// <param name="color2">The other exclamation gradation color.</param>
		/// <param name="cueName">Name of the cue to play. Use {@code null} for no sound.</param>
		/// <param name="delay">Time until appearing.</param>
		/// <param name="scaleInDuration">Time of scaling in. This will not add the duration of the fade in.</param>
		/// <param name="stayDuration">Time of staying after scaling in.</param>
		/// <param name="fadeOutDuration">Duration of fade out.</param>
		/// <param name="endDelegate">Delegate to call after exclamation has been displayed.</param>
		/// <param name="avoidCollision">Determines whether to move down if the position already smells like something else.</param>
		public void showExclamation(string text, Vector2 pos, Color color1, Color color2, string cueName, float delay, float scaleInDuration, float stayDuration, float fadeOutDuration, ExclamationEndDelegate endDelegate, bool avoidCollision)
		{
			// Collision avoidance
			while (posCollidesWithExistingExclamation(pos, avoidCollision))
			{
				pos.Y += COLLISION_AVOIDANCE_Y_OFFSET;
			}

			// Get cue
			Cue cue = null;
			if (cueName != null)
			{
				// Playback is deferred to the first update after the delay has passed, so the
				// sound matches the appearance.
				cue = mMyGame.SoundBank.GetCue(cueName);
			}

			mExclamations.Add(new Exclamation(
				text, pos, color1.ToVector4(), color2.ToVector4(), cue,
				delay,
				scaleInDuration, stayDuration, fadeOutDuration,
				mFont, mEffect, endDelegate, avoidCollision
			));

			Enabled = true;
			Visible = true;
		}

		/// <summary>
		/// Determine whether a hypothetical exclamation would collide with an existing one.
		/// </summary>
		/// <param name="pos">Hypothetical position.</param>
		/// <param name="avoidCollision">Determines whether the hypothetical exclamation avoids collision.</param>
		/// <returns>{@code true} if the hypothetical position collides with an existing exclamation.</returns>
		private bool posCollidesWithExistingExclamation(Vector2 pos, bool avoidCollision)
		{
			foreach (Exclamation i in mExclamations)
			{
				// A collision counts if either the new exclamation or the existing one asks for
				// avoidance.
				if ((i.mAvoidCollision || avoidCollision) && System.Math.Abs(i.mPos.Y - pos.Y) < COLLISION_AVOIDANCE_Y_OFFSET)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Describing a single exclamation.
		/// </summary>
		private class Exclamation
		{
			private string mText;
			private Cue mCue;
			public Vector2 mPos;
			private Color mColor = Color.White;
			private Vector2 mOrigin;
			private float mScale;
			private float mDelay;
			private Vector4 mColor1;
			private Vector4 mColor2;
			private float mScaleInEnd;
			private float mFadeOutStart;
			private float mDuration;
			private double mElapsedSeconds;
			private ExclamationEndDelegate mEndDelegate;
			public bool mAvoidCollision;
			
			/// <summary>
			/// Constructor.
			/// </summary>
			/// <param name="text">Exclamation text.</param>
			/// <param name="pos">Center position of exclamation.</param>
			/// <param name="color1">One of the exclamation gradation colors.</param>
			/// <param name="color2">The other exclamation gradation color.</param>
			/// <param name="cue">The cue to play. Use {@code null} for no sound.</param>
			/// <param name="delay">Time until appearing.</param>
			/// <param name="scaleInDuration">Time of scaling in. This will not add the duration of the fade in.</param>
			/// <param name="stayDuration">Time of staying after scaling in.</param>
			/// <param name="fadeOutDuration">Duration of fade out.</param>
			/// <param name="font">The exclamation font.</param>
			/// <param name="endDelegate">Delegate to call after exclamation has been displayed.</param>
			/// <param name="avoidCollision">Determines whether to move down if the position already smells like something else.</param>
			public Exclamation(string text, Vector2 pos, Vector4 color1, Vector4 color2, Cue cue,
				float delay, float scaleInDuration, float stayDuration, float fadeOutDuration, SpriteFont font, Effect effect, ExclamationEndDelegate endDelegate, bool avoidCollision)
			{
				mText = text;
				mCue = cue;
				mPos = pos;
				mColor1 = color1;
				mColor2 = color2;
				mDelay = delay;
				mScaleInEnd = scaleInDuration;
				// Time points are measured from the end of the delay: for example, 0.25 scale-in +
				// 1.0 stay gives a fade-out start of 1.25 and a total of 1.75 s.
				mFadeOutStart = scaleInDuration + stayDuration;
				mDuration = mFadeOutStart + fadeOutDuration;
				mScale = 0;
				// Rotation and scale origin is the text center, so pos is the visual center.
				mOrigin = font.MeasureString(mText) / 2;
				mEndDelegate = endDelegate;
				mAvoidCollision = avoidCollision;
			}

			/// <summary>
			/// Update this exclamation, calculating proper colors and scale.
			/// </summary>
			/// <param name="gameTime">Frame time.</param>
			/// <returns>{@code true} if the exclamation hasn't finished yet.</returns>
			public bool update(GameTime gameTime)
			{
				double elapsedSeconds = gameTime.ElapsedGameTime.TotalSeconds;

				// Delay
				if (mDelay > 0)
				{
					// The delay is counted down before the elapsed time accumulates, so the
					// animation starts only after it.
					mDelay -= (float)gameTime.ElapsedGameTime.TotalSeconds;
					if (mDelay >= 0)
					{
						return true;
					}
					// The overshoot past zero is carried over so the excess time of this tick is
					// not lost.
					elapsedSeconds = System.Math.Abs(mDelay); // consume the remaining [negative] delay as time for this tick
				}

				// Start when we are done delaying
				if (mCue != null)
				{
					mCue.Play();
					mCue = null;
				}

				// Let's go
				mElapsedSeconds += elapsedSeconds;

				if (mElapsedSeconds <= mScaleInEnd)
				{
					// scale in
					mScale = (float)(mElapsedSeconds / mScaleInEnd);
				}
				else if (mElapsedSeconds < mFadeOutStart)
				{
					// scale up
					double visibleProgress = (mElapsedSeconds - mScaleInEnd) / (mFadeOutStart - mScaleInEnd);
					// Grows slowly from 1.0 to 1.1 during the stay.
					mScale = (float)(1 + visibleProgress / 10);
				}
				else if (mElapsedSeconds > mFadeOutStart)
				{
					if (mElapsedSeconds <= mDuration)
					{
						// fade out (includes minor scaling)
						double fadeOutProgress = (mElapsedSeconds - mFadeOutStart) / (mDuration - mFadeOutStart);
						mColor.A = (byte)((1 - fadeOutProgress) * 255);
						// Starts at 1.1 to continue where the stay phase ended, and grows to 1.6
						// at the end.
						mScale = (float)(1.1 + fadeOutProgress / 2); // start from scale from prior animation
					}
					else
					{
						// end
						mColor.A = 0;
						if (mEndDelegate != null)
						{
							// Called exactly once, on the tick the exclamation is removed.
							mEndDelegate();
						}
						return false;
					}
				}

				return true;
			}

			/// <summary>
			/// Draw this exclamation.
			/// Note that this will call spriteBatch.Begin()/End(), and pass the same arguments for Effect.Begin()/End().
			/// Also note that we draw the exclamation in world-space coordinates (no matrix or matrix of identity).
			/// </summary>
			/// <param name="spriteBatch">SpriteBatch to draw with.</param>
			/// <param name="effect">Effect to draw with.</param>
			/// <param name="font">Exclamation font. (Passed to not have to load it again and again)</param>
			public void draw(SpriteBatch spriteBatch, Effect effect, SpriteFont font)
			{
				effect.Parameters["color1"].SetValue(mColor1);
				effect.Parameters["color2"].SetValue(mColor2);
				// The gradient offset advances 40 units per second of visible time.
				effect.Parameters["offset"].SetValue((float)mElapsedSeconds * 40);

				spriteBatch.Begin(
					SpriteBlendMode.AlphaBlend,
					SpriteSortMode.Immediate, // Needed as Deferred with Custom Shaders doesn't call Shader
					SaveStateMode.SaveState
				);
				effect.Begin();
				effect.CurrentTechnique.Passes[0].Begin();
				spriteBatch.DrawString(font, mText, mPos, mColor, 0, mOrigin, mScale, SpriteEffects.None, 0);
				spriteBatch.End();
				effect.CurrentTechnique.Passes[0].End();
				effect.End();
			}
		}
	}
}
