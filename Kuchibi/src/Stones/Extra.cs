/*
 * Defines the abstract base for extras attached to a stone. Each extra holds its type, its owning
 * stone and the game, and has a default score multiplier of 1. Subclasses must supply an apply
 * step. Static helpers classify an extra by testing whether its ExtraType value falls in a range
 * of the enum, and map each type to a sprite-sheet frame index or to a 60-pixel source rectangle,
 * with a separate mapping for display in the queue. The range tests depend on the enum's
 * declaration order, so inserting or reordering members changes which types count as bombs or
 * twinkle extras.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using GameLib;
using System.Xml.Serialization;

namespace Kuchibi.Stones
{
	/// <summary>
	/// This class is the superclass for all "extras" that could be given to the player,
	/// e.g. bomb stones, joker stones
	/// </summary>
	public abstract class Extra
	{	
		//--------------------------------------------------------------------------
		public enum ExtraType{ NONE, BOMB_LOOP, BOMB_VERTICAL, BOMB_HORIZONTAL, SUPER_BOMB_LOOP, SUPER_BOMB_VERTICAL, SUPER_BOMB_HORIZONTAL, 
								JOKER, SKULL, MULTIPLIER_2, MULTIPLIER_3, MULTIPLIER_4, MULTIPLIER_5}

		//--------------------------------------------------------------------------
		protected ExtraType mType;

		//--------------------------------------------------------------------------
		/// <summary>
		/// the stone to which this extra belongs
		/// </summary>
		protected BasicStone mMyStone;

		/// <summary>
		/// needed to access Singletons
		/// </summary>
		protected KuchibiGame mMyGame;


		//--------------------------------------------------------------------------
		public ExtraType Type
		{
			get
			{
				return mType;
			}
		}


		//--------------------------------------------------------------------------
		protected Extra(ExtraType type, BasicStone myStone, KuchibiGame myGame)
		{
			mType = type;
			mMyStone = myStone;
			mMyGame = myGame;
		}


		//--------------------------------------------------------------------------
		public virtual int getScoreMultiplier()
		{
			// Returning 1 leaves the score unscaled for any extra that does not override this.
			return 1;
		}


		//--------------------------------------------------------------------------
		public abstract void apply(int score, BasicStone ignitionStone, BoardBase.IgnitionReason ignitionReason, int delayIndex);


		//--------------------------------------------------------------------------
		public static bool isBombExtra(Extra extra)
		{
			// Null gives false. The test relies on declaration order: BOMB_LOOP through
			// SUPER_BOMB_HORIZONTAL covers the three regular and three super bombs, so JOKER,
			// SKULL, NONE and the multipliers return false.
			return (	(extra != null) && 
						((int)extra.mType >= (int)ExtraType.BOMB_LOOP) && 
						((int)extra.mType <= (int)ExtraType.SUPER_BOMB_HORIZONTAL));
		}


		//--------------------------------------------------------------------------
		public static bool isTwinkleExtra(Extra extra)
		{
			// Same order-based test with a wider range ending at SKULL. For example, JOKER (value
			// 7) lies between BOMB_LOOP (1) and SKULL (8) and returns true, while NONE (0) and
			// MULTIPLIER_2 (9) onward return false.
			return (	(extra != null) && 
						((int)extra.mType >= (int)ExtraType.BOMB_LOOP) && 
						((int)extra.mType <= (int)ExtraType.SKULL));
		}


		//--------------------------------------------------------------------------
		public static int getSpriteSheetIndexForExtra(ExtraType type)
		{
			// Indices follow the sprite sheet, not the enum values. For example, SUPER_BOMB_LOOP
			// gets 8 although it is declared before JOKER, which gets 3.
			switch(type)
			{
				case ExtraType.BOMB_VERTICAL:
					return 1;
					
				case ExtraType.BOMB_HORIZONTAL:
					return 2;

				case ExtraType.JOKER:
					return 3;
					
				case ExtraType.MULTIPLIER_2:
					return 4;

				case ExtraType.MULTIPLIER_3:
					return 5;

				case ExtraType.MULTIPLIER_4:
					return 6;

				case ExtraType.MULTIPLIER_5:
					return 7;

				case ExtraType.SUPER_BOMB_LOOP:
					return 8;

				case ExtraType.SUPER_BOMB_VERTICAL:
					return 9;

				case ExtraType.SUPER_BOMB_HORIZONTAL:
					return 10;

				case ExtraType.SKULL:
					return 11;

				//BOMB_LOOP
				default:
					// NONE and any unlisted value also land here and get frame 0, the same as
					// BOMB_LOOP.
					return 0;
			}
		}


		//--------------------------------------------------------------------------
		public static Rectangle getSpriteSheetSourceRectForExtra(ExtraType type)
		{
			// The sheet is a grid of 60-pixel cells. Row 0 holds the loop, vertical and horizontal
			// bombs and JOKER, row 1 holds the super bombs and SKULL, and row 2 holds the
			// multipliers. For example, MULTIPLIER_4 gives x = 120, y = 120.
			const int BOMB_SIZE = 60;
			switch(type)
			{
				case ExtraType.BOMB_VERTICAL:
					return new Rectangle(BOMB_SIZE, 0, BOMB_SIZE, BOMB_SIZE);
					
				case ExtraType.BOMB_HORIZONTAL:
					return new Rectangle(BOMB_SIZE * 2, 0, BOMB_SIZE, BOMB_SIZE);
					
				case ExtraType.JOKER:
					return new Rectangle(BOMB_SIZE * 3, 0, BOMB_SIZE, BOMB_SIZE);
					
				case ExtraType.MULTIPLIER_2:
					return new Rectangle(0, BOMB_SIZE * 2, BOMB_SIZE, BOMB_SIZE);
					
				case ExtraType.MULTIPLIER_3:
					return new Rectangle(BOMB_SIZE, BOMB_SIZE * 2, BOMB_SIZE, BOMB_SIZE);
					
				case ExtraType.MULTIPLIER_4:
					return new Rectangle(BOMB_SIZE * 2, BOMB_SIZE * 2, BOMB_SIZE, BOMB_SIZE);
					
				case ExtraType.MULTIPLIER_5:
					return new Rectangle(BOMB_SIZE * 3, BOMB_SIZE * 2, BOMB_SIZE, BOMB_SIZE);
					
				case ExtraType.SUPER_BOMB_LOOP:
					return new Rectangle(0, BOMB_SIZE, BOMB_SIZE, BOMB_SIZE);
					
				case ExtraType.SUPER_BOMB_VERTICAL:
					return new Rectangle(BOMB_SIZE, BOMB_SIZE, BOMB_SIZE, BOMB_SIZE);
					
				case ExtraType.SUPER_BOMB_HORIZONTAL:
					return new Rectangle(BOMB_SIZE * 2, BOMB_SIZE, BOMB_SIZE, BOMB_SIZE);
					
				case ExtraType.SKULL:
					return new Rectangle(BOMB_SIZE * 3, BOMB_SIZE, BOMB_SIZE, BOMB_SIZE);
					
				//BOMB_LOOP
				default:
					// NONE and unlisted types fall back to the top-left cell.
					return new Rectangle(0, 0, BOMB_SIZE, BOMB_SIZE);
			}
		}


		//--------------------------------------------------------------------------
		public static Rectangle getSpriteSheetSourceRectForExtraInQueue(ExtraType type)
		{
			// Matches getSpriteSheetSourceRectForExtra except that the multipliers come from row 3
			// (y = 180); MULTIPLIER_3, for example, gives (60, 180).
			const int BOMB_SIZE = 60;
			switch(type)
			{
				case ExtraType.BOMB_VERTICAL:
					return new Rectangle(BOMB_SIZE, 0, BOMB_SIZE, BOMB_SIZE);
					
				case ExtraType.BOMB_HORIZONTAL:
					return new Rectangle(BOMB_SIZE * 2, 0, BOMB_SIZE, BOMB_SIZE);
					
				case ExtraType.JOKER:
					return new Rectangle(BOMB_SIZE * 3, 0, BOMB_SIZE, BOMB_SIZE);
					
				case ExtraType.MULTIPLIER_2:
					return new Rectangle(0, BOMB_SIZE * 3, BOMB_SIZE, BOMB_SIZE);
					
				case ExtraType.MULTIPLIER_3:
					return new Rectangle(BOMB_SIZE, BOMB_SIZE * 3, BOMB_SIZE, BOMB_SIZE);
					
				case ExtraType.MULTIPLIER_4:
					return new Rectangle(BOMB_SIZE * 2, BOMB_SIZE * 3, BOMB_SIZE, BOMB_SIZE);
					
				case ExtraType.MULTIPLIER_5:
					return new Rectangle(BOMB_SIZE * 3, BOMB_SIZE * 3, BOMB_SIZE, BOMB_SIZE);
					
				case ExtraType.SUPER_BOMB_LOOP:
					return new Rectangle(0, BOMB_SIZE, BOMB_SIZE, BOMB_SIZE);
					
				case ExtraType.SUPER_BOMB_VERTICAL:
					return new Rectangle(BOMB_SIZE, BOMB_SIZE, BOMB_SIZE, BOMB_SIZE);
					
				case ExtraType.SUPER_BOMB_HORIZONTAL:
					return new Rectangle(BOMB_SIZE * 2, BOMB_SIZE, BOMB_SIZE, BOMB_SIZE);
					
				case ExtraType.SKULL:
					return new Rectangle(BOMB_SIZE * 3, BOMB_SIZE, BOMB_SIZE, BOMB_SIZE);
					
				//BOMB_LOOP
				default:
					return new Rectangle(0, 0, BOMB_SIZE, BOMB_SIZE);
			}
		}
	}
}
