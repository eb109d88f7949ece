/*
 * Holds the player's options in static fields that every scene shares. Read loads them from
 * PlayerPrefs and Write stores them back, with each boolean kept as the integer 1 or 0.
 */
using UnityEngine;

public class GameSettings
{
    public const string DefaultPlayerName = "Player"; 

    public static bool MusicOn = true;
    public static bool SoundOn = true;
    public static string PlayerName = DefaultPlayerName; 
    public static bool KeyOk = false; 

    public static void Read()
    {
        // Each key is read only when it exists, so a missing key leaves that field at its current
        // or default value.
        if (PlayerPrefs.HasKey("MUSIC_ON"))
        {
            MusicOn = (PlayerPrefs.GetInt("MUSIC_ON") != 0);
        }
        if (PlayerPrefs.HasKey("SOUND_ON"))
        {
            SoundOn = (PlayerPrefs.GetInt("SOUND_ON") != 0);
        }
        if (PlayerPrefs.HasKey("PLAYER_NAME"))
        {
            PlayerName = PlayerPrefs.GetString("PLAYER_NAME");
        }
        if (PlayerPrefs.HasKey("KO"))
        {
            KeyOk = (PlayerPrefs.GetInt("KO") != 0);
        }
    }

    public static void Write()
    {
        // No PlayerPrefs.Save call is made here; the values are only handed to PlayerPrefs.
        PlayerPrefs.SetInt(  "MUSIC_ON", MusicOn? 1 : 0);
        PlayerPrefs.SetInt(  "SOUND_ON" , SoundOn? 1 : 0);
        PlayerPrefs.SetString( "PLAYER_NAME" , PlayerName);
        PlayerPrefs.SetInt( "KO" , KeyOk? 1 : 0);
    }  
}
