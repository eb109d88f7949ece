/*
 * Reads commands from standard input, one a line, feeds them to the engine's input state and frame
 * loop, and prints what the GUI drew. Main builds the scene before the first line. Each line goes
 * to Run, and an exception from it is printed as an error line without ending the loop. End of
 * input or quit ends the loop, and then OnApplicationQuit goes to every behaviour in play.
 */
using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The start program: builds the scene, then runs the engine's frame loop on commands typed one a line.
/// </summary>
public static class Program
{
	private const string Usage = "commands: frames N | click TEXT | type TEXT | key NAME | hold NAME | release NAME | axis NAME VALUE | touch N | send OBJECT METHOD TEXT | pause | quit";

	public static void Main()
	{
		Scene.Build();
		string line;
		while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
		{
			try
			{
				string shown = Run(line);
				if (shown != null)
				{
					Console.WriteLine(shown);
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("error: " + e.Message);
			}
		}
		Engine.SendToAll("OnApplicationQuit");
	}

	/// <summary>
	/// Carries out one command; after one that ran frames, returns what the last frame's OnGUI drew.
	/// </summary>
	public static string Run(string line)
	{
		// Splitting at the first space only keeps the rest whole, so typed text and message
		// arguments can hold spaces.
		string[] words = line.Trim().Split(' ', 2);
		string rest = words.Length > 1 ? words[1].Trim() : "";
		switch (words[0])
		{
			case "frames":
				for (int n = int.Parse(rest); n > 0; n--)
				{
					Engine.Frame();
				}
				break;
			case "click":
				GUI.click = rest;
				Engine.Frame();
				break;
			case "type":
				GUI.typed = rest;
				Engine.Frame();
				break;
			case "key":
				// A key press lasts one frame, because Engine.Frame clears keysDown after OnGUI.
				Input.keysDown.Add(Enum.Parse<KeyCode>(rest));
				Engine.Frame();
				break;
			// These four only change input state, which the next frame reads, so they print
			// nothing.
			case "hold":
				Input.buttons.Add(rest);
				return null;
			case "release":
				Input.buttons.Remove(rest);
				return null;
			case "axis":
				string[] axis = rest.Split(' ');
				Input.axes[axis[0]] = float.Parse(axis[1], CultureInfo.InvariantCulture);
				return null;
			case "touch":
				Input.touchCount = int.Parse(rest);
				return null;
			case "send":
				string[] message = rest.Split(' ', 3);
				GameObject target = GameObject.Find(message[0]);
				if (target == null)
				{
					return "no object named " + message[0];
				}
				target.SendMessage(message[1], message.Length > 2 ? message[2] : "");
				return null;
			case "pause":
				Engine.SendToAll("OnApplicationPause", true);
				return null;
			case "":
				return null;
			default:
				return Usage;
		}
		// After frames 0 no pass ran, so this is still the previous frame's record.
		return string.Join("  ", GUI.drawn);
	}
}
