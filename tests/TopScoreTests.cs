/*
 * Tests the top score containers and their exchange between two OnlineDataSyncManager instances
 * inside the one game the StartedGame fixture shares. The constructor first stops the game's own
 * manager. Each test clears the saved top scores before creating containers, because newContainer
 * asserts that a new container starts empty. Managers are pumped by update, which calls Update on
 * each in turn until a condition holds or the rounds run out. The last test writes raw transfer
 * records over a local network session and feeds them to a container by hand.
 */
using System;
using System.Collections.Generic;
using GameLib.Net;
using GameLib.TopScore;
using Kuchibi.TopScore;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Xunit;

namespace Kuchibi.Tests
{
    /// <summary>The top score lists and their exchange between players, through the game's own containers.</summary>
    public class TopScoreTests : IClassFixture<StartedGame>
    {
        private readonly GameDriver mDriver;

        public TopScoreTests(StartedGame game)
        {
            mDriver = game.Driver;
            // The game's own exchange, started at its main menu, stays out of these tests.
            mDriver.Game.TopScoreManager.stop(null);
            mDriver.StepUntil(() => mDriver.Game.TopScoreManager.MyState == OnlineDataSyncManager.State.STOPPED, 120, "game's exchange stopped");
        }

        /// <summary>Waits for saves of earlier tests, then removes the saved top scores.</summary>
        private void clearSavedTopScores()
        {
            // Waiting first keeps a save still in progress from writing topscores.sav again after
            // it was deleted.
            mDriver.StepUntil(() => !mDriver.Game.SaveWorker.isSavingActive(), 300, "saves done");
            foreach (string file in System.IO.Directory.GetFiles(mDriver.SaveFolder, "topscores.sav", System.IO.SearchOption.AllDirectories))
                System.IO.File.Delete(file);
        }

        private KuchibiTopScoreListContainer newContainer()
        {
            KuchibiTopScoreListContainer container = null;
            GameDriver.OnGameThread(() => container = new KuchibiTopScoreListContainer(mDriver.Game));
            // Each container of the tests starts from empty lists.
            for (int i = 0; i < KuchibiTopScoreListContainer.LIST_COUNT; i++)
                Assert.Equal(0, container.getListSize(i));
            return container;
        }

        private static KuchibiTopScoreEntry entry(string gamertag, long score, int level)
        {
            // Each entry gets a new Guid, so two "anna" entries are two different players; the
            // lists still keep one entry per gamertag.
            return new KuchibiTopScoreEntry(new HighscoreLists.Entry(Guid.NewGuid(), gamertag, score, level));
        }

        private static string[] page(TopScoreListContainer container, int listIndex, int size)
        {
            TopScoreEntry[] entries = new TopScoreEntry[size];
            // Slots past the end of the list stay null, and page keeps them as null gamertags.
            container.fillPage(listIndex, 0, entries);
            return Array.ConvertAll(entries, e => e == null ? null : e.Gamertag);
        }

        [Fact]
        public void ListsKeepTheBestEntryPerGamertagSortedAndCapped()
        {
            clearSavedTopScores();
            KuchibiTopScoreListContainer container = newContainer();
            Assert.True(container.addEntry(0, entry("anna", 500, 2)));
            Assert.True(container.addEntry(0, entry("bert", 700, 4)));
            // A worse score of a listed gamertag changes nothing; a better one replaces it.
            Assert.False(container.addEntry(0, entry("anna", 400, 1)));
            Assert.True(container.addEntry(0, entry("anna", 800, 5)));
            // At equal scores the lower level ranks higher.
            Assert.True(container.addEntry(0, entry("carl", 300, 3)));
            Assert.True(container.addEntry(0, entry("dora", 300, 2)));
            // anna 800, bert 700, then the two 300s with dora's level 2 ahead of carl's level 3;
            // the fifth slot is empty.
            Assert.Equal(new[] { "anna", "bert", "dora", "carl", null }, page(container, 0, 5));
            // indexOf gives the 0-based place of a gamertag within one list, and -1 where it is
            // absent.
            Assert.Equal(2, container.indexOf(0, "dora"));
            Assert.Equal(-1, container.indexOf(1, "dora"));

            // The list holds at most its maximum; an entry below the last place is refused.
            for (int i = 0; i < KuchibiTopScoreList.MAX_ENTRY_COUNT; i++)
                container.addEntry(1, entry("p" + i, 1000 + i, 1));
            Assert.Equal(KuchibiTopScoreList.MAX_ENTRY_COUNT, container.getListSize(1));
            Assert.False(container.addEntry(1, entry("late", 5, 1)));
            // best displaces the lowest score, p0 with 1000, so the size stays at the maximum.
            Assert.True(container.addEntry(1, entry("best", 100000, 1)));
            Assert.Equal(KuchibiTopScoreList.MAX_ENTRY_COUNT, container.getListSize(1));
            Assert.Equal(-1, container.indexOf(1, "p0"));
        }

        [Fact]
        public void TwoManagersExchangeTheirLocalEntries()
        {
            clearSavedTopScores();
            KuchibiTopScoreListContainer mine = newContainer(), theirs = newContainer();
            mine.addEntry(0, entry("anna", 500, 2));
            mine.addEntry(3, entry("anna", 90, 1));
            theirs.addEntry(0, entry("bert", 700, 3));
            SignedInGamer player = SignedInGamer.SignedInGamers[PlayerIndex.One];
            // Both managers use the same game and gamer; as asserted below, mine, started first,
            // ends up host and theirs client.
            OnlineDataSyncManager myManager = new OnlineDataSyncManager(1, mDriver.Game);
            OnlineDataSyncManager theirManager = new OnlineDataSyncManager(1, mDriver.Game);
            myManager.start(player, mine);
            theirManager.start(player, theirs);
            // Each side must hold the other's list 0 entry, and theirs must also have anna's list
            // 3 entry.
            Func<bool> exchanged = () => mine.getListSize(0) == 2 && theirs.getListSize(0) == 2 && theirs.getListSize(3) == 1;
            update(exchanged, myManager, theirManager);
            Assert.Equal(new[] { "bert", "anna" }, page(mine, 0, 2));
            Assert.Equal(new[] { "bert", "anna" }, page(theirs, 0, 2));
            Assert.Equal(new[] { "anna" }, page(theirs, 3, 1));
            Assert.Equal(OnlineDataSyncManager.Mode.HOST, myManager.MyMode);
            Assert.Equal(OnlineDataSyncManager.Mode.CLIENT, theirManager.MyMode);

            // A new local entry is sent on.
            theirs.addEntry(5, entry("bert", 42, 1));
            // The entry added after the exchange is announced here; the wait is for it to reach
            // mine's list 5.
            theirManager.notifyAboutNewLocalEntry();
            update(() => mine.getListSize(5) == 1, myManager, theirManager);

            bool stopped = false;
            // The callback marks when the host's stop completes; both managers keep being updated
            // until both report STOPPED.
            myManager.stop(delegate { stopped = true; });
            theirManager.stop(null);
            update(() => stopped && theirManager.MyState == OnlineDataSyncManager.State.STOPPED, myManager, theirManager);
            Assert.Equal(OnlineDataSyncManager.State.STOPPED, myManager.MyState);
        }

        [Fact]
        public void ReceivedEntryForAListNotReachedIsSkipped()
        {
            clearSavedTopScores();
            KuchibiTopScoreListContainer container = newContainer();
            SignedInGamer player = SignedInGamer.SignedInGamers[PlayerIndex.One];
            NetworkSessionProperties properties = new NetworkSessionProperties();
            // Property 0 set to 99 lets Find pick out this session by the same properties.
            properties[0] = 99;
            using (NetworkSession sender = NetworkSession.Create(NetworkSessionType.Local, player, 2, properties))
            using (NetworkSession receiver = NetworkSession.Join(NetworkSession.Find(NetworkSessionType.Local, properties)[0], player))
            {
                // Records: an entry for list 1 while the reader is at list 0, the end of list 0,
                // the entry for list 1 again, and the container end.
                PacketWriter writer = new PacketWriter();
                writer.Write((byte)0); writer.Write((byte)1); entry("early", 10, 1).write(writer);
                writer.Write((byte)1);
                writer.Write((byte)0); writer.Write((byte)1); entry("right", 20, 1).write(writer);
                writer.Write((byte)2);
                sender.LocalGamer.SendData(writer, SendDataOptions.ReliableInOrder);

                PacketReader reader = new PacketReader();
                NetworkGamer from;
                receiver.LocalGamer.ReceiveData(reader, out from);
                // Synchronization and receiving are begun before reading and synchronization ended
                // after the last record.
                container.startSynchronization();
                container.prepareForReceiving();
                // Each call reads one record; the loop ends when a call returns true, here at the
                // container end.
                while (!container.readTransferRecord(reader))
                {
                }
                container.endSynchronization();
            }
            // Only the second entry lands: the first, for list 1 while list 0 was being read, is
            // dropped, and list 0 stays empty.
            Assert.Equal(new[] { "right", null }, page(container, 1, 2));
            Assert.Equal(0, container.getListSize(0));
        }

        private static void update(Func<bool> done, params OnlineDataSyncManager[] managers)
        {
            // At most 500 rounds with 10 ms pauses, about five seconds plus update time, before
            // the final assertion fails the test.
            for (int i = 0; i < 500 && !done(); i++)
            {
                foreach (OnlineDataSyncManager manager in managers)
                    manager.Update(new GameTime());
                System.Threading.Thread.Sleep(10);
            }
            Assert.True(done());
        }
    }
}
