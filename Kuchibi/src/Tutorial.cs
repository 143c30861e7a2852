/*
 * Queues one-time help dialogs in response to game events: each event method maps to a tutorial
 * Item, and processItem queues it only the first time, marking it in a flag array. showMessage
 * later takes one queued item, builds a dialog from resource strings, pauses the game and plays a
 * sound. write saves the flags and the flip count and the reader constructor restores them, but
 * the queue of pending items is not saved. Every event method does nothing in replay mode.
 */
namespace Kuchibi
{
    using GameLib.IO;
    using Kuchibi.Scene;
    using ExtraType = Kuchibi.Stones.Extra.ExtraType;
    using Kuchibi.UI.Help;
    using Microsoft.Xna.Framework.Graphics;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// This class manages the in-game tutorial.
    /// </summary>
    public class Tutorial
    {
        public enum Item
        {
            MOVE_AND_FLIP,
            STRAIGHT_FLIP,
            CORNER_FLIP_2_FREE,
            CORNER_FLIP_1_FREE,
            CORNER_FLIP_0_FREE,
            LOOP,
            STREAK,
            KUCHIBI,
            EXTRAS_QUEUE,
            JOKER,
            MULTIPLIER,
            BOMB_LOOP,
            SUPER_BOMB_LOOP,
            BOMB_STREAK,
            SUPER_BOMB_STREAK,
            SKULL,
        }

        private const int FLIP_COUNT_FOR_LOOP_HELP = 20;
        private const int FLIP_COUNT_FOR_STREAK_HELP = 30;
        private const int FLIP_COUNT_FOR_KUCHIBI_HELP = 40;

        /// <summary>
        /// One flag per Item, indexed by (int)item; a set flag means the item's message has already
        /// been queued and will not be queued again.
        /// </summary>
        private bool[] mItems;
        /// <summary>
        /// Counts flips outside replay mode and keeps rising after 40.
        /// </summary>
        private int mFlipCount;
        private Queue<Item> mMessagesToShow;

        public Tutorial()
        {
            this.mItems = new bool[16];
            this.mFlipCount = 0;
            this.mMessagesToShow = new Queue<Item>();
        }

        public Tutorial(TypedReader reader) : this()
        {
            // Replaces the 16-flag array allocated by this() with whatever length the stream
            // holds.
            this.mItems = reader.readBools();
            this.mFlipCount = reader.readInt();
        }

        public void write(TypedWriter writer)
        {
            writer.write(this.mItems);
            writer.write(this.mFlipCount);
        }

        /// <summary>
        /// Queues the first help as soon as play begins, unless its flag is already set.
        /// </summary>
        public void playingPhase(bool replayMode)
        {
            if (!replayMode)
            {
                this.processItem(Item.MOVE_AND_FLIP);
            }
        }

        public void stoneFlipped(bool straight, int freeEndsCount, bool replayMode)
        {
            if (!replayMode)
            {
                if (straight)
                {
                    this.processItem(Item.STRAIGHT_FLIP);
                }
                else
                {
                    // Two or more free ends, or any other count, fall to CORNER_FLIP_2_FREE.
                    if (freeEndsCount == 0)
                    {
                        this.processItem(Item.CORNER_FLIP_0_FREE);
                    }
                    else if (freeEndsCount == 1)
                    {
                        this.processItem(Item.CORNER_FLIP_1_FREE);
                    }
                    else
                    {
                        this.processItem(Item.CORNER_FLIP_2_FREE);
                    }
                }

                this.mFlipCount++;
                // Only the highest threshold reached is tested, but because the count climbs by
                // one, each help is queued in turn: flip 20 queues LOOP, flip 30 STREAK and flip
                // 40 KUCHIBI, and later flips find the flag already set.
                if (this.mFlipCount >= FLIP_COUNT_FOR_KUCHIBI_HELP)
                {
                    this.processItem(Item.KUCHIBI);
                }
                else if (this.mFlipCount >= FLIP_COUNT_FOR_STREAK_HELP)
                {
                    this.processItem(Item.STREAK);
                }
                else if (this.mFlipCount >= FLIP_COUNT_FOR_LOOP_HELP)
                {
                    this.processItem(Item.LOOP);
                }
            }
        }

        public void extraAdded(ExtraType type, bool addedToQueue, bool replayMode)
        {
            if (!replayMode)
            {
                // Types not listed here queue no help of their own; the queue help below is
                // decided separately.
                switch (type)
                {
                    case ExtraType.JOKER:
                        this.processItem(Item.JOKER);
                        break;
                    case ExtraType.BOMB_LOOP:
                        this.processItem(Item.BOMB_LOOP);
                        break;
                    case ExtraType.SUPER_BOMB_LOOP:
                        this.processItem(Item.SUPER_BOMB_LOOP);
                        break;
                    case ExtraType.BOMB_VERTICAL:
                    case ExtraType.BOMB_HORIZONTAL:
                        this.processItem(Item.BOMB_STREAK);
                        break;
                    case ExtraType.SUPER_BOMB_VERTICAL:
                    case ExtraType.SUPER_BOMB_HORIZONTAL:
                        this.processItem(Item.SUPER_BOMB_STREAK);
                        break;
                    case ExtraType.MULTIPLIER_2:
                    case ExtraType.MULTIPLIER_3:
                    case ExtraType.MULTIPLIER_4:
                    case ExtraType.MULTIPLIER_5:
                        this.processItem(Item.MULTIPLIER);
                        break;
                    case ExtraType.SKULL:
                        this.processItem(Item.SKULL);
                        break;
                }

                // Queued after the type's own help, so one call can leave both pending, and they
                // are shown in that order.
                if (addedToQueue)
                {
                    this.processItem(Item.EXTRAS_QUEUE);
                }
            }
        }

        private void processItem(Item item)
        {
            if (!this.mItems[(int)item])
            {
                this.mItems[(int)item] = true;
                this.mMessagesToShow.Enqueue(item);
            }
        }

        /// <summary>
        /// Shows at most one pending message per call and returns true when it did; the resource
        /// keys use the enum name, e.g. "tutorialDialog_msg_JOKER".
        /// </summary>
        public bool showMessage(KuchibiGame myGame)
        {
            if (this.mMessagesToShow.Count > 0)
            {
                Item item = this.mMessagesToShow.Dequeue();
                TutorialDialog dialog = new TutorialDialog(
                    Properties.Resources.ResourceManager.GetString(
                    "tutorialDialog_title_" + item,
                    Properties.Resources.Culture), 
                    Properties.Resources.ResourceManager.GetString(
                    "tutorialDialog_msg_" + item,
                    Properties.Resources.Culture), myGame);
                myGame.pauseGame();
                myGame.Dialogs.showDialog(dialog);
                myGame.SoundBank.PlayCue("Tutorial");
                return true;
            }

            return false;
        }
    }
}
