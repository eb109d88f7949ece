/*
 * Keeps a table of name/score pairs in a static array sorted from highest to lowest score, which
 * the static constructor fills with default entries. Read and Write mirror the table to
 * PlayerPrefs, with a name key and a value key for each index. PutHighScore replaces the lowest
 * entry and re-sorts, so the table's length stays the same. GetBestLegitScore ignores entries that
 * carry the default entries' name.
 */
using System;
using UnityEngine;

public static class HighScores
{ 
    public const  int  nbHighScore = 10; 

    public static NameScorePair[] highScore; 

    static HighScores()
    { 
        Reset(); 
    } 

    public static int GetBestScore()
    {
        // Starting from 0 means an empty table returns 0.
        int best = 0; 
        foreach (NameScorePair nsp in highScore)
        {
            best = Mathf.Max(best, nsp.Value); 
        }
        return best;
    }

    /// <summary>
    /// Works like GetBestScore but skips entries whose name equals the default entries' name, so a
    /// table holding only defaults gives 0.
    /// </summary>
    public static int GetBestLegitScore()
    {
        int best = 0; 
        foreach (NameScorePair nsp in highScore)
        {
            if (!nsp.Key.Equals("WelnoTra"))
            {
                best = Mathf.Max(best, nsp.Value); 
            }
        }
        return best;
    }

    /// <summary>
    /// Restores ten default entries and sorts them.
    /// </summary>
    public static void Reset()
    {
        NameScorePair[] initScore = new NameScorePair[]
        {
            new NameScorePair("WelnoTra", 2), 
            new NameScorePair("WelnoTra", 5), 
            new NameScorePair("WelnoTra", 10), 
            new NameScorePair("WelnoTra", 40), 
            new NameScorePair("WelnoTra", 50), 
            new NameScorePair("WelnoTra", 60), 
            new NameScorePair("WelnoTra", 70), 
            new NameScorePair("WelnoTra", 80), 
            new NameScorePair("WelnoTra", 90), 
            new NameScorePair("WelnoTra", 100),
        };
        highScore = initScore; 
        OrderGameScore(); 
    }

    /// <summary>
    /// Selection sort in descending order. Each pass finds the largest value from position i onward
    /// and swaps it into i. For example, [2, 5, 10] becomes [10, 5, 2] on the first pass, which
    /// leaves the last two already in order.
    /// </summary>
    public static void OrderGameScore()
    {
        for (int i = 0; i < highScore.Length - 1; ++i)
        {
            int indexMax = 0;
            int vMax = -1;  
            for (int j = i; j < highScore.Length; ++j)
            {
                if (highScore[j].Value > vMax)
                {
                    indexMax = j; 
                    vMax = highScore[j].Value;  
                }
            }

            NameScorePair swap = highScore[i]; 
            highScore[i] = highScore[indexMax]; 
            highScore[indexMax] = swap; 
        }
    }

    public static void Write()
    {
        for (int i = 0; i < highScore.Length; ++i)
        {
            PlayerPrefs.SetString("HIGHSCORE_NAME_" + i, highScore[i].Key);
            PlayerPrefs.SetInt("HIGHSCORE_VALUE_" + i, highScore[i].Value);
        }
    }

    /// <summary>
    /// Loads one slot at a time. If either key of any slot is missing, the whole table goes back to
    /// the defaults and the slots already read are discarded.
    /// </summary>
    public static void Read()
    {
        for (int i = 0; i < highScore.Length; ++i)
        {
            string keyName = "HIGHSCORE_NAME_" + i;
            string keyValue = "HIGHSCORE_VALUE_" + i;
            if (!(PlayerPrefs.HasKey(keyName) && PlayerPrefs.HasKey(keyValue)))
            {
                Reset();
                break; // break and reset if some info is missing 
            }
            highScore[i] = new NameScorePair(PlayerPrefs.GetString(keyName), PlayerPrefs.GetInt(keyValue));
        }
    }

    public static bool IsInHighscores(int score)
    {
        if (highScore.Length == 0)
        {
            return true; 
        }
        // The table is sorted descending, so the last entry is the smallest. A score equal to it
        // also qualifies: with the defaults, a score of 2 qualifies.
        int minScore = highScore[highScore.Length - 1].Value;
        return score >= minScore;  
    }

    public static void PutHighScore(string playerName, int score)
    {
        if (IsInHighscores(score))
        {
            // Overwrites the lowest slot and then re-sorts. Nothing is saved until Write is
            // called.
            highScore[highScore.Length - 1] = new NameScorePair(playerName, score); 
            OrderGameScore(); 
        }
    }

    public struct NameScorePair
    { 
        public String Key;
        public int Value;

        public NameScorePair(String k, int v)
        {
            Key = k;
            Value = v;
        }
    } 
}
