/*
 * Drives every screen of the game's interface from the single `screen` field. Update advances
 * timers, scores, pause keys and music for the current screen, and OnGUI draws that screen with
 * immediate-mode GUI, where button presses switch screens or start play. Menu art is drawn through
 * a matrix that scales a 600 by 800 layout to cover the window, while widgets sit in a 480-wide
 * column scaled to the window height and centred. Play starts through StartGame, which may insert
 * a timed wait screen, then InternalStartGame, which messages the player and wheel objects and
 * resumes time. Scores are stored through HighScores and submitted through the Kongregate
 * component when a round ends by restart, menu or quit.
 */
using UnityEngine;
using System;

/// <summary>
/// GUIMenu.
/// </summary>
[ExecuteInEditMode()]
public class GUIMenu : MonoBehaviour {

	/// <summary>
	/// Screen menu.
	/// </summary>
	public enum ScreenMenu
	{
		Main,
		Settings,
		Help,
		HighScores,
		InGame,
		ConfirmReset,
		More,
		TrialWait
	}

	/// <summary>
	/// The screen.
	/// </summary>
	public ScreenMenu screen;

	/// <summary>
	/// The skin.
	/// </summary>
	public GUISkin skin;

	/// <summary>
	/// The back main menu.
	/// </summary>
	public Texture2D backMainMenu;

	/// <summary>
	/// The back help.
	/// </summary>
	public Texture2D backHelp;

	/// <summary>
	/// The back high scores.
	/// </summary>
	public Texture2D backHighScores;

	/// <summary>
	/// The back more.
	/// </summary>
	public Texture2D backMore;

	/// <summary>
	/// The back logo.
	/// </summary>
	public Texture2D backLogo;

	/// <summary>
	/// The tex more.
	/// </summary>
	public Texture2D texMore;

	/// <summary>
	/// The tex black.
	/// </summary>
	public Texture2D texBlack;

	/// <summary>
	/// The tex lite.
	/// </summary>
	public Texture2D texLite;

	/// <summary>
	/// The color logo.
	/// </summary>
	public Color colorLogo;

	/// <summary>
	/// The ingame music.
	/// </summary>
	public GameObject ingameMusic;

	/// <summary>
	/// The outgame music.
	/// </summary>
	public GameObject outgameMusic;

	/// <summary>
	/// The kongregate object.
	/// </summary>
	public GameObject kongregateObject;

	/// <summary>
	/// The background style.
	/// </summary>
	private GUIStyle backgroundStyle;

	/// <summary>
	/// The back help style.
	/// </summary>
	private GUIStyle backHelpStyle;

	/// <summary>
	/// The black style.
	/// </summary>
	private GUIStyle blackStyle;

	/// <summary>
	/// The lite style.
	/// </summary>
	private GUIStyle liteStyle;

	/// <summary>
	/// The ingame skin.
	/// </summary>
	public GUISkin ingameSkin;

	/// <summary>
	/// The top HUD.
	/// </summary>
	public Texture2D topHUD;

	/// <summary>
	/// The tex game over.
	/// </summary>
	public Texture2D texGameOver;

	/// <summary>
	/// The tex pause.
	/// </summary>
	public Texture2D texPause;

	/// <summary>
	/// The player object.
	/// </summary>
	public GameObject playerObject;

	/// <summary>
	/// The wheel object.
	/// </summary>
	public GameObject wheelObject;

	/// <summary>
	/// The track object.
	/// </summary>
	public GameObject trackObject;

	/// <summary>
	/// The top HUD style.
	/// </summary>
	private GUIStyle topHUDStyle;

	/// <summary>
	/// The tex game over style.
	/// </summary>
	private GUIStyle texGameOverStyle;

	/// <summary>
	/// The tex pause style.
	/// </summary>
	private GUIStyle texPauseStyle;
		
	/// <summary>
	/// The back matrix.
	/// </summary>
	private Matrix4x4 backMatrix;
		
	/// <summary>
	/// The kongregate.
	/// </summary>
	private Kongregate kongregate;

	/// <summary>
	/// Supplies the live score, read each in-game frame and whenever a score is stored.
	/// </summary>
	private Track track;
	/// <summary>
	/// elapsed counts seconds since game over; alpha is that time as a 0 to 1 fraction of
	/// apparitionTime and fades in the game-over overlay; picScale grows the game-over picture from
	/// a quarter to full size along with alpha.
	/// </summary>
	private float elapsed, alpha, picScale;
	private bool isPaused;		
	/// <summary>
	/// The score texts are rebuilt only when cacheScore or cacheBest differ from the live values,
	/// so OnGUI does not format numbers on every pass.
	/// </summary>
	private string strScore = "0";
	private string strBest = "0";
	private string strRemainingTime = "0.0";
	private bool isTrial;
	private bool isHacked;
	private int gameCount;
	private int bestScore;
	/// <summary>
	/// Seconds left on the wait screen, set to 15 by StartGame and counted down in Update.
	/// </summary>
	private float trialWait;
	private float hackWait;
	private int cacheScore;
	private int cacheBest;

	/// <summary>
	/// Seconds the game-over overlay takes to fade in fully; alpha is elapsed divided by this,
	/// clamped to 1.
	/// </summary>
	public float apparitionTime = 1.0f;

	/// <summary>
	/// Settings are read here, before Start, so the ManageMusic call in Start sees the saved music
	/// flag.
	/// </summary>
	private void Awake()
	{
		isTrial = false;
		isHacked = false;
		GameSettings.KeyOk = !isHacked;
		gameCount = 0;
		GameSettings.Read();
		ComputeBackgroundMatrix();
	}

	private void ComputeBackgroundMatrix()
	{	
		// Worked example: a 1200 by 800 window gives ratiow 2 and ratioh 1, so maxScale 2 enlarges
		// the 600 by 800 art to 1200 by 1600 around the window centre. This fills the width and
		// crops the top and bottom; taking the larger ratio keeps the whole window covered.
		float ratiow = Screen.width/600f;
		float ratioh = Screen.height/800f;
		float offsetx = Screen.width * 0.5f;
		float offsety = Screen.height * 0.5f;
		float maxScale = Mathf.Max (ratiow, ratioh);
		backMatrix = Matrix4x4.TRS(new Vector3(offsetx, offsety, 0),
		                           Quaternion.identity,
		                           new Vector3(maxScale, maxScale, 1));
	}

	/// <summary>
	/// Start needs trackObject and kongregateObject to carry Track and Kongregate components; the
	/// styles created here are filled with textures on each GUI pass.
	/// </summary>
	private void Start()
	{
		HighScores.Read();
		ManageMusic();
		backgroundStyle = new GUIStyle();
		backHelpStyle = new GUIStyle();
		blackStyle = new GUIStyle();
		liteStyle = new GUIStyle();
		topHUDStyle = new GUIStyle();
		texGameOverStyle = new GUIStyle();
		texPauseStyle = new GUIStyle();
		track = trackObject.GetComponent<Track>();
		kongregate = kongregateObject.GetComponent<Kongregate>();
		elapsed = 0.0f;
		alpha = 0.0f;
		picScale = 0.0f;
		hackWait = 0.0f;
		isPaused = false;
		bestScore = HighScores.GetBestScore();
	}

	private void ManageMusic()
	{
		// Both sources share one volume, so the music setting mutes or restores whichever track is
		// playing.
		float v = GameSettings.MusicOn ? 1.0f : 0.0f;
		ingameMusic.audio.volume = v;
		outgameMusic.audio.volume = v;
	}

	private void Pause()
	{
		// A timeScale of 0 freezes time-scaled motion and the player flag stops play; Resume
		// undoes both.
		Time.timeScale = 0;		
		playerObject.GetComponent<Player>().isPlaying = false;
	}

	private void Resume()
	{
		playerObject.GetComponent<Player>().isPlaying = true;
		Time.timeScale = 1;
	}

	private void Update()
	{
		hackWait += Time.deltaTime;

		// While isHacked is set, KeyOk is written again every 3 seconds, so any change to it
		// elsewhere lasts at most that long.
		if(isHacked && hackWait > 3.0f)
		{
			GameSettings.KeyOk = !isHacked;
			hackWait = 0.0f;
		}

		// In the editor the window can be resized at any time, so the matrix is rebuilt every
		// frame there; in a build it keeps the value from Awake.
		if(Application.isEditor)
		{
			ComputeBackgroundMatrix();
		}

		switch(screen)
		{
		case ScreenMenu.TrialWait:

			trialWait -= Time.deltaTime;
			
			// Reaching zero starts the game, which switches screen to InGame, so this branch stops
			// running from the next frame.
			if(trialWait <= 0.0f)
			{
				InternalStartGame();
			}
			
			// The {0:0} format rounds to whole seconds, so 14.6 shows as 15.
			strRemainingTime = String.Format("{0:0}", trialWait);		
			break;

		case ScreenMenu.InGame:

			// elapsed grows only after game over and is zero during play, so alpha stays 0 during
			// play and reaches 1 after apparitionTime seconds. With apparitionTime 1 and 0.5 s
			// elapsed, alpha 0.5 gives picScale 0.625.
			if(Player.isGameOver)
			{
				elapsed += Time.deltaTime;
			}
			else
			{
				elapsed = 0.0f;
			}
			
			int score = track.Score;
			alpha = Mathf.Clamp01(elapsed / apparitionTime);
			picScale = Mathf.Lerp(0.25f, 1.0f, alpha);				
			// Once the live score passes the stored best, the HUD best follows it during the
			// round.
			bestScore = Mathf.Max(bestScore, score);

			if(score != cacheScore)
			{
				strScore = score.ToString();
				cacheScore = score;
			}
			
			if(bestScore != cacheBest)
			{
				if(bestScore == score)
				{
					strBest = strScore;
				}
				else
				{
					strBest = bestScore.ToString();
				}

				cacheBest = bestScore;
			}			
			
			// Escape pauses only while the game-over overlay is hidden (alpha 0) and resumes when
			// already paused; Return restarts only while the overlay shows.
			if(alpha == 0.0f && !isPaused && Input.GetKeyDown(KeyCode.Escape))
			{
				Pause();
				isPaused = true;
			}
			else if(isPaused && Input.GetKeyDown(KeyCode.Escape))
			{
				Resume();
				isPaused = false;
			}
			
			if(alpha > 0.0f && Input.GetKeyDown(KeyCode.Return))
			{
				Restart();
			}

			// The Application.isPlaying check keeps edit-mode updates from starting audio.
			if(Application.isPlaying && !ingameMusic.audio.isPlaying)
			{
				outgameMusic.audio.Stop();
				ingameMusic.audio.Play();
			}
			break;			
		default:

			// Every screen other than InGame and TrialWait calls Pause on every frame, keeping
			// time frozen and the player stopped.
			Pause();

			if(Application.isPlaying && !outgameMusic.audio.isPlaying)
			{
				ingameMusic.audio.Stop();
				outgameMusic.audio.Play();
			}
			break;
		}		
	}

	/// <summary>
	/// Restart this instance.
	/// </summary>
	private void Restart()
	{
		// The finished round is recorded and saved before the next one starts.
		HighScores.PutHighScore(GameSettings.PlayerName, track.Score);
		SaveHighScores();
		StartGame();
	}

	/// <summary>
	/// Draws the GUI of the current screen.
	/// </summary>
	private void OnGUI()
	{
		// The menu skin is reset on every pass because several screens switch to ingameSkin
		// partway through.
		GUI.skin = skin;

		switch(screen)
		{
			case ScreenMenu.Main:				
				OnMainMenu();
				break;
			case ScreenMenu.Help:
				OnHelp();
				break;
			case ScreenMenu.Settings:				
				OnSettings();
				break;
			case ScreenMenu.HighScores:
				OnHighScores();
				break;
			case ScreenMenu.InGame:
				OnInGame();
				break;
			case ScreenMenu.ConfirmReset:
				OnConfirmReset();
				break;
			case ScreenMenu.More:
				OnMore();
				break;
			case ScreenMenu.TrialWait:
				OnTrialWait();
				break;
		}
	}

	/// <summary>
	/// Draws the background.
	/// </summary>
	private void DrawBackground(Texture2D texBackground)
	{
		// The rectangle is centred on the origin, so backMatrix's translation to the window centre
		// draws the 600 by 800 image centred and scaled.
		GUI.matrix = backMatrix;
		backgroundStyle.normal.background = texBackground;
		GUI.Label(new Rect(-300.0f, -400.0f, 600.0f, 800.0f), "", backgroundStyle);
	}

	/// <summary>
	/// Prepares the widgets matrix.
	/// </summary>
	private void PrepareWidgetsMatrix()
	{
		// Worked example: a 1200 by 800 window gives ratioh 1 and a 480-wide column, leaving 720
		// pixels, so the column starts at x 360. Widget coordinates are therefore in a 480 by 800
		// space.
		float ratioh = Screen.height/800f;
		float actualWidth = 480.0f * ratioh;
		float spaceToComplete = Screen.width - actualWidth;
		GUI.matrix = Matrix4x4.TRS(new Vector3(0.5f * spaceToComplete, 0, 0),
		                           Quaternion.identity,
		                           new Vector3(ratioh, ratioh, 1));
	}

	/// <summary>
	/// Draws the games logo.
	/// </summary>
	private void DrawWelnoTraIcon()
	{
		// The logo is drawn in raw screen pixels at the top left, tinted by colorLogo. GUI.color
		// is then restored to opaque white so later widgets are not tinted.
		GUI.matrix = Matrix4x4.identity;
		backHelpStyle.normal.background = backLogo;
		backHelpStyle.hover.background = backLogo;
		backHelpStyle.active.background = backLogo;
		GUI.color = colorLogo;
		GUI.Button(new Rect(20.0f, 10.0f, 150.0f, 65.0f), "", backHelpStyle);
		GUI.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	}

	private void DrawMainBackground()
	{
		DrawBackground(backMainMenu);

		// The texLite label is drawn over the menu background only in trial mode.
		if(isTrial)
		{
			liteStyle.normal.background = texLite;
			GUI.Label(new Rect(100.0f, 10.0f, 100.0f, 100), "", liteStyle);
		}
	}

	/// <summary>
	/// Draws the main menu.
	/// </summary>
	private void OnMainMenu()
	{
		DrawMainBackground();
		DrawWelnoTraIcon();
		PrepareWidgetsMatrix();

		if(GUI.Button(new Rect(32.0f, 510.0f, 200, 96), "Play"))
		{
			StartGame();
		}

		if(GUI.Button(new Rect(252.0f, 510, 200, 96), "Scores"))
		{
			screen = ScreenMenu.HighScores;
		}

		if(GUI.Button(new Rect(32.0f, 626.0f, 200, 96), texMore))
		{
			screen = ScreenMenu.More;
		}

		if(GUI.Button(new Rect(252.0f, 626, 200, 96), "Settings"))
		{
			screen = ScreenMenu.Settings;
		}
	}

	/// <summary>
	/// Draws the help.
	/// </summary>
	private void OnHelp()
	{
		GUI.matrix = backMatrix;
		backHelpStyle.normal.background = backHelp;
		backHelpStyle.hover.background = backHelp;
		backHelpStyle.active.background = backHelp;
		// The whole help image is one button, so a click anywhere on it returns to the main menu.
		if(GUI.Button(new Rect(-300.0f, -400.0f, 600.0f, 800.0f), "", backHelpStyle))
		{
			screen = ScreenMenu.Main;
		}
	}

	/// <summary>
	/// Draws the more screen.
	/// </summary>
	private void OnMore()
	{
		DrawBackground(backMore);
		PrepareWidgetsMatrix();

		if(GUI.Button(new Rect(142, 626, 200, 96), "Menu"))
		{
			screen = ScreenMenu.Main;
		}
	}

	/// <summary>
	/// Draws the high scores.
	/// </summary>
	private void OnHighScores()
	{
		GUI.matrix = backMatrix;
		backHelpStyle.normal.background = backHighScores;
		backHelpStyle.hover.background = backHighScores;
		backHelpStyle.active.background = backHighScores;
		if(GUI.Button(new Rect(-300.0f, -400.0f, 600.0f, 800.0f), "", backHelpStyle))
		{
			screen = ScreenMenu.Main;
		}

		PrepareWidgetsMatrix();
		float y = 117;

		// Each name and score pair takes one row, 66 units below the previous one and starting at
		// y 117; the row count follows the length of HighScores.highScore.
		for(int i = 0 ; i < HighScores.highScore.Length ; i++)
		{
			GUI.Label(new Rect(100, y, 200.0f, 55.0f), HighScores.highScore[i].Key, "highscorename");
			GUI.Label(new Rect(300, y, 100.0f, 55.0f), HighScores.highScore[i].Value.ToString(), "highscorevalue");
			y += 66;
		}		
	}

	/// <summary>
	/// Draws the settings.
	/// </summary>
	private void OnSettings()
	{
		DrawMainBackground();
		DrawWelnoTraIcon();
		PrepareWidgetsMatrix();		
		bool is_sound_on = GameSettings.SoundOn;
		bool is_music_on = GameSettings.MusicOn;
		// The toggles write straight into GameSettings on every pass, while each label shows the
		// state read before the click.
		GameSettings.SoundOn = GUI.Toggle(new Rect(32, 510, 200, 96), is_sound_on, is_sound_on ? "Sounds On" : "Sounds Off");
		GameSettings.MusicOn = GUI.Toggle(new Rect(252, 510, 200, 96), is_music_on, is_music_on ? "Music On" : "Music Off");

		if(GUI.Button(new Rect(252, 626, 200, 96), "Menu"))
		{
			GameSettings.Write();
			screen = ScreenMenu.Main;
		}

		if(GUI.Button(new Rect(32, 626, 200, 96), "Reset Scores"))
		{
			screen = ScreenMenu.ConfirmReset;
		}

		// This runs on every pass, so a music toggle reaches the audio sources at once.
		ManageMusic();
	}

	private void SaveHighScores()
	{
		HighScores.Write();
		int lbScore = HighScores.GetBestLegitScore();

		// Only a best legit score of at least 1 is submitted as the Score stat.
		if(lbScore >= 1)
		{
			kongregate.SubmitStat("Score", lbScore);
		}
	}

	/// <summary>
	/// Starts the game.
	/// </summary>
	private void StartGame()
	{
		// In trial or hacked mode, the first game starts at once and every later game goes through
		// the 15-second wait screen: gameCount 1 starts directly, while 2 and above wait.
		if(isTrial || isHacked)
		{
			gameCount++;
			
			if(gameCount >= 2)
			{
				screen = ScreenMenu.TrialWait;
				trialWait = 15.0f;
			}
			else
			{
				InternalStartGame();
			}
		}
		else
		{
			InternalStartGame();
		}
	}

	/// <summary>
	/// Starts the game.
	/// </summary>
	private void InternalStartGame()
	{
		// The default name Player is replaced by the signed-in user name once the API has loaded;
		// any other name is kept.
		if(GameSettings.PlayerName == "Player" && kongregate.isLoaded)
		{
			GameSettings.PlayerName = kongregate.userName;
		}
		
		// Clearing isPaused and alpha hides the pause and game-over overlays. The InGame screen
		// also stops Update's per-frame Pause.
		isPaused = false;
		alpha = 0.0f;
		screen = ScreenMenu.InGame;						
		// BroadcastMessage reaches every script on these objects and their children that defines
		// StartGame.
		playerObject.BroadcastMessage("StartGame");
		wheelObject.BroadcastMessage("StartGame");		
		Resume();					
		// The best score is reloaded from storage, dropping any in-round best that was not saved.
		bestScore = HighScores.GetBestScore();
		System.GC.Collect();
	}

	/// <summary>
	/// Draws the reset confirmation.
	/// </summary>
	private void OnConfirmReset()
	{
		DrawMainBackground();
		DrawWelnoTraIcon();
	
		GUI.matrix = Matrix4x4.identity;
		// A full-window label in the skin's background style dims the menu. ingameSkin is used
		// only for the centred question, and the menu skin is restored before the buttons are
		// drawn.
		GUI.Label(new Rect(0, 0, Screen.width, Screen.height), "", "background");
		PrepareWidgetsMatrix();
		GUI.skin = ingameSkin;
		GUI.Label(new Rect(0, 0, 480, 650),	"Reset highscores?", "centered");
		GUI.skin = skin;

		if(GUI.Button(new Rect(32, 510, 200, 96), "OK"))
		{
			// The table is reset and written together so that the cleared scores persist.
			HighScores.Reset();
			HighScores.Write();
			screen = ScreenMenu.Settings;
		}

		if(GUI.Button(new Rect(252, 510, 200, 96), "Cancel"))
		{
			screen = ScreenMenu.Settings;
		}
	}

	/// <summary>
	/// Draws the in game screen.
	/// </summary>
	private void OnInGame()
	{
		bool pauseRequested = false;
		blackStyle.normal.background = texBlack;		
		topHUDStyle.normal.background = topHUD;
		texGameOverStyle.normal.background = texGameOver;
		GUI.skin = ingameSkin;

		// The HUD is scaled so that 480 units span the window width, unlike the menu column, which
		// scales by height.
		float ratiow = Screen.width/480f;
		float offsetx = 0;
		float offsety = 0;

		GUI.matrix = Matrix4x4.TRS(new Vector3(offsetx, offsety, 0),
		                           Quaternion.identity,
		                           new Vector3(ratiow, ratiow, 1));
		
		GUI.Label(new Rect(0.0f, 0.0f, 480.0f, 30.0f), "", topHUDStyle);		
		texPauseStyle.normal.background = texPause;
		texPauseStyle.hover.background = texPause;
		texPauseStyle.active.background = texPause;

		GUI.Label(new Rect(110.0f, 0, 100.0f, 30), strScore);
		GUI.Label(new Rect(300.0f, 0, 100.0f, 30), strBest);
		
		// The game-over panel appears as soon as alpha leaves zero and fades in with it; its
		// widgets use the same height-scaled column as the menus.
		if(alpha > 0.0f)
		{
			GUI.matrix = Matrix4x4.identity;
			GUI.color = new Color(1.0f, 1.0f, 1.0f, alpha);
			GUI.Label(new Rect(0, 0, Screen.width, Screen.height), "", "background");
			GUI.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);	
			float realRatioh = Screen.height/800f;
			float realWidth = 480.0f * realRatioh;
			float realSpaceToComplete = Screen.width - realWidth;
			GUI.matrix = Matrix4x4.TRS(new Vector3(0.5f * realSpaceToComplete, 0, 0),
			                           Quaternion.identity,
			                           new Vector3(realRatioh, realRatioh, 1));
			GUI.Label(new Rect(50.0f, 405, 200, 30), "Your name :");
			GUI.Label(new Rect(50.0f, 470, 200, 30), "Your score :");
			GUI.Label(new Rect(50.0f, 535, 200, 30), "Best score :");
			GameSettings.PlayerName = GUI.TextField(new Rect(250.0f, 390, 200, 60), GameSettings.PlayerName);

			// A name typed past 16 characters is cut back to 16 on the same pass.
			if(GameSettings.PlayerName.Length > 16)
			{
				GameSettings.PlayerName = GameSettings.PlayerName.Substring(0, 16);
			}

			GUI.Label(new Rect(250.0f, 470, 200, 30), track.Score.ToString());
			GUI.Label(new Rect(250.0f, 535, 200, 30), bestScore.ToString());

			if(GUI.Button(new Rect(32, 616.0f, 200, 96), "Restart"))
			{
				Restart();
			}

			if(GUI.Button(new Rect(252, 616.0f, 200, 96), "Menu"))
			{
				// Leaving for the menu stores and saves the score as Restart does, but without
				// starting a round.
				HighScores.PutHighScore(GameSettings.PlayerName, track.Score);			
				SaveHighScores();
				screen = ScreenMenu.Main;
			}

			// The game-over picture is 480 by 282 at full size, centred on (240, 250) and scaled
			// by picScale; at 0.625 it is 300 by about 176.
			float h = 250.0f;
			float w = 240.0f;
			float H = picScale * 282;
			float W = picScale * 480;			

			GUI.Label(new Rect(w - 0.5f * W,
			                   h - 0.5f * H,
			                   W,
			                   H), "", texGameOverStyle);
		}
		else if(isPaused)
		{
			// The pause panel shows only when the game-over overlay does not. Exit leaves time
			// frozen, because the menu screens keep calling Pause.
			GUI.matrix = Matrix4x4.identity;
			GUI.Label(new Rect(0, 0, Screen.width, Screen.height), "", "background");
			float realRatioh = Screen.height/800f;
			float realWidth = 480.0f * realRatioh;
			float realSpaceToComplete = Screen.width - realWidth;
			GUI.matrix = Matrix4x4.TRS(new Vector3(0.5f * realSpaceToComplete, 0, 0),
			                           Quaternion.identity,
			                           new Vector3(realRatioh, realRatioh, 1));
			GUI.Label(new Rect(0, 0, 480, 650),	"Game Paused", "centered");

			if(GUI.Button(new Rect(32, 616, 200, 96), "Resume"))
			{
				Resume();
				isPaused = false;
			}
			
			if(GUI.Button(new Rect(252, 616, 200, 96), "Exit"))
			{
				isPaused = false;
				screen = ScreenMenu.Main;
			}
		}

		if(pauseRequested)
		{
			Pause();
			isPaused = true;
		}
	}

	/// <summary>
	/// Draws the trial wait.
	/// </summary>
	private void OnTrialWait()
	{
		// The countdown text comes from strRemainingTime, which is set in Update; the layout uses
		// the same height-scaled column as the menus.
		float ratioh = Screen.height/800f;
		GUI.matrix = Matrix4x4.identity;
		GUI.Label(new Rect(0, 0, Screen.width, Screen.height), "", "background");
		float realWidth = 480.0f * ratioh;
		float realSpaceToComplete = Screen.width - realWidth;
		GUI.matrix = Matrix4x4.TRS(new Vector3(0.5f * realSpaceToComplete, 0, 0),
		                           Quaternion.identity,
		                           new Vector3(ratioh, ratioh, 1));

		if(GUI.Button(new Rect(144, 616, 200, 96), "Buy"))
		{
		}

		GUI.skin = ingameSkin;
		GUI.Label(new Rect(0, 200, 480, 40),	"Game will start in", "centered");
		GUI.Label(new Rect(0, 240, 480, 40),	strRemainingTime, "centered");
		GUI.Label(new Rect(0, 400, 480, 30), "Tired of waiting?", "centered");
		GUI.Label(new Rect(0, 450, 480, 30), "Upgrade to full version NOW!", "centered");
	}

	/// <summary>
	/// Raises the application pause event.
	/// </summary>
	private void OnApplicationPause()
	{
		// The game pauses only mid-round; once the game-over overlay shows (alpha above zero), the
		// state is left as it is.
		if(screen == ScreenMenu.InGame && alpha <= 0.0f)
		{
			Pause();
			isPaused = true;
		}
	}

	/// <summary>
	/// Raises the application quit event.
	/// </summary>
	private void OnApplicationQuit()
	{
		// A round that ended with the game-over panel showing has its score stored before exit;
		// settings are written in every case.
		if(screen == ScreenMenu.InGame && alpha > 0.0f)
		{
			HighScores.PutHighScore(GameSettings.PlayerName, track.Score);			
			SaveHighScores();
		}

		GameSettings.Write();
	}
}
