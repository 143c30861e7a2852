/*
 * Keeps twelve top-ten score tables, one per combination of game mode and difficulty. It saves and
 * loads them in a fixed order: for each list, an int count, then each entry's id bytes, gamertag,
 * score and level. Entries enter only through the private add, which keeps each list sorted by
 * descending score, at most ten long, and with one entry per id.
 * getIndexForCurrentModeAndDifficulty picks the list, and getHighscoreListRepresentation turns a
 * list into newline-joined display columns.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using GameLib.IO;
using GameLib.Scene;
using GameLib.UI;

using Kuchibi.Scene;
using Kuchibi.UI;
using Kuchibi.Properties;

namespace Kuchibi
{
	public class HighscoreLists
	{
		public const int LIST_COUNT = 12; // one list per game mode and difficulty

		public struct Entry // NB changing its members will likely require a changeover to the save data
		{
			public Guid mID;
			public String mGamertag;
			public long mScore;
			public int mLevel;

			public Entry(Guid id, String gamertag, long score, int level)
			{
				mID = id;
				mGamertag = gamertag;
				mScore = score;
				mLevel = level;
			}

			/// <summary>
			/// Reads the fields in the same order that write emits them, so a change to one must be
			/// mirrored in the other or saved lists are misread.
			/// </summary>
			public Entry(TypedReader reader)
			{
				this.mID = new Guid(reader.readBytes());
				this.mGamertag = reader.readString();
				this.mScore = reader.readLong();
				this.mLevel = reader.readInt();
			}

			public void write(TypedWriter writer)
			{
				writer.write(mID.ToByteArray());
				writer.write(mGamertag);
				writer.write(mScore);
				writer.write(mLevel);
			}
		}

		private List<List<Entry>> mHighscores;

		public HighscoreLists()
		{
			mHighscores = new List<List<Entry>>();
			for (int i = 0; i < LIST_COUNT; ++i)
			{
				mHighscores.Add(new List<Entry>());
			}
		}

		/// <summary>
		/// The lists built by this() are replaced here, so each list's index equals its position in
		/// the stream.
		/// </summary>
		public HighscoreLists(TypedReader reader)
			: this() // invoke natural initialiser too
		{
			mHighscores = new List<List<Entry>>();
			for (int i = 0; i < LIST_COUNT; ++i)
			{
				List<Entry> entries = new List<Entry>();
				int countForList = reader.readInt();
				for (int e = 0; e < countForList; ++e)
				{
					entries.Add(new Entry(reader));
				}

				mHighscores.Add(entries);
			}
		}

		public void write(TypedWriter writer)
		{
			for (int i = 0; i < LIST_COUNT; ++i)
			{
				List<Entry> entries = mHighscores[i];
				writer.write(entries.Count);
				foreach (Entry entry in entries)
				{
					entry.write(writer);
				}
			}
		}

		/** @return our current rank, starting at 0, or -1 if not ranked */
		public int add(Entry entry, int listIndex)
		{
			// Returns the entry's zero-based rank. It returns -1 when the entry did not make the
			// list, and -2 when the same id is already listed with an equal or higher score.
			return add(entry, mHighscores[listIndex]);
		}

		public void addAll(HighscoreLists other)
		{
			for (int i = 0; i < LIST_COUNT; ++i)
			{
				List<Entry> highscores = mHighscores[i];
				foreach (Entry otherEntry in other.mHighscores[i])
				{
					int score = add(otherEntry, highscores);
					// Each incoming list is sorted by descending score, so once one entry fails to
					// place, none after it can; a -2 for an already better-listed id does not stop
					// the loop.
					if (score == -1)
					{
						break;
					}
				}
			}
		}

		public ScoreListDialogBase.Representation getHighscoreListRepresentation(int listIndex)
		{
			List<Entry> highscores = mHighscores[listIndex];
			ScoreListDialogBase.Representation rep = new ScoreListDialogBase.Representation();

			int realEntryCount = highscores.Count;
			int i = 0;
			for (; i < realEntryCount; ++i)
			{
				Entry entry = highscores[i];
				if (i > 0)
				{
					rep.mRankColumn += '\n';
					rep.mGamertagColumn += '\n';
					rep.mScoreColumn += '\n';
					rep.mLevelColumn += '\n';
				}
				// A rank is printed only when the score is strictly lower than the previous one:
				// scores 900, 700, 700 give the rank column "1\n2\n ".
				if (i == 0 || highscores[i - 1].mScore > entry.mScore)
				{
					rep.mRankColumn += (i + 1);
				}
				else
				{
					rep.mRankColumn += " "; // highscore ties - don't print the rank
				}
				rep.mGamertagColumn += entry.mGamertag;
				rep.mScoreColumn += entry.mScore.ToString("N0");
				rep.mLevelColumn += entry.mLevel;
			}

			// pad unused rows with dashes
			for (; i < 10; ++i)
			{
				// Padding rows continue the numbering from the real entries, so an empty list
				// shows ranks 1 to 10 with dashes; the i > 0 check avoids a leading newline.
				if (i > 0)
				{
					rep.mRankColumn += '\n';
					rep.mGamertagColumn += '\n';
					rep.mScoreColumn += '\n';
					rep.mLevelColumn += '\n';
				}
				rep.mRankColumn += (i + 1);
				rep.mGamertagColumn += '-';
				rep.mScoreColumn += '-';
				rep.mLevelColumn += '-';
			}

			return rep;
		}

		private static int add(Entry entry, List<Entry> highscores)
		{
			int realEntryCount = highscores.Count;

			for (int i = 0; i < realEntryCount; ++i)
			{
				// An entry with the same id is replaced or rejected. When replaced, it is removed
				// and the entry is re-added, so its rank is computed against the shorter list,
				// which now has room.
				if (highscores[i].mID == entry.mID) // do not allow a player to be listed twice, but do allow to override if higher score
				{
					if (highscores[i].mScore < entry.mScore)
					{
						highscores.RemoveAt(i);
						return add(entry, highscores); // try to add it again, as we need to get the current rank
					}
					else
					{
						return -2;
					}
				}
			}

			for (int i = 0; i < realEntryCount; ++i)
			{
				// Using <= puts a new score ahead of equal older ones: with 500, 300, 300, a new
				// 300 is inserted at index 1 and returns rank 1.
				if (highscores[i].mScore <= entry.mScore)
				{
					highscores.Insert(i, entry);
					// A full list holds eleven after the insert, so the last entry is dropped to
					// keep ten.
					if (realEntryCount == 10)
					{
						highscores.RemoveAt(10); // remove the entry pushed out of the list
					}
					return i;
				}
			}
			if (realEntryCount < 10)
			{
				highscores.Add(entry);
				return realEntryCount;
			}
			else
			{
				return -1;
			}
		}

		public static int getIndexForCurrentModeAndDifficulty(KuchibiGame myGame)
		{
			// The index is three times the mode position (marathon, timer, survival, scramble)
			// plus the difficulty position (easy, medium, hard); for example, timer on hard gives
			// 5. An unmatched mode or difficulty falls through to 0.
			switch (myGame.Mode)
			{
				case Mode.MARATHON:
					{
						GameDataBase.Difficulty difficulty = myGame.SaveGame.getGameData().GameDifficulty;
						switch (difficulty)
						{
							case Kuchibi.GameDataBase.Difficulty.EASY: return 0;
							case Kuchibi.GameDataBase.Difficulty.MEDIUM: return 1;
							case Kuchibi.GameDataBase.Difficulty.HARD: return 2;
						}
						break;
					}
				case Mode.TIMER:
					{
						GameDataBase.Difficulty difficulty = myGame.SaveGame.getGameData().GameDifficulty;
						switch (difficulty)
						{
							case Kuchibi.GameDataBase.Difficulty.EASY: return 3;
							case Kuchibi.GameDataBase.Difficulty.MEDIUM: return 4;
							case Kuchibi.GameDataBase.Difficulty.HARD: return 5;
						}
						break;
					}
				case Mode.SURVIVAL:
					{
						GameDataBase.Difficulty difficulty = myGame.SaveGame.getGameData().GameDifficulty;
						switch (difficulty)
						{
							case Kuchibi.GameDataBase.Difficulty.EASY: return 6;
							case Kuchibi.GameDataBase.Difficulty.MEDIUM: return 7;
							case Kuchibi.GameDataBase.Difficulty.HARD: return 8;
						}
						break;
					}
				case Mode.SCRAMBLE:
					{
						GameDataBase.Difficulty difficulty = myGame.SaveGame.getGameData().GameDifficulty;
						switch (difficulty)
						{
							case Kuchibi.GameDataBase.Difficulty.EASY: return 9;
							case Kuchibi.GameDataBase.Difficulty.MEDIUM: return 10;
							case Kuchibi.GameDataBase.Difficulty.HARD: return 11;
						}
						break;
					}
			}
			return 0;
		}
	}
}
