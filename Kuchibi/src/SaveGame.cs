/*
 * Holds one player's persisted state: audio, vibration and color-blind settings, the first-visit
 * flag, tutorial progress, highscore lists, medal data, and one in-progress game per mode, plus a
 * replay game kept only in memory. The base class gets the player storage type and file name.
 * saveData and loadData stream the fields in one fixed order, and initFreshData supplies starting
 * values. The mode-dependent methods read the game's current Mode (and Phase) on each call, so
 * startNewGame, getGameData and resetGame act on the slot of whichever mode is active at that
 * moment.
 */
using System;
using System.IO;
using GameLib.IO;
using Microsoft.Xna.Framework.Storage;

namespace Kuchibi {
    /// <summary>
    /// This enthält alle Daten, die für den Fortschritt in einem Game und der Highscore-Liste verwendet werden.
    /// Es ist (abgesehenen von der Musik-, Geräusch- und Vibrationseinstellung) für jeden Game-Mode separat.
    /// </summary>
    public class SaveGame: SavedDataBase {
        #region constants
        /// <summary>
        /// Name of the file the base class is given for this data in player storage.
        /// </summary>
        private const String FILE_NAME = "savegame.sav";
        /// <summary>
        /// Version number handed to the TypedWriter on each save.
        /// </summary>
        private const int DATA_VERSION = 0;
        #endregion

        #region static fields
        #endregion

        #region non-static fields
        //Daten für die einzelnen Game-Modes
        private GameDataMarathon mMarathonGame;
        /// <summary>
        /// Like mMarathonGame above, each mode slot is null while no game of that mode is in
        /// progress; saveData writes a flag before each slot so the null survives a save and load.
        /// </summary>
        private GameDataTimer mTimerGame;
        private GameDataSurvival mSurvivalGame;
        private GameDataScramble mScrambleGame;

        /// <summary>
        /// Game data used during the replay phase; it is set through setReplayGame and is never
        /// written by saveData, so it does not survive a reload.
        /// </summary>
        private GameDataBase mReplayGame;

        //Daten für die Highscore-Listen
        private MedalData mMedalData;
        private HighscoreLists mPlayerHighscores;

        //Konfiguration
        private float mMusicVolume;
        /// <summary>
        /// Volumes start at 1 in initFreshData; the setters accept any value without a range check.
        /// </summary>
        private float mSoundFXVolume;
        private bool mVibrationActive;
        private bool mColorBlindActive;

        //check for first visit
        private bool mFirstVisit;

        //Tutorial
        private Tutorial mTutorial;
        #endregion

        #region properties
        public MedalData MedalData {
            get {
                return mMedalData;
            }
        }

        public HighscoreLists PlayerHighscores {
            get {
                return mPlayerHighscores;
            }
        }

        public float MusicVolume {
            get {
                return mMusicVolume;
            }
            set {
                mMusicVolume = value;
            }
        }

        public float SoundFXVolume {
            get {
                return mSoundFXVolume;
            }
            set {
                mSoundFXVolume = value;
            }
        }

        public bool VibrationActive {
            get {
                return mVibrationActive;
            }
            set {
                mVibrationActive = value;
            }
        }

        public bool ColorBlindActive {
            get {
                return mColorBlindActive;
            }
            set {
                mColorBlindActive = value;
            }
        }

        public bool FirstVisit {
            get {
                return mFirstVisit;
            }
            set {
                mFirstVisit = value;
            }
        }

        public Tutorial Tutorial {
            get {
                return mTutorial;
            }
        }
        #endregion

        #region constructors
        /// <summary>
        /// None of the fields is set here, so until loadData or initFreshData has run, the object
        /// references are null.
        /// </summary>
        public SaveGame(KuchibiGame myGame) :
            base(SaveWorker.StorageType.PLAYER, FILE_NAME, myGame) {
        }
        #endregion

        #region non-static methods
        /// <summary>
        /// The target list is picked from the game's current mode and difficulty at the moment of
        /// the call; if either has already been switched, the entry lands in the list of the new
        /// combination.
        /// </summary>
        public void addHighscoreForCurrentModeAndDifficulty(HighscoreLists.Entry entry) {
            mPlayerHighscores.add(entry, HighscoreLists.getIndexForCurrentModeAndDifficulty((KuchibiGame)mMyGame));
        }

        /// <summary>
        /// Writes the fields in the exact order loadData reads them: first-visit flag, the four
        /// settings, tutorial, highscores, medals, then the four mode games. Reordering or
        /// inserting a field here without the matching change in loadData makes every later value
        /// be read from the wrong bytes.
        /// </summary>
        protected override void saveData(FileStream sout) {
            TypedWriter writer = new TypedWriter(sout, DATA_VERSION);
            writer.write(mFirstVisit);
            //Einstellungen
            writer.write(mMusicVolume);
            writer.write(mSoundFXVolume);
            writer.write(mVibrationActive);
            writer.write(mColorBlindActive);
            mTutorial.write(writer);

            //Highscore-Listen
            mPlayerHighscores.write(writer);
            mMedalData.write(writer);

            //Game Data Marathon
            writer.write(mMarathonGame != null);
            if (mMarathonGame != null) {
                mMarathonGame.write(writer);
            }
            //Game Data Timer
            writer.write(mTimerGame != null);
            if (mTimerGame != null) {
                mTimerGame.write(writer);
            }
            //Game Data Challenge
            writer.write(mSurvivalGame != null);
            if (mSurvivalGame != null) {
                mSurvivalGame.write(writer);
            }
            //Game Data Scramble
            writer.write(mScrambleGame != null);
            if (mScrambleGame != null) {
                mScrambleGame.write(writer);
            }
        }

        protected override void loadData(FileStream sin) {
            TypedReader reader = new TypedReader(sin);
            // Each read mirrors one write in saveData, in the same order and with the same type.
            mFirstVisit = reader.readBool();

            //Einstellungen
            mMusicVolume = reader.readFloat();
            mSoundFXVolume = reader.readFloat();
            mVibrationActive = reader.readBool();
            mColorBlindActive = reader.readBool();
            mTutorial = new Tutorial(reader);

            //Highscore-Listen
            mPlayerHighscores = new HighscoreLists(reader);
            mMedalData = new MedalData(reader);

            //Game Data Marathon
            if (reader.readBool()) {
                mMarathonGame = new GameDataMarathon(reader);
            } else {
                mMarathonGame = null;
            }
            //Game Data Timer
            if (reader.readBool()) {
                mTimerGame = new GameDataTimer(reader);
            } else {
                mTimerGame = null;
            }
            //Game Data Challenge
            if (reader.readBool()) {
                mSurvivalGame = new GameDataSurvival(reader);
            } else {
                mSurvivalGame = null;
            }
            //Game Data Scramble
            if (reader.readBool()) {
                mScrambleGame = new GameDataScramble(reader);
            } else {
                mScrambleGame = null;
            }
        }

        /// <summary>
        /// Starting state: no game in progress in any mode, new highscore and medal data, full
        /// music and sound volume, vibration on, color-blind mode off, a new tutorial, and first
        /// visit set to true. mReplayGame is not touched.
        /// </summary>
        protected override void initFreshData() {
            mMarathonGame = null;
            mTimerGame = null;
            mSurvivalGame = null;
            mScrambleGame = null;
            mPlayerHighscores = new HighscoreLists();
            mMedalData = new MedalData();

            mFirstVisit = true;
            mMusicVolume = 1;
            mSoundFXVolume = 1;
            mVibrationActive = true;
            mColorBlindActive = false;
            mTutorial = new Tutorial();
        }

        /// <summary>
        /// Only the slot of the current mode is cleared, and the saved games of the other three
        /// modes remain; a mode outside these four cases changes nothing.
        /// </summary>
        public void resetGame() {
            switch (((KuchibiGame)mMyGame).Mode) {
                case Mode.MARATHON:
                    mMarathonGame = null;
                    break;
                case Mode.TIMER:
                    mTimerGame = null;
                    break;
                case Mode.SURVIVAL:
                    mSurvivalGame = null;
                    break;
                case Mode.SCRAMBLE:
                    mScrambleGame = null;
                    break;
            }
        }

        /// <summary>
        /// Replaces the current mode's game with a new one at the given difficulty, discarding any
        /// game in progress for that mode; the other modes are untouched.
        /// </summary>
        public void startNewGame(GameDataBase.Difficulty difficulty) {
            switch (((KuchibiGame)mMyGame).Mode) {
                case Mode.MARATHON:
                    mMarathonGame = new GameDataMarathon(difficulty);
                    break;
                case Mode.TIMER:
                    mTimerGame = new GameDataTimer(difficulty);
                    break;
                case Mode.SURVIVAL:
                    mSurvivalGame = new GameDataSurvival(difficulty);
                    break;
                case Mode.SCRAMBLE:
                    mScrambleGame = new GameDataScramble(difficulty);
                    break;
            }
        }

        /// <summary>
        /// The replay phase takes precedence, so during a replay the replay game is returned
        /// whatever mode is set. Otherwise the current mode's slot is returned, which is null when
        /// no game of that mode was started or it was reset; an unlisted mode also yields null.
        /// </summary>
        public GameDataBase getGameData() {
            if (((KuchibiGame)mMyGame).Phase == Phase.REPLAY) {
                return mReplayGame;
            }
            switch (((KuchibiGame)mMyGame).Mode) {
                case Mode.MARATHON:
                    return mMarathonGame;
                case Mode.TIMER:
                    return mTimerGame;
                case Mode.SURVIVAL:
                    return mSurvivalGame;
                case Mode.SCRAMBLE:
                    return mScrambleGame;
            }
            return null;
        }

        /// <summary>
        /// Only stores the reference; getGameData hands it out while the phase is REPLAY.
        /// </summary>
        public void setReplayGame(GameDataBase gameData) {
            mReplayGame = gameData;
        }
        #endregion
    }
}
