/*
 * Represents an empty board cell as a stone of type EMPTY. It can be created at board coordinates
 * or in place of an existing stone, and it reports no exit direction at all.
 */
using GameLib.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Kuchibi.Stones
{
    public class EmptyStone : BasicStone
    {
        public EmptyStone(Point coords, int posInRefillQueue, float dropDelay, BasicStone[,] stones, KuchibiGame myGame) :
            base(StoneType.EMPTY, coords, posInRefillQueue, dropDelay, stones, myGame)
        {
        }

        public EmptyStone(BasicStone stoneToReplace) :
            base(StoneType.EMPTY, stoneToReplace)
        {
        }

        /// <summary>
        /// Returns NONE whether entered first or after any earlier exit, so an empty cell never
        /// gives a route onward.
        /// </summary>
        public override BoardBase.Dir getInitialExitDir(bool reverse)
        {
            return BoardBase.Dir.NONE;
        }

        public override BoardBase.Dir getNextExitDir(BoardBase.Dir lastExitDir)
        {
            return BoardBase.Dir.NONE;
        }
    }
}
