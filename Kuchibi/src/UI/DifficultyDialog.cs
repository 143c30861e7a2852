/*
 * Asks the player to choose easy, medium or hard, then starts a new game at that difficulty or
 * goes back to game mode selection.
 */
using GameLib.UI;
using GameLib.Animation;
using GameLib.GamePad;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using GameLib.Animation.Predef;
using Kuchibi.Properties;

namespace Kuchibi.UI
{
    public class DifficultyDialog : Dialog
    {
        /// <summary>
        /// The lines are built as title, choices and button hints, and layout is calculated only
        /// once all of them exist.
        /// </summary>
        public DifficultyDialog(KuchibiGame myGame) : base(false,myGame)
        {
            setTitle(Resources.difficultyDialog_title);
            setChoices(Resources.difficultyDialog_msg_easy,Resources.difficultyDialog_msg_medium,Resources.difficultyDialog_msg_hard);
            setAandBButtonOptions(Resources.msg_select,Resources.msg_back,20,50);
            calcBoundsAndPositions();
        }

        protected override void dialogClosed(int selectedIndex)
        {
            // Zero-based choices 0 to 2 start a game at that difficulty and then fall through to
            // the PLAY switch. BACK_CHOICE and any other index return to mode selection without
            // starting a game.
            switch(selectedIndex)
            {
                case 0:             mMyGame.SaveGame.startNewGame(GameDataBase.Difficulty.EASY);    break;
                case 1:             mMyGame.SaveGame.startNewGame(GameDataBase.Difficulty.MEDIUM);  break;
                case 2:             mMyGame.SaveGame.startNewGame(GameDataBase.Difficulty.HARD);    break;
                case BACK_CHOICE:
                default:            mMyGame.switchPhase(Phase.SELECT_GAME_MODE); return;
            }
            mMyGame.switchPhase(Phase.PLAY);
        }
    }
}
