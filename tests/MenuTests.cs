/*
 * Drives the scene through Game's text commands (frames, click, key, type, send) and checks three
 * things: the printed screen text, the static GameSettings and HighScores, and the keys written to
 * the preferences file. Tests of saving first write or change values, then call Game.Start with
 * keepPrefs, so the next start reads the same file back into freshly reset statics. Screen text is
 * a row of items two spaces apart, with buttons in square brackets and text fields in braces; the
 * asserts split and match on that.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The menus, settings, high scores, pause, game over, quitting and the portal, through the start program.
/// </summary>
public class MenuTests
{
	/// <summary>
	/// The main menu as printed: each bracketed button in screen order, two spaces apart.
	/// </summary>
	private const string MainMenu = "[backLogo]  [Play]  [Scores]  [texMore]  [Settings]";

	[Fact]
	public void StartShowsHelpAndLoadsSavedSettingsAndScores()
	{
		Game.Start();
		PlayerPrefs.SetInt("MUSIC_ON", 0);
		HighScores.PutHighScore("Ann", 500);
		HighScores.Write();
		// Game.Start puts MusicOn and the score table back to their defaults, so a false MusicOn
		// and Ann at the top can only come from the kept file being read.
		Game.Start(keepPrefs: true);
		// A start shows only the help screen; the main menu appears after a click on it.
		Assert.Equal("[backHelp]", Game.Do("frames 2"));
		Assert.False(GameSettings.MusicOn);
		Assert.Equal("Ann", HighScores.highScore[0].Key);
	}

	[Fact]
	public void MenusLeadToScoresMoreAndBack()
	{
		Game.Start();
		Assert.Equal(MainMenu, Game.Do("frames 1", "click backHelp"));
		string scores = Game.Do("click Scores");
		Assert.StartsWith("[backHighScores]  WelnoTra  100  WelnoTra  90", scores);
		// Splitting on the two-space separator gives 21 pieces, so 20 separators: the header plus
		// ten name and score pairs.
		Assert.Equal(20, scores.Split("  ").Length - 1);
		Assert.Equal(MainMenu, Game.Do("click backHighScores"));
		// The texMore screen offers only a Menu button.
		Assert.Equal("[Menu]", Game.Do("click texMore"));
		Assert.Equal(MainMenu, Game.Do("click Menu"));
	}

	[Fact]
	public void SettingsFlipSilenceMusicAndAreReadBackAtTheNextStart()
	{
		Game.Start();
		// Each click flips its option, so clicking the On labels turns sound and music off, and
		// the labels then read Off.
		Game.Do("frames 1", "click backHelp", "click Settings", "click Sounds On");
		string shown = Game.Do("click Music On");
		Assert.Contains("( ) Sounds Off  ( ) Music Off", shown);
		// Music off mutes the menu music through a volume of 0.
		Assert.Equal(0, Game.Find<AudioSource>("OutGameMusic").volume);
		Assert.Equal(MainMenu, Game.Do("click Menu"));
		// Leaving settings through Menu writes the settings keys to the file at once.
		Assert.Equal(0, PlayerPrefs.GetInt("SOUND_ON"));
		Assert.Equal("Player", PlayerPrefs.GetString("PLAYER_NAME"));
		Assert.Equal(1, PlayerPrefs.GetInt("KO"));
		Game.Start(keepPrefs: true);
		Assert.Contains("( ) Sounds Off  ( ) Music Off", Game.Do("frames 1", "click backHelp", "click Settings"));
	}

	[Fact]
	public void SettingsReadAnyNonzeroIntAsTrue()
	{
		Game.Start();
		PlayerPrefs.SetInt("MUSIC_ON", 5);
		PlayerPrefs.SetInt("SOUND_ON", 0);
		GameSettings.Read();
		Assert.True(GameSettings.MusicOn);
		Assert.False(GameSettings.SoundOn);
	}

	[Fact]
	public void ResetScoresAsksThenCancelKeepsAndOkRestoresTheDefaults()
	{
		Game.Start();
		Game.Do("frames 1", "click backHelp", "click Settings");
		// The score is added after the settings screen is open, so only the reset flow below can
		// take it away.
		HighScores.PutHighScore("Ann", 500);
		Assert.Contains("Reset highscores?", Game.Do("click Reset Scores"));
		// Cancel goes back to settings and leaves the table as it was.
		Assert.Contains("Sounds On", Game.Do("click Cancel"));
		Assert.Equal("Ann", HighScores.highScore[0].Key);
		Game.Do("click Reset Scores");
		Assert.Contains("Sounds On", Game.Do("click OK"));
		Assert.Equal(100, HighScores.highScore[0].Value);
		// OK also writes the restored table to the file at once, with the default name in slot 0.
		Assert.Equal("WelnoTra", PlayerPrefs.GetString("HIGHSCORE_NAME_0"));
	}

	[Theory]
	[InlineData("click Restart", "0  ")]
	[InlineData("key Return", "0  ")]
	[InlineData("click Menu", MainMenu)]
	public void GameOverKeepsTheNameRecordsTheRunAndGoesOn(string command, string next)
	{
		Game.Start();
		Game.Play();
		Assert.Contains("[Restart]  [Menu]", Game.RunToGameOver());
		int score = Game.Track.Score;
		// Twenty letters are typed but the name field keeps only the first 16.
		Assert.Contains("{Abcdefghijklmnop}", Game.Do("type Abcdefghijklmnopqrst"));
		Game.Do(command);
		// Restart and Return both begin a fresh run whose HUD starts at score 0, while Menu leads
		// to the main menu.
		Assert.StartsWith(next, Game.Do("frames 1"));
		Assert.Contains(HighScores.highScore, p => p.Key == "Abcdefghijklmnop" && p.Value == score);
		// The run is also written to the file in one of the ten HIGHSCORE_VALUE_ slots.
		Assert.Equal(score, Enumerable.Range(0, 10).Select(i => PlayerPrefs.GetInt("HIGHSCORE_VALUE_" + i)).First(v => v == score));
	}

	[Fact]
	public void EscapePausesAndResumesExitLeavesWithoutRecordingAndFocusLossPauses()
	{
		Game.Start();
		// 120 frames of play give the score time to move before the pause.
		Game.Play(120);
		Assert.Contains("Game Paused", Game.Do("key Escape"));
		int score = Game.Track.Score;
		Game.Do("frames 30");
		Assert.Equal(score, Game.Track.Score);
		Assert.DoesNotContain("Game Paused", Game.Do("key Escape"));
		Game.Do("frames 30");
		Assert.True(Game.Track.Score > score);
		// The pause command takes effect on the next frame, and only then is the overlay printed.
		Game.Do("pause");
		Assert.Contains("Game Paused", Game.Do("frames 1"));
		Assert.DoesNotContain("Game Paused", Game.Do("click Resume"));
		Game.Do("key Escape");
		// Exit from the pause overlay returns to the main menu and records nothing: the default
		// top score stays and no entry carries the default player name.
		Assert.Equal(MainMenu, Game.Do("click Exit"));
		Assert.Equal(100, HighScores.highScore[0].Value);
		Assert.DoesNotContain(HighScores.highScore, p => p.Key == "Player");
	}

	[Fact]
	public void HighScoresStaySortedTakeAScoreEqualToTheLowestAndShowTheBestInTheHud()
	{
		Game.Start();
		HighScores.PutHighScore("Ann", 55);
		HighScores.PutHighScore("Bob", 5);
		HighScores.PutHighScore("Cid", 4);
		// After Ann's 55, Bob's 5 still enters and lands at index 9, so a score equal to the
		// lowest gets in; Cid's 4 stays out.
		Assert.Equal(new[] { 100, 90, 80, 70, 60, 55, 50, 40, 10, 5 }, HighScores.highScore.Select(p => p.Value));
		Assert.Equal("Bob", HighScores.highScore[9].Key);
		HighScores.PutHighScore("Dan", 300);
		HighScores.Write();
		Game.Start(keepPrefs: true);
		// The HUD ends with the best score, here the 300 read back from the file.
		Assert.EndsWith("300", Game.Play(2));
	}

	[Fact]
	public void APartlySavedTableReadsAsTheDefaults()
	{
		Game.Start();
		HighScores.PutHighScore("Ann", 500);
		HighScores.Write();
		// One value key is removed from the saved file, and the whole saved table is then ignored:
		// the defaults come back instead of Ann's 500.
		File.WriteAllLines(Game.Prefs, File.ReadAllLines(Game.Prefs).Where(l => !l.StartsWith("HIGHSCORE_VALUE_9")));
		Game.Start(keepPrefs: true);
		Game.Do("frames 1");
		Assert.Equal(100, HighScores.highScore[0].Value);
		Assert.Equal(2, HighScores.highScore[9].Value);
	}

	[Fact]
	public void PortalSignInNamesThePlayerAndEachSaveSubmitsTheBestLegitScore()
	{
		Game.Start();
		// Game.Start has already printed the page script that checks for the portal's support
		// object.
		Assert.Contains("page eval: if (typeof(kongregateUnitySupport)", Game.Output.ToString());
		// The message carries bar-separated fields, and the asserts show the second one becoming
		// the player name.
		Game.Do("frames 1", "send Kongregate OnKongregateAPILoaded 7|ann|tok");
		Game.Do("click backHelp", "click Play");
		Assert.Equal("ann", GameSettings.PlayerName);
		Game.RunToGameOver();
		Game.Do("click Menu");
		int score = Game.Track.Score;
		// Leaving the game-over overlay through Menu submits that run's score to the page.
		Assert.Contains("page call: kongregate.stats.submit(\"Score\", " + score + ")", Game.Output.ToString());
		// A later sign-in replaces the stored user name.
		Game.Do("send Kongregate OnKongregateUserSignedIn 8|bea|tok2");
		Assert.Equal("bea", Game.Find<Kongregate>("Kongregate").userName);
	}

	[Fact]
	public void OnlyScoresUnderOtherNamesThanTheDefaultsAreSubmitted()
	{
		Game.Start();
		// A table holding only default names has a best legit score of 0, so resetting the scores
		// submits nothing to the page.
		Assert.Equal(0, HighScores.GetBestLegitScore());
		Game.Do("frames 1", "click backHelp", "click Settings", "click Reset Scores", "click OK");
		Assert.DoesNotContain("page call", Game.Output.ToString());
		HighScores.PutHighScore("Ann", 20);
		Assert.Equal(20, HighScores.GetBestLegitScore());
	}

	[Fact]
	public void QuitWritesTheSettingsAndRecordsARunOnlyFromTheGameOverOverlay()
	{
		Game.Start();
		Game.Play(120);
		// Quitting mid-run writes the settings but no score keys.
		Engine.SendToAll("OnApplicationQuit");
		Assert.Equal(1, PlayerPrefs.GetInt("MUSIC_ON"));
		Assert.False(PlayerPrefs.HasKey("HIGHSCORE_NAME_0"));
		Game.RunToGameOver();
		// Quitting while the game-over overlay is shown records the run; here it lands in slot 6
		// under the default name.
		Engine.SendToAll("OnApplicationQuit");
		Assert.Equal("Player", PlayerPrefs.GetString("HIGHSCORE_NAME_6"));
	}
}
