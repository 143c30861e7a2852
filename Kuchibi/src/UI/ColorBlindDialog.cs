/*
 * Offers an on/off choice for colour-blind mode, kept in the save game. The opaque-background flag
 * also serves as the sign that a game is running; in that case the live board switches mode at
 * once. An actual change queues the save game with the save worker.
 */
using GameLib;
using Kuchibi.Scene;

namespace Kuchibi.UI
{
	public class ColorBlindDialog : OnOffOptionDialogBase
	{
		public ColorBlindDialog(bool opaqueBackground, KuchibiGame myGame)
			: base(Kuchibi.Properties.Resources.colorBlindDialog_msg_title
				, Kuchibi.Properties.Resources.colorBlindDialog_msg_colorBlindMode
				, Kuchibi.Properties.Resources.colorBlindDialog_msg_adjust
				, Kuchibi.Properties.Resources.colorBlindDialog_msg_on
				, Kuchibi.Properties.Resources.colorBlindDialog_msg_off
				, opaqueBackground, myGame)
		{
			mGameIsOngoing = opaqueBackground;
		}

		protected override bool getCurrentOptionState()
		{
			return mMyGame.SaveGame.ColorBlindActive;
		}

		protected override void setCurrentOptionState(bool on)
		{
			SaveGame saveGame = mMyGame.SaveGame;

			// Choosing the state that is already stored does nothing: no board update and no save.
			if (on != saveGame.ColorBlindActive)
			{
				if (mGameIsOngoing)
				{
					mMyGame.getBoard().setColorBlindMode(on);
				}

				saveGame.ColorBlindActive = on;

				mMyGame.SaveWorker.addSaveClient(saveGame);
			}
		}

		private bool mGameIsOngoing;
	}
}
