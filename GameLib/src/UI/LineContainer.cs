/*
 * Lays out text and padding as a vertical list of lines, each a row of positioned elements. Text
 * enters through addText, which splits on newlines and tabs, or through addParagraph, which
 * word-wraps to a width. A pending-break flag decides whether the next element starts a new line
 * or joins the last one. After content is added, calcBounds measures the block and setPos places
 * each line by its alignment. TextElem can delay a text or colour change until before-change
 * animations finish, then start after-change animations.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameLib.UI
{	
	public class LineContainer
	{
		protected List<LineInfo> mLines;
		
		private SpriteFont mFont;
		private float mFontScale;
		private Color mColor;
		private Align mAlign;
		
		/// <summary>
		/// When set, the next addElem starts a new line instead of appending to the last one.
		/// </summary>
		private bool mBreakActive;
		/// <summary>
		/// Extra vertical gap between consecutive lines, used by both calcBounds and setPos.
		/// </summary>
		private float mLineKerning;
		
		//the string substitution char needs to not be kept in the end result strings
		private static readonly char NBSP_PLACEHOLDER = '¤';
		
		private Vector2 mBounds;
		public float LineKerning
		{
			get { return mLineKerning; }
			set { mLineKerning = value; }
		}
		
		public Vector2 Bounds
		{
			get { return mBounds; }
		}
		
		/// <summary>
		/// Read from the first line only, but written to every line.
		/// </summary>
		public float Alpha
		{
			get { return mLines[0].mLine.Alpha; }
			set
			{
				foreach(LineInfo line in mLines)
				{
					line.mLine.Alpha = value;
				}
			}
		}
		
		public int Count
		{
			get { return mLines.Count; }
		}
		
		public LineContainer()
		{
			mLines = new List<LineInfo>();
			mAlign = Align.CENTER;
			mLineKerning = 0;
		}
		
		public void draw(SpriteBatch spriteBatch)
		{
			foreach(LineInfo line in mLines)
			{
				line.mLine.draw(spriteBatch);
			}
		}
		
		public void setTextAttributes(SpriteFont font, Color color)
		{
			setTextAttributes(font, 1, color, mAlign);
		}
		
		public void setTextAttributes(SpriteFont font, float fontScale, Color color)
		{
			setTextAttributes(font, fontScale, color, mAlign);
		}
		
		public void setTextAttributes(SpriteFont font, Color color, Align align)
		{
			setTextAttributes(font, 1, color, align);
		}
		
		public void setTextAttributes(SpriteFont font, float fontScale, Color color, Align align)
		{
			mFont = font;
			mFontScale = fontScale;
			mColor = color;
			mAlign = align;
		}
		
		/// <summary>
		/// Newlines start new lines and tabs split a line into separate TextElems. For example,
		/// "A\tB\nC" gives one line with elements "A" and "B", then a line "C". An empty segment,
		/// such as from "\n\n", only sets a break. A break is also set between array entries, so
		/// each entry starts on its own line. The return value comes from the last addElem call, or
		/// null if nothing was added.
		/// </summary>
		public TextElem addText(params string[] texts)
		{
			TextElem retVal = null;
			for(int i = 0; i < texts.Length; i++)
			{
				string[] lines = texts[i].Split(new char[] {'\n'});
				for(int j = 0; j < lines.Length; j++)
				{
					if (lines[j].Length == 0)
					{
						mBreakActive = true;
					}
					else
					{
						string[] strs = lines[j].Split(new char[] {'\t'});
						foreach(string str in strs)
						{
							retVal = addElem(new TextElem(str, mFont, mFontScale, mColor));
						}
						if (j < lines.Length - 1)
						{
							mBreakActive = true;
						}
					}
				}
				if (i < texts.Length - 1)
				{
					mBreakActive = true;
				}
			}
			return retVal;
		}
		
		public void addParagraph(float maxWidth, string text)
		{
			addParagraph(maxWidth, text, int.MaxValue);
		}
		
		public void addParagraph(float maxWidth, string text, int maxLineCount)
		{
			StringBuilder currLine = new StringBuilder();
			// The width of a space, measured in context. If "X X" is 30 wide and "X" is 12, a
			// space counts as 6 before scaling.
			float spaceWidth = (mFont.MeasureString("X X").X - mFont.MeasureString("X").X*2) * mFontScale;
			float currLineWidth = 0;
			string[] words = text.Split(new char[] {' '});
			int numLinesAdded = 0;
			for( int i=0; i<words.Length; i++ )
			{
				string nextWord = words[i];
				
				// The whole word is replaced by spaces, so "¤¤¤" becomes three spaces, which
				// survive the split on ' ' and hold their width.
				if (nextWord.Length > 0 && nextWord[0] == NBSP_PLACEHOLDER)
				{
					int nbspCount = nextWord.Length;
					nextWord = "";
					for(int j = 0; j < nbspCount; j++)
					{
						nextWord += ' ';
					}
				}
				
				// A trailing line ending is stripped from the word and handled after the word is
				// placed, closing the current line.
				bool newLineRequested = nextWord.EndsWith("\r\n");
				if (newLineRequested)
				{
					nextWord = nextWord.Substring(0, nextWord.Length-2);
				} else {
					newLineRequested = nextWord.EndsWith("\n");
					if (newLineRequested)
					{
						nextWord = nextWord.Substring(0, nextWord.Length-1);
					}
				}
				
				if (nextWord.Length > 0)
				{
					float nextWordWidth = mFont.MeasureString(nextWord).X * mFontScale;
					// The first word on a line is always taken, even if it alone is wider than
					// maxWidth.
					if( currLine.Length == 0 )
					{
						currLine.Append(nextWord);
						currLineWidth += nextWordWidth;
					}
					else if( currLineWidth + spaceWidth + nextWordWidth <= maxWidth  )
					{
						currLine.Append(" ").Append(nextWord);
						currLineWidth += spaceWidth + nextWordWidth;
					}
					else
					{
						// The word does not fit, so the finished line is committed and the word
						// starts a new one; reaching maxLineCount drops all remaining words.
						mLines.Add(new LineInfo(new LineElem(new TextElem(currLine.ToString(), mFont, mFontScale, mColor), maxWidth), mAlign));
						mBreakActive = true;
						numLinesAdded++;
						if (numLinesAdded == maxLineCount)
						{
							return;
						}
						currLine = new StringBuilder(nextWord);
						currLineWidth = nextWordWidth;
					}
				}
				
				//takes up a whole line all by itself, and isn't connected to surrounding lines
				if (newLineRequested)
				{
					if (currLine.Length > 0)
					{
						mLines.Add(new LineInfo(new LineElem(new TextElem(currLine.ToString(), mFont, mFontScale, mColor), maxWidth), mAlign));
					}
					else
					{
						// A forced line ending on an empty line still adds a line, with a single
						// space, so a blank line keeps its height.
						mLines.Add(new LineInfo(new LineElem(new TextElem(" ", mFont, mFontScale, mColor), maxWidth), mAlign));
					}
					mBreakActive = true;
					numLinesAdded++;
					if (numLinesAdded == maxLineCount)
					{
						return;
					}
					currLine = new StringBuilder();
					currLineWidth = 0;
				}
			}
			
			// The leftover partial line cannot exceed maxLineCount, because the method has already
			// returned if the limit was reached.
			if(currLine.Length > 0)
			{
				mLines.Add(new LineInfo(new LineElem(new TextElem(currLine.ToString(), mFont, mFontScale, mColor), maxWidth), mAlign));
				mBreakActive = true;
			}
		}
		
		/// <summary>
		/// Appends to the last line unless there are no lines or a break is pending, then clears
		/// the break so later elements join this line.
		/// </summary>
		public TextElem addElem(AtomicElem elem)
		{
			LineElem lastLine;
			if(mLines.Count == 0 || mBreakActive)
			{
				lastLine = new LineElem();
				lastLine.addElems(elem);
				elem.ParentLine = lastLine;
				mLines.Add(new LineInfo(lastLine, mAlign));
			}
			else
			{
				lastLine = mLines[mLines.Count-1].mLine;
				lastLine.addElems(elem);
				elem.ParentLine = lastLine;
			}
			mBreakActive = false;
			return lastLine.getLastText();
		}
		
		/// <summary>
		/// Clears the break, so a following addElem appends to this line; insertLine leaves the
		/// break untouched.
		/// </summary>
		public void addLine(LineElem line)
		{
			mLines.Add(new LineInfo(line, mAlign));
			mBreakActive = false;
		}
		
		public void insertLine(int index, LineElem line)
		{
			mLines.Insert(index, new LineInfo(line, mAlign));
		}
		
		/// <summary>
		/// A line holding only a zero-width padding element adds vertical space; the break makes
		/// the next element start below it.
		/// </summary>
		public void addVertPadding(float padding)
		{
			LineElem lastLine = new LineElem();
			lastLine.addElems(new PaddingElem(0, padding));
			mLines.Add(new LineInfo(lastLine, mAlign));
			mBreakActive = true;
		}
		
		public void addHorzPadding(float padding)
		{
			addElem(new PaddingElem(padding, 0));
		}
		
		public void addBreak()
		{
			mBreakActive = true;
		}
		
		public LineElem getLine(int index)
		{
			return mLines[index].mLine;
		}
		
		public LineElem getLastLine()
		{
			if (mLines.Count == 0) return null;
			return mLines[mLines.Count-1].mLine;
		}
		
		public void deleteLine(int index)
		{
			mLines.RemoveAt(index);
		}
		
		public void deleteLastLine()
		{
			mLines.RemoveAt(mLines.Count-1);
		}
		
		public void clearLines()
		{
			mLines.Clear();
		}
		
		/// <summary>
		/// Width is the widest line, and height is the sum of line heights plus the gaps between
		/// them. For example, heights 20, 20 and 30 with kerning 4 give 70 + 2*4 = 78.
		/// </summary>
		public void calcBounds()
		{
			float width = 0;
			float height = 0;
			foreach(LineInfo line in mLines)
			{
				width = Math.Max(line.mLine.Bounds.X, width);
				height += line.mLine.Bounds.Y;
			}
			mBounds = new Vector2(width, height + (mLines.Count-1) * mLineKerning);
		}
		
		/// <summary>
		/// Needs calcBounds first, since the block width in mBounds.X is the width each line aligns
		/// within; each line is placed, then y moves down by its height plus the kerning.
		/// </summary>
		public void setPos(Vector2 pos)
		{
			foreach(LineInfo line in mLines)
			{
				line.mLine.setPosInfo(pos, mBounds.X, line.mAlign);
				pos.Y += mLineKerning + line.mLine.Bounds.Y; 
			}
		}
		
		/// <summary>
		/// The alignment is captured when the line is added, so a later setTextAttributes does not
		/// re-align existing lines.
		/// </summary>
		protected struct LineInfo
		{
			public LineElem mLine;
			public Align mAlign;

			public LineInfo(LineElem line, Align align)
			{
				mLine = line;
				mAlign = align;
			}
		}
	}
	
	public abstract class UIElem
	{
		protected Vector2 mPos;
		protected Vector2 mRoundedPos;
		protected Align mParentAlign;
		protected float mParentWidth;
		protected Vector2 mOriPos;
		protected Vector2 mOrigin;
		protected Vector2 mBounds;

		public Align ParentAlign
		{
			get { return mParentAlign; }
		}
		
		public float ParentWidth
		{
			get { return mParentWidth; }
		}
		
		public Vector2 OriPos
		{
			get { return mOriPos; }
		}
		
		public Vector2 Origin
		{
			get { return mOrigin; }
		}
		
		public Vector2 Bounds
		{
			get { return mBounds; }
		}
		
		protected UIElem() {}
		
		/// <summary>
		/// The stored origin, width and alignment are kept so updatePos can recompute the position
		/// later, for example after the text changes size.
		/// </summary>
		public virtual void setPosInfo(Vector2 oriPos, float parentWidth, Align align)
		{
			mOriPos = oriPos;
			mParentWidth = parentWidth;
			mParentAlign = align;
			updatePos();
		}
		
		public void updatePos()
		{
			calculatePos();
			//cache a rounded pos so when drawing we don't have to do it every time. Performance gain!
			mRoundedPos.X = (float) Math.Round(mPos.X);
			mRoundedPos.Y = (float) Math.Round(mPos.Y);
		}
		
		protected abstract void calculatePos();
		
		public abstract void draw(SpriteBatch spriteBatch);
	}
	
	public abstract class AtomicElem : UIElem, GameLib.Animation.UniformScaleAnimationTarget, GameLib.Animation.RotateAnimationTarget2D, GameLib.Animation.AlphaAnimationTarget, GameLib.Animation.ColorAnimationTarget, GameLib.Animation.MoveAnimationTarget2D
	{
		protected LineElem mParentLine;
		
		protected float mRotation;
		protected float mScale;
		protected Color mColor;
		protected float mAlpha;
		
		public LineElem ParentLine
		{
			set { mParentLine = value; }
		}
		
		public virtual float Rotation
		{
			get { return mRotation; }
			set
			{
				mRotation = value;
			}
		}
		
		public virtual float Scale
		{
			get { return mScale; }
			set
			{
				mScale = value;
			}
		}
		
		public virtual Color Color
		{
			get { return mColor; }
			set
			{
				mColor = value;
				// Colour and alpha mirror each other: a colour with A = 255 gives alpha 1.0, and
				// alpha 0.5 stores A = 127 because the cast truncates 127.5.
				mAlpha = value.A / 255.0f;
			}
		}
		
		public virtual float Alpha
		{
			get { return mAlpha; }
			set
			{
				mAlpha = value;
				mColor = new Color(mColor.R, mColor.G, mColor.B, (byte) (value * 255));
			}
		}
		
		public AtomicElem(Color color)
		{
			mColor = color;
			mRotation = 0;
			mScale = 1.0f;
			mAlpha = color.A / 255.0f;
		}
		
		/// <summary>
		/// The origin is the rounded centre, with midpoint values rounded to even, so bounds 41 by
		/// 20 give an origin of (20, 10); drawing rotates and scales about this point.
		/// </summary>
		protected void calculateOriginFromBounds()
		{
			mOrigin.X = (float) Math.Round(mBounds.X / 2);
			mOrigin.Y = (float) Math.Round(mBounds.Y / 2);
		}
		
		public Vector2 Pos
		{
			get { return mPos; }
		}
		
		/// <summary>
		/// Sets the position directly, skipping calculatePos and alignment.
		/// </summary>
		public virtual void setPos(float x, float y)
		{
			mPos.X = x;
			mPos.Y = y;
			mRoundedPos.X = (float) Math.Round(x);
			mRoundedPos.Y = (float) Math.Round(y);
		}
	}
	
	public class TextElem : AtomicElem
	{
		protected string mText;
		protected SpriteFont mFont;
		protected float mFontScale;
		
		private List<GameLib.Animation.AnimationBase> mBeforeChangeAnimations;
		private List<GameLib.Animation.AnimationBase> mAfterChangeAnimations;
		private GameLib.Animation.AnimationBase mLongestBeforeChangeAnimation;
		
		public string Text
		{
			get { return mText; }
			set
			{
				// Only a real change goes through setValuesBetweenAnimations, so setting the same
				// text does not restart the before-change animations.
				if (value != mText)//!= will use a string.Equals
				{
					setValuesBetweenAnimations(value, null);
				}
			}
		}
		
		public override Color Color
		{
			get { return mColor; }
			set
			{
				if (value != mColor)
				{
					setValuesBetweenAnimations (null, value);
				}
			}
		}
		
		public TextElem(string text, SpriteFont font, Color color) : this(text, font, 1.0f, color) {}
		
		public TextElem(string text, SpriteFont font, float fontScale, Color color) : base(color)
		{
			mText = text;
			mFont = font;
			mFontScale = fontScale;
			updateBounds();
		}
		
		/// <summary>
		/// A null text or colour keeps the current value. With no before-change animations, the
		/// change and the after-change animations happen at once. Otherwise all before-change
		/// animations start, and the change is tied to the end of the longest one. A second change
		/// made before that animation ends replaces its end delegate, so only the latest values are
		/// applied.
		/// </summary>
		public void setValuesBetweenAnimations(string text, Color? color)
		{
			GameLib.Animation.AnimationEndDelegate end = delegate(float totalProgress) {
				if (text != null) { setTextIgnoringBeforeAndAfterAnimations(text); }
				if (color.HasValue) { mColor = color.Value; }
				
				if(mAfterChangeAnimations != null)
				{
					foreach(GameLib.Animation.AnimationBase after in mAfterChangeAnimations)
					{
						after.start();
					}
				}
			};
			
			if (mBeforeChangeAnimations != null)
			{
				foreach(GameLib.Animation.AnimationBase before in mBeforeChangeAnimations)
				{
					before.start();
				}
				
				mLongestBeforeChangeAnimation.EndDelegate = end;
			}
			else
			{
				end(0);
			}
		}
		
		/// <summary>
		/// The parent line is re-measured and re-positioned too, so neighbouring elements reflow
		/// around the new width.
		/// </summary>
		public void setTextIgnoringBeforeAndAfterAnimations(string text)
		{
			mText = text;
			updateBounds();
			updatePos();
			if (mParentLine != null)
			{
				mParentLine.updateBounds();
				mParentLine.updatePos();
			}
		}
		
		/// <summary>
		/// The origin is taken from the unscaled measurement, because DrawString applies scale
		/// around the origin in the text's own space; only the stored bounds are then scaled.
		/// </summary>
		public virtual void updateBounds()
		{
			mBounds = mFont.MeasureString(mText);
			calculateOriginFromBounds();
			mBounds *= mFontScale;
		}
		
		/// <summary>
		/// mPos is the element's centre, matching the centred origin. With parent width 200, text
		/// width 50 and origin x 10, LEFT gives 35, CENTER gives 110 and any other alignment gives
		/// 185.
		/// </summary>
		protected override void calculatePos()
		{
			if( mParentAlign == Align.LEFT )
			{
				mPos.X = mOriPos.X + mBounds.X/2;
			}
			else if (mParentAlign == Align.CENTER)
			{
				mPos.X = mOriPos.X + mParentWidth/2 ;
			}
			else
			{
				mPos.X = mOriPos.X + mParentWidth - mBounds.X/2;
			}
			mPos.Y = mOriPos.Y + mBounds.Y/2;
		}
		
		public override void draw(SpriteBatch spriteBatch)
		{
			spriteBatch.DrawString(mFont, mText, mRoundedPos, mColor, mRotation, mOrigin, mScale * mFontScale, SpriteEffects.None, 0);
		}
		
		public void addBeforeChangeAnimation(GameLib.Animation.AnimationBase animation, Frame parent = null)
		{
			if (mBeforeChangeAnimations == null) { mBeforeChangeAnimations = new List<GameLib.Animation.AnimationBase>(); }
			mBeforeChangeAnimations.Add(animation);
			if (parent != null)
			{
				parent.addAnimation(animation, false);
			}
			// Ties keep the earlier animation, so the change fires when the first-added of the
			// longest animations ends.
			if (mLongestBeforeChangeAnimation == null || mLongestBeforeChangeAnimation.Duration < animation.Duration)
			{
				mLongestBeforeChangeAnimation = animation;
			}
		}
		
		public void addAfterChangeAnimation(GameLib.Animation.AnimationBase animation, Frame parent = null)
		{
			if (mAfterChangeAnimations == null) { mAfterChangeAnimations = new List<GameLib.Animation.AnimationBase>(); }
			mAfterChangeAnimations.Add(animation);
			if (parent != null)
			{
				parent.addAnimation(animation, false);
			}
		}
		/// <summary>
		/// Afterwards, text and colour changes apply at once with no animations.
		/// </summary>
		public void clearBeforeAndAfterChangeAnimations()
		{
			mBeforeChangeAnimations = null;
			mAfterChangeAnimations = null;
			mLongestBeforeChangeAnimation = null;
		}
	}
	
	public class DialogTextElem : TextElem
	{
		private Color mNormalColor;
		private Color mSelectedColor;
		private bool mSelected;
		
		/// <summary>
		/// Writes the colour field directly, so selection changes skip the before-change and
		/// after-change animations used by the Color property.
		/// </summary>
		public bool Selected
		{
			get { return mSelected; }
			set
			{
				mSelected = value;
				mColor = mSelected ? mSelectedColor : mNormalColor;
			}
		}
		
		public DialogTextElem(string line, Color selectedColor, Color normalColor, SpriteFont font) : base(line, font, normalColor)
		{
			mNormalColor = normalColor;
			mSelectedColor = selectedColor;
		}
	}
}
