/*
 * Defines the difficulty modes and two serializable records: a leaderboard row of score and
 * progress, and a type number with a count.
 */
using UnityEngine;

public enum ModeType {

    EASY = 0,
    NORMAL = 1,
    HARD = 2,
    BOSSRUSH = 3
};

[System.Serializable]
public struct LeaderboardEntry {

    public int type;
    public string username;
    public int score;
    public int stage;
    public int wave;
    public int boss;
};

[System.Serializable]
public struct PostData {

    public int type;
    public int count;
};
