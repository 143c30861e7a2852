/*
 * A dialog that lets the player step a volume between 0 and 10 with the left stick, applying each
 * step at once and persisting the result when the dialog closes. The constructor turns the
 * starting float volume into an index, builds the text lines and wires the hide animation to
 * dismiss the dialog. update moves the index, refreshes the shown number and calls setVolume; B or
 * Back starts the hide animation and calls saveVolume. The Music and SoundFX subclasses decide
 * which setting these two hooks touch.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using GameLib.GamePad;
using GameLib.UI;
using GameLib;
using GameLib.IO;

namespace Kuchibi.UI {
    public abstract class VolumeDialog : Dialog2DBase {
        public const int MAX_VOLUME_INDEX = 10;
        int mVolumeIndex;
        KuchibiGame mMyGame;
        TextElem mVolumeElem;

        ButtonControl mBButton = ButtonControl.getControl(ButtonControl.Bt.B);
        ButtonControl mBackButton = ButtonControl.getControl(ButtonControl.Bt.BACK);
        StickControl mStick = StickControl.getControl(StickControl.St.LEFT);

        public VolumeDialog(string title, float volume, bool opaqueBackground, KuchibiGame myGame)
            : base(null, myGame) {
            mMyGame = myGame;

            if (!opaqueBackground) {
                mPadding = 240;
                Anchor = Anchor.CENTER;
            }

            Background = new DialogBackground(opaqueBackground, myGame);

            mLines.setTextAttributes(mMyGame.StandardFont, KuchibiGame.DIALOG_TITLE_COLOR);
            mLines.addText(title);
            mLines.addVertPadding(20);

            // The dialog works on whole steps from here on; every value handed to setVolume or
            // saveVolume is converted back from this index.
            mVolumeIndex = Util.volumeValueToIndex(volume);
            mLines.setTextAttributes(mMyGame.StandardFont, KuchibiGame.DIALOG_CHOICE_COLOR);
            mLines.addText(Properties.Resources.volumeDialog_msg_volume + ": ");
            // The returned element is kept so update can rewrite just the number without
            // rebuilding the lines.
            mVolumeElem = mLines.addText(mVolumeIndex.ToString());
            mLines.addVertPadding(20);

            mLines.setTextAttributes(mMyGame.XBoxStickArrowsLeftRightFont, .75f, Color.White);
            mLines.addText("a");
            mLines.setTextAttributes(mMyGame.XBoxSticksFont, .75f, Color.White);
            mLines.addText("a");
            mLines.setTextAttributes(mMyGame.XBoxStickArrowsLeftRightFont, .75f, Color.White);
            mLines.addText("b");
            mLines.setTextAttributes(mMyGame.StandardFont, .75f, KuchibiGame.TEXT_COLOR);
            mLines.addText(" " + Properties.Resources.volumeDialog_msg_adjust);
            mLines.addHorzPadding(50);
            mLines.setTextAttributes(mMyGame.XBoxButtonsFont, .75f, Color.White);
            mLines.addText("d");
            mLines.setTextAttributes(mMyGame.StandardFont, .75f, KuchibiGame.TEXT_COLOR);
            mLines.addText(" " + Properties.Resources.msg_back);

            // Runs after every line has been added, so the computed bounds cover the whole text.
            calcBoundsAndPositions();

            Dialog.createDialogShowHideAnimations(
                this,
                delegate(float totalProgress) {
                    mMyGame.Dialogs.hideCurrentDialog();
                }
            );

        }


        public override void update(GamePadState pad, float elapsedSeconds) {
            base.update(pad, elapsedSeconds);

            // Because of the else-if chain, a left or right input in a frame takes precedence over
            // B or Back in that same frame.
            StickControl.Dir dir = mStick.getStickDirection2LeftRight(pad, elapsedSeconds);
            if (StickControl.isLeft(dir)) {
                // The index is clamped to 0..MAX_VOLUME_INDEX; a step past either end is ignored
                // and setVolume is not called.
                if (mVolumeIndex > 0) {
                    mVolumeIndex--;
                    mVolumeElem.Text = mVolumeIndex.ToString();
                    setVolume(Util.volumeIndexToValue(mVolumeIndex));
                }
            }
            else if (StickControl.isRight(dir)) {
                if (mVolumeIndex < MAX_VOLUME_INDEX) {
                    mVolumeIndex++;
                    mVolumeElem.Text = mVolumeIndex.ToString();
                    setVolume(Util.volumeIndexToValue(mVolumeIndex));
                }
            }
            else if (mBButton.isTriggered(pad, elapsedSeconds) || mBackButton.isTriggered(pad, elapsedSeconds))
            {
                // Each step only changes the live setting; the save happens here, once, when the
                // dialog closes.
                mHideAnimation.start();
                mMyGame.SoundBank.PlayCue("Menu Select");

                saveVolume(Util.volumeIndexToValue(mVolumeIndex));
            }

        }


        public abstract void setVolume(float volume);
        public abstract void saveVolume(float volume);


        public class Music : VolumeDialog {
            public Music(bool opaqueBackground, KuchibiGame myGame) : base(Properties.Resources.volumeDialog_title_music,myGame.Background.MusicVolume, opaqueBackground, myGame) {
                
            }

            public override void setVolume(float volume) {
                mMyGame.Background.MusicVolume = volume;
            }

            public override void saveVolume(float volume) {
                SaveGame saveGame = mMyGame.SaveGame;
                // A save is queued only when the value differs from the one already stored, so
                // closing without a change writes nothing.
                if (volume != saveGame.MusicVolume) {
                    saveGame.MusicVolume = volume;
                    mMyGame.SaveWorker.addSaveClient(saveGame);
                }
            }
        }

        public class SoundFX : VolumeDialog {
           public SoundFX(bool opaqueBackground, KuchibiGame myGame) : base(Properties.Resources.volumeDialog_title_soundFX, myGame.Background.SoundFXVolume, opaqueBackground, myGame) {

            }

            public override void setVolume(float volume) {
                mMyGame.Background.SoundFXVolume = volume;
                // The cue plays after the new volume is set, so each step is heard at the level
                // just chosen.
                mMyGame.SoundBank.PlayCue("Menu Select");
            }

            public override void saveVolume(float volume) {
                SaveGame saveGame = mMyGame.SaveGame;
                if (volume != saveGame.SoundFXVolume) {
                    saveGame.SoundFXVolume = volume;
                    mMyGame.SaveWorker.addSaveClient(saveGame);
                }
            }
        }

    }
}
