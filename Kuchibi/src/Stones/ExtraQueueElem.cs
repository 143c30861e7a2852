using GameLib.Scene;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Kuchibi.Stones
{
    /**
     * An extra in the queue.
     */
    public class ExtraQueueElem
    {
        public const int OFFSET = 10;

        private Extra.ExtraType mType;
        private int mColumnIndex; // position in one of the columns
        private int mPosInQueue;
        private Sprite mSprite;

        public Extra.ExtraType Type
        {
            get { return mType; }
        }

        public ExtraQueueElem(Extra.ExtraType type, int columnIndex, int posInQueue,
            KuchibiGame myGame)
        {
            mType = type;
            mColumnIndex = columnIndex;
            mPosInQueue = posInQueue;
            // The sprite position is derived from the queue position, so it must be recomputed
            // whenever mPosInQueue changes.
            mSprite = new Sprite("Images/extras", calcSpritePos(),
                Extra.getSpriteSheetSourceRectForExtraInQueue(mType),
                Color.White, myGame.Content);
        }

        /**
         * Draw the sprite.
         */
        public void draw(SpriteBatch spriteBatch)
        {
            mSprite.draw(spriteBatch);
        }

        /**
         * Decrease the position number in the queue and adjust the sprite position accordingly.
         */
        public void decreasePosInQueue()
        {
            // Moves the element one slot towards the front; the caller must ensure the position
            // does not go below the front slot.
            mPosInQueue -= 1;
            mSprite.Pos = calcSpritePos();
        }

        /**
         * Return the sprite position corresponding to the current queue position.
         */
        private Vector2 calcSpritePos()
        {
            Vector2 result = BasicStone.getExtraQueueElemSpritePos(mColumnIndex);
            // Each slot back in the queue draws the element OFFSET pixels higher; for example,
            // position 3 sits 30 pixels above the column's base position.
            result.Y -= mPosInQueue * OFFSET;
            return result;
        }
    }
}
