/*
 * Holds the shared highscore lists and serializes them through the SavedDataBase save, load and
 * fresh-data hooks. mCommonHighscores is assigned only in loadData or initFreshData, so one of
 * them must run before highscores are added. Saving writes the lists through a TypedWriter tagged
 * with DATA_VERSION, and loading rebuilds them from a TypedReader.
 */
using System.IO;
using Microsoft.Xna.Framework;
using GameLib.IO;

using Kuchibi.Stones;

namespace Kuchibi
{
    // wrapper class for all the data we want to save
    public class GameData : SavedDataBase
    {
        private const string FILE_NAME = "gamedata.sav";
        private const int DATA_VERSION = 0x00;

        private HighscoreLists mCommonHighscores; // for all modes and difficulties

        public HighscoreLists CommonHighscores
        {
            get { return mCommonHighscores; }
        }

        public GameData(KuchibiGame myGame)
            : base(SaveWorker.StorageType.GAME, FILE_NAME, myGame)
        {
        }

        public int addHighscoreForCurrentModeAndDifficulty(HighscoreLists.Entry entry)
        {
            // Zero or negative scores are rejected with -1 and never reach the lists.
            if (entry.mScore > 0)
            {
                // The list slot comes from the game's current mode and difficulty, and the add
                // result is returned unchanged.
                return mCommonHighscores.add(entry, HighscoreLists.getIndexForCurrentModeAndDifficulty((KuchibiGame)mMyGame));
            }
            else
            {
                return -1;
            }
        }

        protected override void saveData(FileStream sout)
        {
            TypedWriter writer = new TypedWriter(sout, DATA_VERSION);
            mCommonHighscores.write(writer);
        }

        protected override void loadData(FileStream sin)
        {
            TypedReader reader = new TypedReader(sin);
            mCommonHighscores = new HighscoreLists(reader);
        }

        protected override void initFreshData()
        {
            mCommonHighscores = new HighscoreLists();
        }
    }
}
