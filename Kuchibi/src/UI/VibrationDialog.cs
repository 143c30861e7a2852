/*
 * Binds the on/off dialog to the save game's vibration flag, so the controller's rumble turns on
 * or off and the save game is stored only when the value actually changes.
 */
using Microsoft.Xna.Framework.Audio;
using GameLib.GamePad;
using GameLib.IO;
using Kuchibi.Properties;

namespace Kuchibi.UI
{
    public class VibrationDialog : OnOffOptionDialogBase
    {
        public VibrationDialog(bool opaqueBackground, KuchibiGame myGame)
            : base(Resources.vibrationDialog_msg_title, Resources.vibrationDialog_msg_vibration,
                   Resources.vibrationDialog_msg_adjust, Resources.vibrationDialog_msg_on,
                   Resources.vibrationDialog_msg_off, opaqueBackground, myGame)
        {
        }

        protected override bool getCurrentOptionState()
        {
            return mMyGame.SaveGame.VibrationActive;
        }

        /// <summary>
        /// Does nothing when unchanged. Otherwise it updates RumbleManager and the save flag, then
        /// queues the save game for the save worker.
        /// </summary>
        protected override void setCurrentOptionState(bool on)
        {
            SaveGame saveGame = mMyGame.SaveGame;
            if (on != saveGame.VibrationActive)
            {
                RumbleManager.setActive(on);
                saveGame.VibrationActive = on;
                mMyGame.SaveWorker.addSaveClient(saveGame);
            }
        }
    }
}
