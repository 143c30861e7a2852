/*
 * Holds the persisted top score lists, one per mode and difficulty slot. When a finished game's
 * score qualifies, it adds that score to the slot for the current settings.
 */
using GameLib;
using GameLib.IO;
using GameLib.TopScore;
using Microsoft.Xna.Framework.GamerServices;


namespace Kuchibi.TopScore {
    public class KuchibiTopScoreListContainer : TopScoreListContainer {

        // members
        public const int LIST_COUNT = 12;

        private const string FILE_NAME = "topscores.sav";
        private const int DATA_VERSION = 0;


        //----------------------------------------------------------------------------------------------------
        public KuchibiTopScoreListContainer(KuchibiGame myGame) : base(FILE_NAME, myGame) {
            
        }

		//----------------------------------------------------------------------------------------------------
		protected override int getDataVersion() { return DATA_VERSION; }
		protected override int getListCount() { return LIST_COUNT; }
		protected override TopScoreList createList(int index) { return new KuchibiTopScoreList(); }
		protected override TopScoreList readList(TypedReader reader) { return new KuchibiTopScoreList(reader); }


		//----------------------------------------------------------------------------------------------------
		public bool addTopscoreForCurrentModeAndDifficulty(HighscoreLists.Entry entry) {
			bool needsSave = false;

			SignedInGamer player = mMyGame.GameInitComponent.Player;
			// A score of zero or below, or a player who is missing or not signed in to Live, adds
			// nothing and returns false.
			if (entry.mScore > 0
				&& player != null
				&& player.IsSignedInToLive) {

				int index = HighscoreLists.getIndexForCurrentModeAndDifficulty((KuchibiGame)mMyGame);
				// addEntry's result triggers the manager notification and is also returned,
				// telling the caller whether the lists changed and must be saved.
				needsSave = addEntry(index, new KuchibiTopScoreEntry(entry));
				if (needsSave) {
					((KuchibiGame)mMyGame).TopScoreManager.notifyAboutNewLocalEntry();
				}
			}
			return needsSave;
		}

    }
}
