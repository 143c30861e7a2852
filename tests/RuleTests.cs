/*
 * Checks game rules that run without a started game, then stone rules that need one. RuleTests
 * covers the local highscore lists (ranking, one entry per player, ten per list, save and load
 * through TypedWriter and TypedReader) and the mapping between volume index and volume. It also
 * drives the crash screen frame by frame on the game thread, using a virtual controller.
 * StoneTests shares one game brought to its main menu through the StartedGame fixture. Each of its
 * tests builds a board array by hand, creates stones on the game thread through make, and checks
 * flipping and the two-way walks of collectConnectedStones.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameLib;
using GameLib.IO;
using Kuchibi.Stones;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Kuchibi.Tests
{
    /// <summary>The rules the jobs rest on that need no running game.</summary>
    public class RuleTests
    {
        /// <summary>
        /// Builds an entry whose gamertag is "p" followed by the score, so a gamertag column shows
        /// which score sits where.
        /// </summary>
        private static HighscoreLists.Entry entry(Guid id, long score)
        {
            return new HighscoreLists.Entry(id, "p" + score, score, 1);
        }

        [Fact]
        public void HighscoreListsRankHighestFirstTenPerListOnePerPlayer()
        {
            HighscoreLists lists = new HighscoreLists();
            Guid anna = Guid.NewGuid();
            // Each call adds to list 2 and returns the rank the entry took, 0 being the top; the
            // first entry of an empty list lands at 0.
            Assert.Equal(0, lists.add(entry(anna, 500), 2));
            Assert.Equal(0, lists.add(entry(Guid.NewGuid(), 700), 2));
            // The same player's lower score is refused, a higher one replaces the old entry.
            Assert.Equal(-2, lists.add(entry(anna, 400), 2));
            // Unlike the -2 above, here 800 replaces anna's 500 and outranks 700, so it returns 0.
            Assert.Equal(0, lists.add(entry(anna, 800), 2));
            // An equal score ranks ahead of the earlier one.
            Assert.Equal(1, lists.add(entry(Guid.NewGuid(), 700), 2));
            // Ten scores from 1000 to 1009 outrank all three entries, so they alone fill the ten
            // places.
            for (int i = 0; i < 10; i++)
                lists.add(entry(Guid.NewGuid(), 1000 + i), 2);
            // 100 falls below the tenth place, 1000, and is refused with -1, unlike the -2 of a
            // player's own worse score.
            Assert.Equal(-1, lists.add(entry(Guid.NewGuid(), 100), 2));
            Kuchibi.UI.ScoreListDialogBase.Representation rep = lists.getHighscoreListRepresentation(2);
            Assert.Equal(10, rep.mScoreColumn.Split('\n').Length);
            // The top line is 1009, formatted with the current culture's separators, so the
            // expected text is built with the same N0 format.
            Assert.StartsWith(1009.ToString("N0"), rep.mScoreColumn);
            // Other lists stay apart; the lists survive a save and load.
            Assert.Equal(0, lists.add(entry(anna, 5), 7));
            // The stream is rewound after writing so the reading constructor starts at the first
            // byte.
            MemoryStream stream = new MemoryStream();
            lists.write(new TypedWriter(stream, 0));
            stream.Position = 0;
            HighscoreLists loaded = new HighscoreLists(new TypedReader(stream));
            Assert.Equal(rep.mGamertagColumn, loaded.getHighscoreListRepresentation(2).mGamertagColumn);
            // List 7 holds only anna's 5 although she has 800 in list 2, so the one-per-player
            // rule applies per list.
            Assert.Equal("p5", loaded.getHighscoreListRepresentation(7).mGamertagColumn.Split('\n')[0]);
        }

        [Fact]
        public void VolumeIndexMapsToTheVolumeAndBack()
        {
            // The asserted points fit sixths up to index 6 (3 gives 0.5, 6 gives 1) and whole
            // steps above it (7 gives 2, 10 gives 5).
            Assert.Equal(0f, Util.volumeIndexToValue(0));
            Assert.Equal(0.5f, Util.volumeIndexToValue(3));
            Assert.Equal(1f, Util.volumeIndexToValue(6));
            Assert.Equal(2f, Util.volumeIndexToValue(7));
            Assert.Equal(5f, Util.volumeIndexToValue(10));
            // Each index the dialog offers must survive the round trip through its volume value.
            for (int index = 0; index <= Kuchibi.UI.VolumeDialog.MAX_VOLUME_INDEX; index++)
                Assert.Equal(index, Util.volumeValueToIndex(Util.volumeIndexToValue(index)));
        }

        [Fact]
        public void CrashScreenShowsTheExceptionAndBackExits()
        {
            CrashDebugGame crash = null;
            bool exiting = false;
            GameDriver.OnGameThread(() =>
            {
                crash = new CrashDebugGame(new InvalidOperationException("boom in the game"), "Fonts/PakenhamFree36White", 0.75f);
                crash.Exiting += delegate { exiting = true; };
                crash.RunOneFrame();
            });
            try
            {
                GameDriver.OnGameThread(() =>
                {
                    // Ten frames give the screen time to build its text before the field is read.
                    for (int i = 0; i < 10; i++)
                        GameDriver.StepOnGameThread(crash);
                });
                // mText is read by name, so renaming that field breaks this assertion.
                Assert.Contains("boom in the game", GameDriver.Field<string>(crash, "mText"));
                VirtualController.press(Buttons.Back);
                GameDriver.OnGameThread(() =>
                {
                    // Stepping stops as soon as Exiting has fired, at most five frames.
                    for (int i = 0; i < 5 && !exiting; i++)
                        GameDriver.StepOnGameThread(crash);
                });
                Assert.True(exiting);
            }
            finally
            {
                // Buttons are released and the crash game disposed even on failure, so a held Back
                // cannot reach later tests.
                VirtualController.releaseAll();
                GameDriver.DisposeGame(crash);
            }
        }
    }

    /// <summary>Stone rules on small boards made by hand; the stones need the started game's content.</summary>
    public class StoneTests : IClassFixture<StartedGame>
    {
        private readonly KuchibiGame mGame;

        /// <summary>
        /// xUnit builds a new StoneTests for each test, so each test starts a fresh easy marathon
        /// game.
        /// </summary>
        public StoneTests(StartedGame game)
        {
            mGame = game.Driver.Game;
            // Stones take their look from the level of the game in progress.
            GameDriver.OnGameThread(() =>
            {
                mGame.Mode = Mode.MARATHON;
                mGame.SaveGame.startNewGame(GameDataBase.Difficulty.EASY);
            });
        }

        /// <summary>
        /// Returns the made value right after OnGameThread, relying on the delegate having run by
        /// then.
        /// </summary>
        private T make<T>(Func<T> create)
        {
            T made = default(T);
            GameDriver.OnGameThread(() => made = create());
            return made;
        }

        private CornerStone corner(BasicStone[,] stones, int x, int y, CornerStone.Corner type)
        {
            // The seed picks the corner: quarters of 0..1 in the order below.
            double seed = type == CornerStone.Corner.BOTTOM_RIGHT ? 0.1 : type == CornerStone.Corner.BOTTOM_LEFT ? 0.4
                : type == CornerStone.Corner.TOP_LEFT ? 0.7 : 0.9;
            CornerStone stone = make(() => new CornerStone(new Point(x, y), seed, -1, 0, stones, mGame));
            // Stored in the array so neighbouring stones and collectConnectedStones find it by
            // position.
            stones[x, y] = stone;
            // Ties the seed table to the stone's choice, so a change in how seeds pick corners
            // fails here.
            Assert.Equal(type, stone.CornerType);
            return stone;
        }

        [Fact]
        public void StraightStonesFlipAndCornersTurnOnTheirAxes()
        {
            BasicStone[,] stones = new BasicStone[BoardBase.BOARD_SIZE, BoardBase.BOARD_SIZE];
            StraightStone straight = make(() => new StraightStone(true, new Point(0, 0), -1, 0, stones, mGame));
            Assert.True(straight.hasExitTo(BoardBase.Dir.LEFT) && straight.hasExitTo(BoardBase.Dir.RIGHT));
            straight.flip();
            Assert.False(straight.Horizontal);
            Assert.True(straight.hasExitTo(BoardBase.Dir.TOP) && !straight.hasExitTo(BoardBase.Dir.RIGHT));

            CornerStone stone = corner(stones, 4, 4, CornerStone.Corner.TOP_RIGHT);
            // Flipping on an axis the corner touches mirrors it across that side: TOP_RIGHT about
            // TOP becomes TOP_LEFT, then about LEFT becomes BOTTOM_LEFT.
            stone.flip(BoardBase.Dir.TOP);
            Assert.Equal(CornerStone.Corner.TOP_LEFT, stone.CornerType);
            stone.flip(BoardBase.Dir.LEFT);
            Assert.Equal(CornerStone.Corner.BOTTOM_LEFT, stone.CornerType);
            // An axis the corner does not lie on leaves it as it is.
            stone.flip(BoardBase.Dir.TOP);
            Assert.Equal(CornerStone.Corner.BOTTOM_LEFT, stone.CornerType);
        }

        [Fact]
        public void ConnectedStonesCloseALoopOrRunBorderToBorder()
        {
            BasicStone[,] stones = new BasicStone[BoardBase.BOARD_SIZE, BoardBase.BOARD_SIZE];
            // Bottom right at 3,3 opens to 4,3 and 3,4, which both open to 4,4, closing a square.
            CornerStone start = corner(stones, 3, 3, CornerStone.Corner.BOTTOM_RIGHT);
            corner(stones, 4, 3, CornerStone.Corner.BOTTOM_LEFT);
            corner(stones, 3, 4, CornerStone.Corner.TOP_RIGHT);
            corner(stones, 4, 4, CornerStone.Corner.TOP_LEFT);
            List<BasicStone> left = new List<BasicStone>(), right = new List<BasicStone>();
            BoardBase.collectConnectedStones(start, left, right);
            // A loop: both ways end on the same stone, and together they hold the other three.
            Assert.Same(left[left.Count - 1], right[right.Count - 1]);
            Assert.False(left[left.Count - 1].IsBasic);
            // Four stones give three distinct ones, so the start stone is in neither list.
            Assert.Equal(3, new HashSet<BasicStone>(left.Concat(right)).Count);

            // A row of horizontal stones runs from the left border to the right one: a streak.
            for (int x = 0; x < BoardBase.BOARD_SIZE; x++)
            {
                // The loop variable is copied so the lambda captures this column's value.
                int column = x;
                stones[x, 7] = make(() => new StraightStone(true, new Point(column, 7), -1, 0, stones, mGame));
            }
            // Cleared so the last elements checked come from this walk only.
            left.Clear();
            right.Clear();
            BoardBase.collectConnectedStones(stones[4, 7], left, right);
            Assert.Same(BasicStone.LEFT, left[left.Count - 1]);
            Assert.Same(BasicStone.RIGHT, right[right.Count - 1]);
            // Minus the two border markers, the lists hold 8 stones: the row without the start
            // stone.
            Assert.Equal(8, left.Count + right.Count - 2);

            // One vertical stone in the row breaks it: the ends are unconnected.
            ((StraightStone)stones[6, 7]).flip();
            left.Clear();
            right.Clear();
            BoardBase.collectConnectedStones(stones[4, 7], left, right);
            Assert.Same(BasicStone.NONE, right[right.Count - 1]);
        }
    }
}
