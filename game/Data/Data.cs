using System;
using System.Text.Json;
using UnityEngine;

namespace Data
{
    /// <summary>
    /// The root of a data set, as DataBuilder writes and reads it.
    /// </summary>
    public class Root
    {
        public GameData gameData;
    }

    /// <summary>
    /// One data set (A or B): difficulty tables and scripted block sets from the data file, plus the
    /// player's record, which is not in the file but kept in PlayerPrefs under the data's key.
    /// </summary>
    public class GameData
    {
        public string key;
        // Three rows of five weights (BLOCK_DIFFICULTY L1..L5) summing to 100, for levels 1-2, 3-15 and 16+.
        public byte[][] difficulty_easy;
        public byte[][] difficulty_normal;
        public byte[][] difficulty_hard;
        public string[] board;
        // Scripted block sets "TTTTTT-TTTTTT-...": one group of three two-digit BLOCK_TYPE numbers per level.
        public string[] blocks;
        public Record record = new Record();

        static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions { IncludeFields = true };

        string RecordKey
        {
            get { return "Record." + key; }
        }

        public void SaveContext()
        {
            PlayerPrefs.SetString(RecordKey, JsonSerializer.Serialize(record, jsonOptions));
            PlayerPrefs.Save();
        }

        public void LoadContext()
        {
            string json = PlayerPrefs.GetString(RecordKey, string.Empty);
            record = string.IsNullOrEmpty(json) ? new Record() : JsonSerializer.Deserialize<Record>(json, jsonOptions);
        }
    }

    /// <summary>
    /// The player's state. The saved-game fields start at -1 / null, which Hexa.HasSavedGame reads as
    /// "no saved game".
    /// </summary>
    public class Record
    {
        public int bestScore = 0;
        public int bestScoreAchievedStage = 0;
        public int[][] blockManagerState = null;
        public int[][] boardState = null;
        public int currentScore = -1;
        public bool didClearedTutorial = false;
        public bool didContinued = false;
        public int gainedStarCount = 0;
        public int lastPlayedTime = 0;
        public int lastScore = 0;
        public int lastSeed = 0;
        public int level = 0;
        public int occupancyRate = -1;
        public int placedBlockCount = -1;
        public int playTime = -1;
        public int playedCount = 0;
        public int setNumber = -1;
        public int usedRotateCount = 0;
    }
}
