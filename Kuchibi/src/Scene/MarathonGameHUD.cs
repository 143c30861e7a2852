/*
 * Shows the marathon-mode Kuchibi power readouts in the left panel of the game HUD. The difficulty
 * chosen in init decides which power channels get a percentage number, a label and a background
 * strip. showStatus reads up to three power fractions from the saved marathon data and pushes each
 * one to its number display. It also switches the header between charging and charged, and raises
 * a one-time exclamation when every shown channel reaches 100. The flags set in init are read by
 * the add methods and by showStatus, so init must run before them.
 */
using Microsoft.Xna.Framework;
using GameLib.Animation;
using Microsoft.Xna.Framework.Graphics;

namespace Kuchibi.Scene
{
    public class MarathonGameHUD : GameHUD
    {
        private bool mShowStreaks;
        private bool mShowLoops;
        /// <summary>
        /// Starts true so an already charged power at load does not trigger the exclamation.
        /// </summary>
        private bool mPreviousKuchibiPowerCharged = true;

        public MarathonGameHUD(KuchibiGame myGame) : base(myGame)
        {

        }

        public override void init(GameDataBase.Difficulty difficulty, bool replayMode)
        {
            // Loop power appears from MEDIUM and streak power from HARD, which depends on the
            // Difficulty enum order.
            this.mShowLoops = (int)difficulty >= (int)GameDataBase.Difficulty.MEDIUM;
            this.mShowStreaks = (int)difficulty >= (int)GameDataBase.Difficulty.HARD;
            // Both flags are set ahead of base.init, so any element setup it runs already sees the
            // current difficulty's flags.
            base.init(difficulty, replayMode);
        }

        protected override void addAdditionalLeftTexts()
        {
            this.mTexts.Add(ElemType.KUCHIBI_POWER, new Text(Properties.Resources.marathonHUD_charging,
                0, 295, false, this.mMyGame.SmallFont, true, this));

            this.mTexts.Add(ElemType.KUCHIBI_POWER_TEXT, new Text(Properties.Resources.marathonHUD_kuchibiPower,
                0, 263, false, this.mMyGame.SmallFont, false, this));

            this.mTexts.Add(ElemType.GENERAL_POWER, new NumberText(100, "%",
                0, 350, false, this.mMyGame.LargeFont, true, this));

            this.mTexts.Add(ElemType.GENERAL_POWER_TEXT, new Text(Properties.Resources.marathonHUD_kuchibiPowerGeneral,
                0, 393, false, this.mMyGame.SmallFont, false, this));

            // On HARD, loops and streaks get separate displays; on MEDIUM a single display covers
            // both, using a combined label.
            if (this.mShowStreaks)
            {
                this.mTexts.Add(ElemType.LOOP_POWER, new NumberText(100, "%",
                    0, 440, false, this.mMyGame.LargeFont, true, this));

                this.mTexts.Add(ElemType.LOOP_POWER_TEXT, new Text(Properties.Resources.marathonHUD_kuchibiPowerLoops,
                    0, 483, false, this.mMyGame.SmallFont, false, this));

                this.mTexts.Add(ElemType.STREAK_POWER, new NumberText(100, "%",
                    0, 530, false, this.mMyGame.LargeFont, true, this));

                this.mTexts.Add(ElemType.STREAK_POWER_TEXT, new Text(Properties.Resources.marathonHUD_kuchibiPowerStreaks,
                    0, 573, false, this.mMyGame.SmallFont, false, this));
            }
            else if (this.mShowLoops)
            {
                this.mTexts.Add(ElemType.LOOP_POWER, new NumberText(100, "%",
                    0, 440, false, this.mMyGame.LargeFont, true, this));

                this.mTexts.Add(ElemType.LOOP_POWER_TEXT, new Text(Properties.Resources.marathonHUD_kuchibiPowerLoopsAndStreaks,
                    0, 483, false, this.mMyGame.SmallFont, false, this));
            }
        }

        protected override void addAdditionalLeftStrips(int maxWidthLeft)
        {
            // The power header strip sits at the top; each bottom strip's Y falls between its
            // channel's number and label, e.g. 470 lies between 440 and 483 for loops.
            this.mStrips.Add(ElemType.KUCHIBI_POWER, new Strip(StripType.LEFT_TOP, 250, maxWidthLeft, this));
            this.mStrips.Add(ElemType.GENERAL_POWER, new Strip(StripType.LEFT_BOTTOM, 380, maxWidthLeft, this));

            // MEDIUM gets only the loop strip and HARD adds the streak strip, matching the single
            // combined text display on MEDIUM and the separate ones on HARD.
            if (this.mShowLoops)
            {
                this.mStrips.Add(ElemType.LOOP_POWER, new Strip(StripType.LEFT_BOTTOM, 470, maxWidthLeft, this));
            }

            if (this.mShowStreaks)
            {
                this.mStrips.Add(ElemType.STREAK_POWER, new Strip(StripType.LEFT_BOTTOM, 560, maxWidthLeft, this));
            }
        }

        public override void showStatus()
        {
            base.showStatus();

            // The cast assumes the current save holds marathon data; any other game data type
            // throws an InvalidCastException here.
            GameDataMarathon gameData = ((GameDataMarathon)this.mMyGame.SaveGame.getGameData());
            // Power is a 0 to 1 fraction truncated to a whole percent, so "charged" needs exactly
            // 100.
            int power = (int)(gameData.getKuchibiPower(0) * 100.0f);
            setKuchibiPowerValue((NumberText)this.mTexts[ElemType.GENERAL_POWER], power);
            // Only the channels shown for this difficulty count toward the charged state: on
            // MEDIUM, general 100 and loops 100 give charged without checking channel 2, while
            // general 100 and loops 99 stay charging.
            bool allCharged = power == 100;

            if (this.mShowLoops)
            {
                power = (int)(gameData.getKuchibiPower(1) * 100.0f);
                setKuchibiPowerValue((NumberText)this.mTexts[ElemType.LOOP_POWER], power);
                allCharged &= power == 100;
            }

            if (this.mShowStreaks)
            {
                power = (int)(gameData.getKuchibiPower(2) * 100.0f);
                setKuchibiPowerValue((NumberText)this.mTexts[ElemType.STREAK_POWER], power);
                allCharged &= power == 100;
            }

            if(allCharged)
            {
                this.mTexts[ElemType.KUCHIBI_POWER].setText(Properties.Resources.marathonHUD_charged);

                // Fires only on the charging-to-charged transition and never during replay.
                if (!this.mPreviousKuchibiPowerCharged && this.mMyGame.Phase != Phase.REPLAY)
                {
                    this.mMyGame.ExclamationManager.showExclamation(
                        Properties.Resources.exclamation_kuchibiPowerCharged,
                        GameLib.GameBase.SCREEN_CENTER, Color.Magenta, Color.Yellow, "Kuchibi Power Charged");

                    // The context help moves forward a single step, and only from the
                    // waiting-for-power phase, so later charges leave the phase unchanged.
                    if (gameData.MyContextHelpPhase == GameDataMarathon.ContextHelpPhase.WAIT_FOR_KUCHIBI_POWER)
                    {
                        gameData.incrementContextHelpPhase();
                    }
                }
            }
            else
            {
                this.mTexts[ElemType.KUCHIBI_POWER].setText(Properties.Resources.marathonHUD_charging);
            }

            // Recorded on every call, whether or not the exclamation fired, so the next call can
            // tell a fresh transition from a power that stayed charged.
            this.mPreviousKuchibiPowerCharged = allCharged;
        }

        private void setKuchibiPowerValue(NumberText powerDisplay, int power)
        {
            if (powerDisplay.NumberValue != power)
            {
                // Increases of 5 points or more animate; smaller increases and any decrease jump
                // directly.
                if (power >= powerDisplay.NumberValue + 5)
                {
                    NumberTickAnimation changeAnimation = new NumberTickAnimation();
                    // E.g. a display at 40 receiving 47 gets a 0.5 tick animation from 40 to 47,
                    // while 43 or 20 would be set directly in the branch below.
                    changeAnimation.changeValue(powerDisplay, 0.5f, powerDisplay.NumberValue, new long[] { power });

                    // The animation is queued on the HUD's animation list rather than run here, so
                    // the displayed number reaches the target only as that list advances.
                    this.mAnimations.add(changeAnimation);
                }
                else
                {
                    powerDisplay.NumberValue = power;
                }
            }
        }
    }
}
