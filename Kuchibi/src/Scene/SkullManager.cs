/*
 * Shows the skulls that are still to come as a centred row of sprites below the board, and keeps
 * three counts: skulls on the board, in the extra queue, and in play (the sum of both). Sprites
 * are used in index order. Index mSkullsInPlay is the next skull to fly into the extra queue, and
 * Draw shows only indices from mSkullsInPlay upward. The board moves counts through
 * moveSkullFromExtraQueueToBoard and removeSkullFromBoard, and the removed skull's sprite flies
 * back into its slot in the row.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Kuchibi.Properties;
using Kuchibi.Stones;
using GameLib;
using GameLib.Animation;
using GameLib.GamePad;
using GameLib.IO;
using GameLib.Scene;

namespace Kuchibi.Scene
{
    public class SkullManager : DrawableKuchibiGameComponent
    {
        // The skulls need 1 Sprite each, so we create an array.
        private Sprite[] mSkulls;
        // amount of skulls in the extra queue
        private int mSkullsInExtraQueue;
        // amount of skulls on board and in the extra queue
        private int mSkullsInPlay;
        // move animations for skulls
        private MoveAnimation2D[] mMoveAnims;
        // amount of skulls on the board
        private int mSkullsOnBoard;
        public int SkullsOnBoard
        {
            get { return mSkullsOnBoard; }
        }

        public SkullManager(KuchibiGame myGame) : base(myGame)
        {
            DrawOrder = 1100;
            Visible = false;
            Enabled = false;
        }

        /// <summary>
        /// Builds one sprite and one move animation per skull, then counts skulls already on the
        /// board and in the queue, so a restored game shows the right number. Every grid cell must
        /// hold a stone, because each cell's Extra is read.
        /// </summary>
        public void init(BasicStone[,] stones, List<ExtraQueueElem>[] extraQueue)
        {
            int skullCount = ((GameDataMarathon) mMyGame.SaveGame.getGameData()).getTotalSkullCount();
            float skullWidth = 548f / skullCount;
            // create the skulls
            Vector2 skullPosition = BasicStone.getStoneSpritePos(0, 8);
            // Centres the row on X 640 across 548 pixels. For example, 4 skulls are 137 apart,
            // with the first at 640 − 137 × 1.5 = 434.5, and the last at 845.5.
            skullPosition.X = 640f - skullWidth * (skullCount - 1) / 2f;
            // Puts the row halfway between the bottom stone row's Y and 758.
            skullPosition.Y += (720f - skullPosition.Y + 30f + 8f) / 2f;
            mSkulls = new Sprite[skullCount];
            mMoveAnims = new MoveAnimation2D[skullCount];
            for (int i = 0; i < skullCount; i++)
            {
                mSkulls[i] = new Sprite(@"Images/extras", skullPosition,
                                        Extra.getSpriteSheetSourceRectForExtraInQueue(Extra.ExtraType.SKULL),
                                        Color.White, mMyGame.Content);
                mMoveAnims[i] = new MoveAnimation2D();
                skullPosition.X += skullWidth;
            }
            // count the skulls on the board and in the extra queue
            mSkullsOnBoard = 0;
            for (int x = 0; x < 9; x++)
            {
                for (int y = 0; y < 9; y++)
                {
                    if (stones[x, y].Extra is SkullExtra)
                    {
                        mSkullsOnBoard++;
                    }
                }
            }
            mSkullsInExtraQueue = 0;
            for (int i = 0; i < extraQueue.Length; i++)
            {
                for (int j = extraQueue[i].Count - 1; j >= 0; j--)
                {
                    if (extraQueue[i][j].Type == Extra.ExtraType.SKULL)
                    {
                        mSkullsInExtraQueue++;
                    }
                }
            }
            // Skulls in play are the ones not drawn in the row below the board.
            mSkullsInPlay = mSkullsOnBoard + mSkullsInExtraQueue;
        }

        /// <summary>
        /// Advances every skull animation each frame, whether idle or not.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            float elapsedSeconds = (float) gameTime.ElapsedGameTime.TotalSeconds;
            foreach (MoveAnimation2D anim in mMoveAnims)
            {
                anim.update(elapsedSeconds);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            mSpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);
            int i = 0;
            foreach (Sprite skull in mSkulls)
            {
                // A skull in flight toward the queue stays drawn because mSkullsInPlay grows only
                // when its flight ends.
                if (i >= mSkullsInPlay)
                {
                    skull.draw(mSpriteBatch);
                }
                i++;
            }
            mSpriteBatch.End();
        }

        /// <summary>
        /// Does nothing once maxSkullCount skulls are in play. Otherwise it flies the next row
        /// skull to the next free extra-queue slot, and the counts change only when the flight
        /// ends.
        /// </summary>
        public void addSkullToExtraQueue(int maxSkullCount)
        {
            if (mSkullsInPlay >= maxSkullCount)
            {
                return;
            }
            // play animation
            int index = mMyGame.getBoard().getNextExtraQueueIndex();
            Vector2 targetPos = ScoreManager.getTargetPosInExtraQueue(index, mMyGame);
            float duration = ScoreManager.getMoveDuration(mSkulls[mSkullsInPlay].Pos, targetPos);
            mMoveAnims[mSkullsInPlay].move(mSkulls[mSkullsInPlay], duration, 0.75f, targetPos);
            mMoveAnims[mSkullsInPlay].EndDelegate = delegate
            {
                // The board queue gets the skull, and both counts grow, only when the flight
                // arrives.
                mMyGame.getBoard().addExtraToQueue(index, Extra.ExtraType.SKULL);
                mSkullsInExtraQueue++;
                mSkullsInPlay++;
            };
            // The skull that reaches the limit gets a red exclamation, which is given the cue
            // name. Other skulls just play the cue.
            if (mSkullsInPlay == maxSkullCount - 1)
            {
                mMyGame.ExclamationManager.showExclamation(Resources.exclamation_lastSkull, GameBase.SCREEN_CENTER,
                                                           Color.Red, Color.White, "Skull In");
            }
            else
            {
                mMyGame.SoundBank.PlayCue("Skull In");
            }
            RumbleManager.rumble(mMyGame.PlayerIndex, 0.4f, 0.2f, 0.4f);
        }

        /// <summary>
        /// Only moves a skull between counts, so the total in play and the drawn row do not change.
        /// </summary>
        public void moveSkullFromExtraQueueToBoard()
        {
            mSkullsInExtraQueue--;
            mSkullsOnBoard++;
        }

        /// <summary>
        /// Takes the highest in-play sprite, places it at the cleared board cell and flies it back
        /// to its slot in the row. The slot is computed as in init, so the sprite returns to where
        /// it started.
        /// </summary>
        public void removeSkullFromBoard(Point coords, int delayIndex)
        {
            mSkullsOnBoard--;
            mSkullsInPlay--;
            // move to appropriate position
            mSkulls[mSkullsInPlay].Pos = BasicStone.getStoneSpritePos(coords.X, coords.Y);
            // start animation
            float skullWidth = 548f / mSkulls.Length;
            Vector2 skullPosition = BasicStone.getStoneSpritePos(0, 8);
            skullPosition.X = 640f - skullWidth * (mSkulls.Length - 1) / 2f + skullWidth * mSkullsInPlay;
            skullPosition.Y += (720f - skullPosition.Y + 30f + 8f) / 2f;
            float delay = 0f;
            // Staggers several removals: delayIndex 0 or 1 has no delay, 2 waits 0.15 s and 3
            // waits 0.25 s.
            if (delayIndex > 1)
            {
                delay = 0.05f + (delayIndex - 1) * 0.1f;
            }
            float duration = ScoreManager.getMoveDuration(mSkulls[mSkullsInPlay].Pos, skullPosition);
            MoveAnimation2D moveAnim = mMoveAnims[mSkullsInPlay];
            moveAnim.init(mSkulls[mSkullsInPlay]);
            if (delay > 0f)
            {
                moveAnim.addPositions(delay, 0.75f, MoveAnimation2D.NO_MOVE);
            }
            moveAnim.addPositions(duration, 0.75f, skullPosition);
            // Clears any queue-arrival callback left from an earlier flight, so arriving here
            // changes no counts.
            moveAnim.EndDelegate = null;
            moveAnim.start();
            // register medal data
            MedalData medalData = mMyGame.SaveGame.MedalData;
            medalData.registerAccumulatedValue(1, MedalData.MedalType.MOST_SKULLS_PER_TURN);
            medalData.registerTotalValue(1, MedalData.MedalType.TOTAL_SKULLS);
        }
    }
}
