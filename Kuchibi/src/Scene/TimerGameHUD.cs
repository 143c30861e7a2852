/*
 * Extends the shared game HUD for the timed mode. It adds a time readout and its caption on the
 * left side, with a strip behind them, and on each status refresh it formats the saved elapsed
 * time as minutes and seconds.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GameLib;
using GameLib.Scene;
using GameLib.TopScore;


namespace Kuchibi.Scene {
    public class TimerGameHUD : GameHUD {


		public TimerGameHUD(KuchibiGame myGame) : base(myGame) {
		}



        //----------------------------------------------------------------------------------------------------
		protected override void addAdditionalLeftTexts() {
			mTexts.Add(ElemType.TIME, new Text("0:00", 0, 260, false, mMyGame.LargeFont, true, this));
			mTexts.Add(ElemType.TIME_TEXT, new Text(Properties.Resources.timerHUD_time, 0, 303, false, mMyGame.SmallFont, false, this));
		}


        //----------------------------------------------------------------------------------------------------
		protected override void addAdditionalLeftStrips(int maxWidthLeft) {
			mStrips.Add(ElemType.TIME, new Strip(StripType.LEFT_BOTTOM, 290, maxWidthLeft, this));
		}


		#region showing status

        //----------------------------------------------------------------------------------------------------
        public override void showStatus() {
            base.showStatus();

            GameDataTimer gameData = (GameDataTimer)mMyGame.SaveGame.getGameData();
            double millis = gameData.TimeInMillis;

            // Splits the milliseconds into whole minutes and leftover whole seconds, padding the
            // seconds to two digits; e.g. 125500 ms gives min 2 and sec 5, shown as "2:05".
            int min = (int)(millis / 60000.0);
            int sec = (int)(millis - min * 60000) / 1000;
            mTexts[ElemType.TIME].setText(min + ":" + (sec < 10 ? "0" + sec : sec.ToString()));
        }		
		#endregion
    }
}
