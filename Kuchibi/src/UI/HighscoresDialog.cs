/*
 * Fills the two hooks of ScoreListDialogBase: a title from the resource strings and the common
 * highscore list representation for the list selected by mScoreListIndex.
 */
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using GameLib.GamePad;
using GameLib.UI;
using GameLib;
using GameLib.Animation;


namespace Kuchibi.UI {
    public class HighscoresDialog : ScoreListDialogBase {

        public HighscoresDialog(KuchibiGame myGame) : base(myGame) {
        }

        protected override string getTitle() {
            return Properties.Resources.highscoresDialog_title;
        }

        protected override ScoreListDialogBase.Representation getHighscoreListRepresentation() {
            return mMyGame.GameData.CommonHighscores.getHighscoreListRepresentation(mScoreListIndex);
        }
    }
}
