using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the scene as the start program does, on a preferences file of the tests' own, and feeds it commands.
/// </summary>
public static class Game
{
	public static readonly string Prefs = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId + ".txt");
	public static StringWriter Output;

	/// <summary>
	/// A fresh program: the static settings and scores as a new process has them, then the scene.
	/// </summary>
	public static void Start(bool keepPrefs = false)
	{
		if (!keepPrefs)
		{
			File.Delete(Prefs);
		}
		PlayerPrefs.Load(Prefs);
		GameSettings.MusicOn = GameSettings.SoundOn = true;
		GameSettings.PlayerName = GameSettings.DefaultPlayerName;
		HighScores.Reset();
		UnityEngine.Random.seed = 7;
		Output = new StringWriter();
		Engine.output = Output;
		Scene.Build();
	}

	/// <summary>
	/// Runs the commands; returns what the last one printed.
	/// </summary>
	public static string Do(params string[] lines)
	{
		string shown = null;
		foreach (string line in lines)
		{
			shown = Program.Run(line);
		}
		return shown;
	}

	/// <summary>
	/// Starts a run from the help screen.
	/// </summary>
	public static string Play(int frames = 1) => Do("frames 1", "click backHelp", "click Play", "frames " + frames);

	/// <summary>
	/// Lets frames run until the game-over overlay is fully shown.
	/// </summary>
	public static string RunToGameOver()
	{
		for (int i = 0; i < 3000 && !Player.isGameOver; i++)
		{
			Do("frames 1");
		}
		Assert.True(Player.isGameOver);
		return Do("frames 60");
	}

	public static Track Track => Find<Track>("Track");
	public static TrackGenerator Generator => Find<TrackGenerator>("Track");

	public static T Find<T>(string name) where T : Component => GameObject.Find(name).GetComponent<T>();

	public static T Get<T>(object target, string field) => (T)Field(target, field).GetValue(target);

	public static void Set(object target, string field, object value) => Field(target, field).SetValue(target, value);

	public static object Call(object target, string method, params object[] args) =>
		target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target, args);

	private static FieldInfo Field(object target, string field) =>
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
}
