/*
 * Models a stone whose fuse joins two adjacent sides in one of four corner orientations, while the
 * stone layer itself never changes. The orientation is chosen from a seed bucket or read from save
 * data, and flip mirrors it. Each orientation change calls setSpriteRotation so the fuse frame
 * follows the corner. Path tracing asks getInitialExitDir for a starting side and getNextExitDir
 * for how travel turns inside the stone, and the board's getNextStone hops between cells using
 * those answers. addSparksAnimationPositions feeds matching keyframes into a shared animation, and
 * write appends the corner after the base record.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GameLib.Scene;
using GameLib.Animation;
using GameLib.IO;
namespace Kuchibi.Stones
{
	// corner stones are always 2 structures in one: a stone which does not change and a fuse which turns
	public class CornerStone : BasicStone
	{
		/// <summary>
		/// Each seed falls in the bucket of its own corner: 1.0 &gt; 0.75 gives TOP_RIGHT, 0.0
		/// gives BOTTOM_RIGHT, 0.4 gives BOTTOM_LEFT and 0.6 gives TOP_LEFT.
		/// </summary>
		public const double SEED_FOR_TOP_RIGHT = 1.0;
		public const double SEED_FOR_BOTTOM_RIGHT = 0.0;
		public const double SEED_FOR_BOTTOM_LEFT = 0.4;
		public const double SEED_FOR_TOP_LEFT = 0.6;
		public enum Corner { TOP_RIGHT, BOTTOM_RIGHT, BOTTOM_LEFT, TOP_LEFT }
		private Corner mCorner;
		public Corner CornerType { get { return mCorner; } }
		/// <summary>
		/// Shared setup only; mCorner still holds its default TOP_RIGHT until the calling
		/// constructor sets it and refreshes the fuse frame.
		/// </summary>
		private CornerStone( Point coords, int posInRefillQueue, float refillDelay, BasicStone[,] stones, KuchibiGame myGame )
			: base( StoneType.CORNER, coords, posInRefillQueue, refillDelay, stones, myGame ) { }
		public CornerStone( Point coords, double randomSeed, int posInRefillQueue, float refillDelay, BasicStone[,] stones, KuchibiGame myGame )
			: this( coords, posInRefillQueue, refillDelay, stones, myGame )
		{
			// Buckets of width 0.25 with inclusive upper bounds, so exactly 0.25 yields
			// BOTTOM_RIGHT and 0.5 yields BOTTOM_LEFT.
			if ( randomSeed <= 0.25 )
				mCorner = Corner.BOTTOM_RIGHT;
			else if ( randomSeed <= 0.5 )
				mCorner = Corner.BOTTOM_LEFT;
			else if ( randomSeed <= 0.75 )
				mCorner = Corner.TOP_LEFT;
			else
				mCorner = Corner.TOP_RIGHT;
			setSpriteRotation();
		}
		public CornerStone( Point coords, TypedReader reader, BasicStone[,] stones, KuchibiGame myGame )
			: this( coords, -1, 0, stones, myGame )
		{
			mCorner = ( Corner )reader.readInt();
			setSpriteRotation();
		}
		/// <summary>
		/// Four fuse frames on row 11 of the stone sheet, in the same order as the Corner enum so
		/// setSpriteRotation can use the enum position as the frame.
		/// </summary>
		protected override void addFuseLayer()
		{
			Texture2D tex = mMyGame.Content.Load<Texture2D>( "Images/stones" );
			mSprite.addLayer( FUSE_LAYER, tex, new Rectangle[] {
				new Rectangle( 0 * STONE_SIZE, 11 * STONE_SIZE, STONE_SIZE, STONE_SIZE ),
				new Rectangle( 1 * STONE_SIZE, 11 * STONE_SIZE, STONE_SIZE, STONE_SIZE ),
				new Rectangle( 2 * STONE_SIZE, 11 * STONE_SIZE, STONE_SIZE, STONE_SIZE ),
				new Rectangle( 3 * STONE_SIZE, 11 * STONE_SIZE, STONE_SIZE, STONE_SIZE ) } );
		}
		/// <summary>
		/// The fuse keeps the side named by axis and swaps the other one. An axis the corner does
		/// not touch, or NONE, leaves it unchanged, but the frame is still reset.
		/// </summary>
		public void flip( BoardBase.Dir axis ) // CornerStone can only be flipped diagonally in two axis
		{
			switch ( mCorner )
			{
			case Corner.TOP_RIGHT:
				if ( axis == BoardBase.Dir.TOP ) mCorner = Corner.TOP_LEFT; // axis lies at top-left -> bottom-right
				else if ( axis == BoardBase.Dir.RIGHT ) mCorner = Corner.BOTTOM_RIGHT; // axis lies at top-right -> bottom-left
				break;
			case Corner.BOTTOM_RIGHT:
				if ( axis == BoardBase.Dir.BOTTOM ) mCorner = Corner.BOTTOM_LEFT;
				else if ( axis == BoardBase.Dir.RIGHT ) mCorner = Corner.TOP_RIGHT;
				break;
			case Corner.BOTTOM_LEFT:
				if ( axis == BoardBase.Dir.BOTTOM ) mCorner = Corner.BOTTOM_RIGHT;
				else if ( axis == BoardBase.Dir.LEFT ) mCorner = Corner.TOP_LEFT;
				break;
			case Corner.TOP_LEFT:
				if ( axis == BoardBase.Dir.TOP ) mCorner = Corner.TOP_RIGHT;
				else if ( axis == BoardBase.Dir.LEFT ) mCorner = Corner.BOTTOM_LEFT;
				break;
			}
			setSpriteRotation();
		}
		/// <summary>
		/// Both results are the corner's own two sides, so reversing just starts the trace from the
		/// other end of the fuse.
		/// </summary>
		public override BoardBase.Dir getInitialExitDir( bool reverse ) // implement the pure virtual method of base class
		{
			switch ( mCorner )
			{
			case Corner.TOP_RIGHT: return reverse ? BoardBase.Dir.RIGHT : BoardBase.Dir.TOP;
			case Corner.BOTTOM_RIGHT: return reverse ? BoardBase.Dir.BOTTOM : BoardBase.Dir.RIGHT;
			case Corner.BOTTOM_LEFT: return reverse ? BoardBase.Dir.LEFT : BoardBase.Dir.BOTTOM;
			case Corner.TOP_LEFT: return reverse ? BoardBase.Dir.TOP : BoardBase.Dir.LEFT;
			}
			return BoardBase.Dir.NONE;
		}
		/// <summary>
		/// lastExitDir is the direction of travel, so entry is on the opposite side. For TOP_RIGHT,
		/// travelling LEFT enters on the right and leaves TOP; any entry the fuse does not reach
		/// returns NONE.
		/// </summary>
		public override BoardBase.Dir getNextExitDir( BoardBase.Dir lastExitDir )
		{
			switch ( mCorner )
			{
			case Corner.TOP_RIGHT:
				if ( lastExitDir == BoardBase.Dir.LEFT ) return BoardBase.Dir.TOP;
				if ( lastExitDir == BoardBase.Dir.BOTTOM ) return BoardBase.Dir.RIGHT;
				break;
			case Corner.BOTTOM_RIGHT:
				if ( lastExitDir == BoardBase.Dir.LEFT ) return BoardBase.Dir.BOTTOM;
				if ( lastExitDir == BoardBase.Dir.TOP ) return BoardBase.Dir.RIGHT;
				break;
			case Corner.BOTTOM_LEFT:
				if ( lastExitDir == BoardBase.Dir.TOP ) return BoardBase.Dir.LEFT;
				if ( lastExitDir == BoardBase.Dir.RIGHT ) return BoardBase.Dir.BOTTOM;
				break;
			case Corner.TOP_LEFT:
				if ( lastExitDir == BoardBase.Dir.RIGHT ) return BoardBase.Dir.TOP;
				if ( lastExitDir == BoardBase.Dir.BOTTOM ) return BoardBase.Dir.LEFT;
				break;
			}
			return BoardBase.Dir.NONE;
		}
		public override bool hasExitTo( BoardBase.Dir dir )
		{
			switch ( mCorner )
			{
			case Corner.TOP_RIGHT: return ( dir == BoardBase.Dir.TOP || dir == BoardBase.Dir.RIGHT );
			case Corner.BOTTOM_RIGHT: return ( dir == BoardBase.Dir.BOTTOM || dir == BoardBase.Dir.RIGHT );
			case Corner.BOTTOM_LEFT: return ( dir == BoardBase.Dir.BOTTOM || dir == BoardBase.Dir.LEFT );
			case Corner.TOP_LEFT: return ( dir == BoardBase.Dir.TOP || dir == BoardBase.Dir.LEFT );
			}
			return false;
		}
		/// <summary>
		/// The position is read before the frame switch and written back afterwards so the sprite
		/// stays where it was.
		/// </summary>
		private void setSpriteRotation()
		{
			Vector2 spritePos = mSprite.Pos;
			MultiSprite.Layer layer = mSprite.getLayer( FUSE_LAYER );
			switch ( mCorner )
			{
			case Corner.TOP_RIGHT: layer.CurrentFrame = 0; break;
			case Corner.BOTTOM_RIGHT: layer.CurrentFrame = 1; break;
			case Corner.BOTTOM_LEFT: layer.CurrentFrame = 2; break;
			case Corner.TOP_LEFT: layer.CurrentFrame = 3; break;
			}
			mSprite.Pos = spritePos;
		}
		/// <summary>
		/// Inside the path, one keyframe sits at the stone's position and one sits 30 px toward the
		/// exit. For TOP_RIGHT entered travelling LEFT, that is (x, y) and then (x, y - 30), and
		/// TOP is returned. If there is no exit, both keyframes coincide and NONE is returned.
		/// </summary>
		public override BoardBase.Dir addSparksAnimationPositions( MoveAnimation2D animation, BoardBase.Dir lastExitDir, bool reverse ) // several stones have this function
		{
			Vector2 spritePos = mSprite.Pos;
			if ( lastExitDir != BoardBase.Dir.NONE ) // CASE: that we are a not the initial stone
			{
				// last-exit-dir
				animation.addPositions( 0.05f, 1.0f, spritePos ); // at old exit spot
				lastExitDir = getNextExitDir( lastExitDir ); // my-curr-exit-dir
				switch ( lastExitDir )
				{
				case BoardBase.Dir.TOP: spritePos.Y -= 30; break;
				case BoardBase.Dir.RIGHT: spritePos.X += 30; break;
				case BoardBase.Dir.BOTTOM: spritePos.Y += 30; break;
				case BoardBase.Dir.LEFT: spritePos.X -= 30; break;
				}
				animation.addPositions( 0.05f, 1.0f, spritePos ); // at new exit spot
				return lastExitDir;
			}
			else // CASE: that we are the initial stone
			{
				// The first stone adds a single keyframe offset toward the side getInitialExitDir
				// would return for the same reverse flag, and returns that side.
				switch ( mCorner )
				{
				case Corner.TOP_RIGHT:
					if ( reverse ) { spritePos.X += 30; lastExitDir = BoardBase.Dir.RIGHT; } else { spritePos.Y -= 30; lastExitDir = BoardBase.Dir.TOP; }
					break; // stretch to correct dir
				case Corner.BOTTOM_RIGHT:
					if ( reverse ) { spritePos.Y += 30; lastExitDir = BoardBase.Dir.BOTTOM; } else { spritePos.X += 30; lastExitDir = BoardBase.Dir.RIGHT; }
					break; // stretch to correct dir
				case Corner.BOTTOM_LEFT:
					if ( reverse ) { spritePos.X -= 30; lastExitDir = BoardBase.Dir.LEFT; } else { spritePos.Y += 30; lastExitDir = BoardBase.Dir.BOTTOM; }
					break; // stretch to correct dir
				case Corner.TOP_LEFT:
					if ( reverse ) { spritePos.Y -= 30; lastExitDir = BoardBase.Dir.TOP; } else { spritePos.X -= 30; lastExitDir = BoardBase.Dir.LEFT; }
					break; // stretch to correct dir
				}
				animation.addPositions( 0.05f, 1.0f, spritePos ); // at stretched pos
				return lastExitDir;
			}
		}
		/// <summary>
		/// The corner follows the base fields, which is exactly where the reading constructor
		/// expects it after readStone has consumed them.
		/// </summary>
		public override void write( TypedWriter writer )
		{
			base.write( writer );
			writer.write( ( int )mCorner );
		}
	}
}
