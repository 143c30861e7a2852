/*
 * Defines the shared base for playfield stones. The static members TOP, RIGHT, BOTTOM, LEFT and
 * NONE are shape-less markers that path lookups return. Real stones build a layered sprite (stone,
 * color-blind marker, optional fuse, extra) and keep their grid cell, a reference to the shared
 * board array and a reusable drop animation. Per frame the owner calls update to advance
 * animations and then draw. Drops either start above the board for refills or move down by whole
 * cells. Stones save themselves with write and load through readStone, and subclasses append their
 * own fields after the base ones.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GameLib.Animation;
using GameLib.Scene;
using GameLib.IO;
namespace Kuchibi.Stones
{
	public class BasicStone : MoveAnimationTarget2D
	{
		public const int STONE_SIZE = 60; // the basic type of stone has actually no fuse, but the CornerStone has
		public const int FUSE_WIDTH = 8;
		public const int GAP = 1;
		public const int BOARD_WIDTH_HALF = 244;
		private const int SPRITE_SIZE_HALF = 30;
		/// <summary>
		/// Pitch between neighbouring cells in pixels, stone plus gap, 60 + 1; every row and column
		/// conversion below multiplies or divides by it.
		/// </summary>
		private const int SPRITE_SIZE_PLUS_GAP = 61;
		public const float DROP_ANIM_FACTOR = 3.0f;
		/// <summary>
		/// Seconds of drop time per cell crossed, so a three-cell fall lasts 0.3 s before easing.
		/// </summary>
		private const float DROP_SPEED_FOR_ONE_CELL = 0.1f;
		public const string STONE_LAYER = "stone";
		public const string COLOR_BLIND_MARKER_LAYER = "blind";
		public const string FUSE_LAYER = "fuse";
		public const string EXTRA_LAYER = "extra";
		private static readonly Color COLOR_BLIND_MARKER_COLOR_FOR_GOLDEN_STONE = new Color( 64, 64, 64 );
		private static readonly Color COLOR_BLIND_MARKER_COLOR_FOR_LOCKED_STONE = Color.Black;
		/// <summary>
		/// Saved as its int value by write and cast back in readStone, so reordering these members
		/// changes how existing save data loads.
		/// </summary>
		public enum StoneType { NONE, STRAIGHT, CORNER, EMPTY, BLOCK }
		private StoneType mType;
		protected KuchibiGame mMyGame;
		protected BasicStone[,] mStones;
		private Extra mExtra; // null if has no extra
		public Extra Extra { get { return mExtra; } }
		protected Point mCoords;
		protected MultiSprite mSprite;
		private AnimationContainer mAnimations = new AnimationContainer();
		private MoveAnimation2D mDropAnim = new MoveAnimation2D();
		private bool mIsDropping;
		private bool mIsBasic;
		/// <summary>
		/// Setting Coords moves the sprite to the cell at once with no animation; insertAgain
		/// instead assigns the field and lets the drop animation place it.
		/// </summary>
		public Point Coords {
			get { return mCoords; }
			set
			{
				mCoords = value;
				Vector2 v = getStoneSpritePos( mCoords.X, mCoords.Y );
				setPos( v.X, v.Y );
			}
		}
		public MultiSprite Sprite { get { return mSprite; } }
		public bool IsDropping { get { return mIsDropping; } }
		public bool IsBasic { get { return mIsBasic; } }
		private bool mIsGolden;
		/// <summary>
		/// Only a real change reloads the stone frames, which keeps the current frame index and
		/// switches to the golden row. Turning golden off also hides the marker.
		/// </summary>
		public bool IsGolden {
			get { return mIsGolden; }
			set
			{
				if ( value != mIsGolden )
				{
					mIsGolden = value;
					setStoneSprite();
					mSprite.getLayer( COLOR_BLIND_MARKER_LAYER ).Visible = mIsGolden && mMyGame.SaveGame.ColorBlindActive;
					if ( mIsGolden )
						mSprite.getLayer( COLOR_BLIND_MARKER_LAYER ).Color = COLOR_BLIND_MARKER_COLOR_FOR_GOLDEN_STONE;
				}
			}
		}
		private bool mIsLocked;
		/// <summary>
		/// Same pattern as IsGolden, but getSpriteFramesForLevel lets golden win, so a stone that
		/// is both shows the golden row while the marker colour follows whichever setter ran last.
		/// </summary>
		public bool IsLocked {
			get { return mIsLocked; }
			set
			{
				if ( value != mIsLocked )
				{
					mIsLocked = value;
					setStoneSprite();
					mSprite.getLayer( COLOR_BLIND_MARKER_LAYER ).Visible = mIsLocked && mMyGame.SaveGame.ColorBlindActive;
					if ( mIsLocked )
						mSprite.getLayer( COLOR_BLIND_MARKER_LAYER ).Color = COLOR_BLIND_MARKER_COLOR_FOR_LOCKED_STONE;
				}
			}
		}
		/// <summary>
		/// Markers built here have no sprite, game, board or coords, so only their reference
		/// identity is usable.
		/// </summary>
		private BasicStone( StoneType type ) // constructor used with NONE, TOP, RIGHT, BOTTOM, LEFT, which are not real Stone instances
		{
			mType = type;
			mIsBasic = true;
		}
		/// <summary>
		/// All five markers share type NONE, so callers must tell them apart by reference
		/// comparison.
		/// </summary>
		public static readonly BasicStone TOP = new BasicStone( StoneType.NONE );
		public static readonly BasicStone RIGHT = new BasicStone( StoneType.NONE );
		public static readonly BasicStone BOTTOM = new BasicStone( StoneType.NONE );
		public static readonly BasicStone LEFT = new BasicStone( StoneType.NONE );
		public static readonly BasicStone NONE = new BasicStone( StoneType.NONE );
		/// <summary>
		/// Layers are added in the order stone, marker, fuse, extra. Stone frame 11 is the leftmost
		/// column of the level row.
		/// </summary>
		protected BasicStone( StoneType type, Point coords, int posInRefillQueue, float dropDelay, BasicStone[,] stones, KuchibiGame myGame )
		{
			mType = type;
			mMyGame = myGame;
			mCoords = coords;
			mStones = stones;

			mSprite = new MultiSprite();
			Texture2D tex = mMyGame.Content.Load<Texture2D>( "Images/stones" );
			mSprite.addLayer( STONE_LAYER, tex, getSpriteFramesForLevel() );
			mSprite.getLayer( STONE_LAYER ).CurrentFrame = 11;
			mSprite.addLayer( COLOR_BLIND_MARKER_LAYER, tex, new Rectangle[] { new Rectangle( 360, 660, STONE_SIZE, STONE_SIZE ) } );
			mSprite.getLayer( COLOR_BLIND_MARKER_LAYER ).Visible = false;
			// Virtual call from the base constructor. An override runs before its own class's
			// constructor body, so it may only use mMyGame and mSprite, which are already set.
			addFuseLayer();
			tex = mMyGame.Content.Load<Texture2D>( "Images/extras" );
			mSprite.addLayer( EXTRA_LAYER, tex, EXTRA_RECTANGLES );
			mSprite.getLayer( EXTRA_LAYER ).Visible = false;

			mAnimations.add( mDropAnim );
			// Runs when a drop finishes naturally, which clears the dropping flag and plays the
			// landing sound; stopDropAnimation suppresses it.
			mDropAnim.EndDelegate = delegate( float totalProgress )
			{
				mIsDropping = false;
				mMyGame.SoundBank.PlayCue( "Stone Fall" );
			};
			initDropAnimation( posInRefillQueue, dropDelay );
		}
		protected BasicStone( StoneType type, BasicStone stoneToReplace )
			: this( type, stoneToReplace.mCoords, -1, 0 /* not dropping again */, stoneToReplace.mStones, stoneToReplace.mMyGame )
		{
			IsGolden = stoneToReplace.IsGolden; // normal stones are not golden, so we always call the setter (we want start anime for corner stones too)
		}
		protected virtual void addFuseLayer() { } // implemented in child class
		/// <summary>
		/// Frame order for the extra layer; setExtra picks the frame through
		/// Extra.getSpriteSheetIndexForExtra, so that index must match this array's order.
		/// </summary>
		public static readonly Rectangle[] EXTRA_RECTANGLES = new Rectangle[]
		{
			Extra.getSpriteSheetSourceRectForExtra( Extra.ExtraType.BOMB_LOOP ),
			Extra.getSpriteSheetSourceRectForExtra( Extra.ExtraType.BOMB_VERTICAL ),
			Extra.getSpriteSheetSourceRectForExtra( Extra.ExtraType.BOMB_HORIZONTAL ),
			Extra.getSpriteSheetSourceRectForExtra( Extra.ExtraType.JOKER ),
			Extra.getSpriteSheetSourceRectForExtra( Extra.ExtraType.MULTIPLIER_2 ),
			Extra.getSpriteSheetSourceRectForExtra( Extra.ExtraType.MULTIPLIER_3 ),
			Extra.getSpriteSheetSourceRectForExtra( Extra.ExtraType.MULTIPLIER_4 ),
			Extra.getSpriteSheetSourceRectForExtra( Extra.ExtraType.MULTIPLIER_5 ),
			Extra.getSpriteSheetSourceRectForExtra( Extra.ExtraType.SUPER_BOMB_LOOP ),
			Extra.getSpriteSheetSourceRectForExtra( Extra.ExtraType.SUPER_BOMB_VERTICAL ),
			Extra.getSpriteSheetSourceRectForExtra( Extra.ExtraType.SUPER_BOMB_HORIZONTAL ),
			Extra.getSpriteSheetSourceRectForExtra( Extra.ExtraType.SKULL )
		};
		/// <summary>
		/// Row 9 is golden, row 10 is locked, otherwise the level 1..9 maps to rows 0..8. Frames
		/// 0..10 take columns 1..11 and frame 11 takes column 0, so level 3 gives frame 0 at (60,
		/// 120).
		/// </summary>
		public Rectangle[] getSpriteFramesForLevel()
		{
			int level = mIsGolden ? 9 : ( mIsLocked ? 10 : mMyGame.SaveGame.getGameData().getLevelInRange1To9() - 1 );
			Rectangle[] rects = new Rectangle[ 12 ];
			for ( int i = 1; i < 12; ++i )
				rects[ i - 1 ] = new Rectangle( i * STONE_SIZE, level * STONE_SIZE, STONE_SIZE, STONE_SIZE );
			rects[ 11 ] = new Rectangle( 0, level * STONE_SIZE, STONE_SIZE, STONE_SIZE );
			return rects;
		}
		public void update( float elapsedSeconds ) { mAnimations.update( elapsedSeconds ); }
		/// <summary>
		/// Reuses this instance for a new cell and starts it falling from the refill queue position
		/// instead of building a new stone.
		/// </summary>
		public void insertAgain( Point coords, int posInRefillQueue, float dropDelay ) // used when refilling stone by stone instead new
		{
			mCoords = coords;
			initDropAnimation( posInRefillQueue, dropDelay );
		}
		/// <summary>
		/// A queue position of -1 places the sprite directly. Otherwise the stone starts above the
		/// board at the destination X and falls to its cell.
		/// </summary>
		public void initDropAnimation( int posInRefillQueue, float dropDelay )
		{
			Vector2 destinationPosition = getStoneSpritePos( mCoords.X, mCoords.Y );
			if ( posInRefillQueue > -1 )
			{
				float tmpPosY = destinationPosition.Y;
				// Queue slot 0 starts at Y = -31 and slot 2 at -153, so stacked refills are one
				// pitch apart. Slot 0 falling to row 0 (Y 116) covers 147 px, about 0.24 s.
				destinationPosition.Y = -posInRefillQueue * SPRITE_SIZE_PLUS_GAP - SPRITE_SIZE_HALF - 1;
				mSprite.Pos = destinationPosition;
				mIsDropping = true;
				mDropAnim.init( this ); // prepare for re-use
				mDropAnim.addPositionsY( dropDelay, 1.0f, float.PositiveInfinity ); // no movement while delay runs out
				mDropAnim.addPositionsY( getDropAnimationDuration( destinationPosition.Y, tmpPosY ), DROP_ANIM_FACTOR, tmpPosY );
				mDropAnim.start();
			}
			else
			{
				mSprite.Pos = destinationPosition;
			}
		}
		/// <summary>
		/// Ends the drop without the landing sound; the delegate is detached only for the stop call
		/// and put back so later drops still fire it.
		/// </summary>
		public void stopDropAnimation()
		{
			mIsDropping = false;
			AnimationEndDelegate end = mDropAnim.EndDelegate;
			mDropAnim.EndDelegate = null; // do not run the end delegate when stopping here
			mDropAnim.stop(); // stops the animation immediately
			mDropAnim.EndDelegate = end; // restore delegate
		}
		public virtual BoardBase.Dir getInitialExitDir( bool reverse ) { throw new NotImplementedException(); } // implemented by all real stones
		public virtual BoardBase.Dir getNextExitDir( BoardBase.Dir lastExitDir ) { throw new NotImplementedException(); } // implemented by all real stones
		public virtual bool hasExitTo( BoardBase.Dir dir ) { return false; }
		/// <summary>
		/// Looks up the neighbour in the direction of travel on the 9x9 grid (indices 0..8).
		/// Leaving the board returns the matching edge marker, for example exiting TOP from row 0
		/// returns TOP.
		/// </summary>
		public BasicStone getNextStone( BoardBase.Dir myExitDir )
		{
			BasicStone nextStone = null;
			switch ( myExitDir )
			{
			case BoardBase.Dir.TOP: if ( mCoords.Y > 0 ) nextStone = mStones[ mCoords.X, mCoords.Y - 1 ]; else return TOP; break;
			case BoardBase.Dir.RIGHT: if ( mCoords.X < 8 ) nextStone = mStones[ mCoords.X + 1, mCoords.Y ]; else return RIGHT; break;
			case BoardBase.Dir.BOTTOM: if ( mCoords.Y < 8 ) nextStone = mStones[ mCoords.X, mCoords.Y + 1 ]; else return BOTTOM; break;
			case BoardBase.Dir.LEFT: if ( mCoords.X > 0 ) nextStone = mStones[ mCoords.X - 1, mCoords.Y ]; else return LEFT; break;
			}
			// NONE when the cell is empty or the neighbour has no path entering from this side,
			// judged by its getNextExitDir for the same direction of travel.
			return ( nextStone != null && nextStone.getNextExitDir( myExitDir ) != BoardBase.Dir.NONE ) ? nextStone : NONE;
		}
		public virtual BoardBase.Dir addSparksAnimationPositions( MoveAnimation2D animation, BoardBase.Dir lastExitDir, bool reverse ) { return lastExitDir; } // child overrides this // returns the stone's exit direction on whose next position in the animation, the parent must add more positions
		public void draw( SpriteBatch spriteBatch ) { mSprite.draw( spriteBatch ); }
		/// <summary>
		/// Any type outside the listed cases clears the extra and hides its layer, so this also
		/// removes an extra.
		/// </summary>
		public void setExtra( Extra.ExtraType type )
		{
			switch ( type )
			{
			case Extra.ExtraType.BOMB_LOOP:
			case Extra.ExtraType.BOMB_VERTICAL:
			case Extra.ExtraType.BOMB_HORIZONTAL:
			case Extra.ExtraType.SUPER_BOMB_LOOP:
			case Extra.ExtraType.SUPER_BOMB_VERTICAL:
			case Extra.ExtraType.SUPER_BOMB_HORIZONTAL :
				mExtra = new BombExtra( type, this, mMyGame );
				break;
			case Extra.ExtraType.JOKER:
				mExtra = new JokerExtra( type, this, mMyGame );
				break;
			case Extra.ExtraType.SKULL:
				mExtra = new SkullExtra( type, this, mMyGame );
				break;
			case Extra.ExtraType.MULTIPLIER_2:
			case Extra.ExtraType.MULTIPLIER_3:
			case Extra.ExtraType.MULTIPLIER_4:
			case Extra.ExtraType.MULTIPLIER_5:
				mExtra = new MultiplierExtra( type, this, mMyGame );
				break;
			default:
				mExtra = null;
				break;
			}
			if ( mExtra != null ) // show
			{
				MultiSprite.Layer extraLayer = mSprite.getLayer( EXTRA_LAYER );
				extraLayer.CurrentFrame = Extra.getSpriteSheetIndexForExtra( mExtra.Type );
				extraLayer.Visible = true;
			}
			else // hide
				mSprite.getLayer( EXTRA_LAYER ).Visible = false;
		}
		private void setStoneSprite()
		{
			Texture2D tex = mMyGame.Content.Load<Texture2D>( "Images/stones" );			
			MultiSprite.Layer layer = mSprite.getLayer( BasicStone.STONE_LAYER );
			layer.setNewFrames( layer.CurrentFrame, tex, getSpriteFramesForLevel() );
		}
		/// <summary>
		/// Updates the cell row first, then animates relative to the current sprite Y. A
		/// dropDistance of 2 moves 122 px down over 0.2 s after the delay.
		/// </summary>
		public void drop( int dropDistance, float dropDelay )
		{
			mCoords.Y += dropDistance;
			mDropAnim.init( this ); // prepare for re-use
			mDropAnim.addPositionsY( dropDelay, 1.0f, float.PositiveInfinity ); // no movement while delay runs out
			mDropAnim.addMoveByY( DROP_SPEED_FOR_ONE_CELL * dropDistance, DROP_ANIM_FACTOR, SPRITE_SIZE_PLUS_GAP * dropDistance ); // move over one cell
			mDropAnim.start();
			mIsDropping = true;
		}
		/// <summary>
		/// Record layout: int type, bool golden, bool locked, int extra or -1. readStone reads it
		/// in this order and subclasses append their data after it.
		/// </summary>
		public virtual void write( TypedWriter writer )
		{
			writer.write( ( int )mType );
			writer.write( mIsGolden );
			writer.write( mIsLocked ); // new for 1.4
			if ( mExtra != null )
				writer.write( ( int )mExtra.Type );
			else
				writer.write( -1 ); // -1 means no extra
		}
		/// <summary>
		/// Stones that are neither golden nor locked are left alone, so their marker stays hidden.
		/// </summary>
		public void setColorBlindMode( bool active ) // golden and locked stones have a 'color blind marker' (initially invisible layer in spritesheet), when color blind mode activated they get visible
		{
			if ( mIsGolden || mIsLocked )
				mSprite.getLayer( COLOR_BLIND_MARKER_LAYER ).Visible = active;
			if ( mIsGolden )
				mSprite.getLayer( COLOR_BLIND_MARKER_LAYER ).Color = COLOR_BLIND_MARKER_COLOR_FOR_GOLDEN_STONE;
			else if ( mIsLocked )
				mSprite.getLayer( COLOR_BLIND_MARKER_LAYER ).Color = COLOR_BLIND_MARKER_COLOR_FOR_LOCKED_STONE;
		}
		/// <summary>
		/// Converts a pixel span into seconds at 0.1 s per pitch, for example 122 px gives 2 rows
		/// and 0.2 s. A negative span gives a negative duration.
		/// </summary>
		public static float getDropAnimationDuration( float fromYPos, float toYPos )
		{
			float numRows = ( toYPos - fromYPos ) / SPRITE_SIZE_PLUS_GAP;
			return numRows * DROP_SPEED_FOR_ONE_CELL;
		}
		/// <summary>
		/// Same column X as the board, one pitch above row 0 (116 - 61 = 55).
		/// </summary>
		public static Vector2 getExtraQueueElemSpritePos( int x ) { return new Vector2( 396 + x * SPRITE_SIZE_PLUS_GAP, 55 ); }
		/// <summary>
		/// Top-left of the board grid plus one pitch per cell, so cell (2, 3) maps to (518, 299).
		/// </summary>
		public static Vector2 getStoneSpritePos( int x, int y ) { return new Vector2( 396 + x * SPRITE_SIZE_PLUS_GAP, 116 + y * SPRITE_SIZE_PLUS_GAP ); }
		/// <summary>
		/// Reads the base record and then lets the subclass constructor consume its own trailing
		/// fields from the same reader. Loaded stones are placed without a drop.
		/// </summary>
		public static BasicStone readStone( Point coords, TypedReader reader, BasicStone[,] stones, KuchibiGame myGame )
		{
			StoneType type = ( StoneType )reader.readInt();
			bool isGolden = reader.readBool();
			bool isLocked = reader.readBool();
			int extra = reader.readInt();
			BasicStone stone = null;
			switch ( type )
			{
			case StoneType.STRAIGHT: stone = new StraightStone( coords, reader, stones, myGame ); break;
			case StoneType.CORNER: stone = new CornerStone( coords, reader, stones, myGame ); break;
			case StoneType.EMPTY: stone = new EmptyStone( coords, -1, 0, stones, myGame ); break; // no reader needed for EMPTY
			}
			if ( extra != -1 )
				stone.setExtra( ( Extra.ExtraType )extra );
			// Applied after construction through the setters so the sprite rows and marker are
			// refreshed; a fresh stone starts with both flags false, so false values change
			// nothing.
			stone.IsGolden = isGolden;
			stone.IsLocked = isLocked;
			return stone;
		}
		public Vector2 Pos { get { return mSprite.Pos; } } // needed for animation framework
		public void setPos( float x, float y ) { mSprite.setPos( x, y ); } // needed for animation framework
	}
}
