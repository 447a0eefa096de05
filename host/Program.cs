// The start: plays the engine's part for the game, as Unity did, and no more (see README, "Start").
//
//   Host.exe [--data DIR] SERVER_URL [COMMANDS_FILE]
//
// It sets the engine stand-in's folders (Resources beside the program; the data folder DIR, default Data
// beside the program, where the saved settings are kept), points the game at the game server
// (Game.SaveData HOST_URL and IMAGE_HOST_URL = SERVER_URL), loads the start view (the scene: GameManager
// and the other scene objects) and runs frames. Then it reads typed commands, one a line, from the file or
// from standard input:
//   tap NAME       a touch on the active object of that name, or that shows that text or sprite ("Parent/Child"
//                  tells them apart), or a click on the OnGUI control with that label
//   drag FROM TO   a long press on the object FROM that moves onto the object TO and lifts there
//   touch X Y [SECONDS]
//                  a touch at the point (X, Y) of the screen, in pixels from its bottom-left corner, held
//                  still for SECONDS (default: a tap)
//   page MESSAGE   the open web page sends the game that message (as its script would)
//   type TEXT      types the text into the on-screen keyboard and confirms it
//   back           the back key
//   wait SECONDS   runs the game for that long
//   seed NUMBER    starts the engine's random numbers from NUMBER, so what the game draws at random from then on
//                  (the order of the quizzes, the places of the answers, the damage) is the same at each run
//   screen         prints what the screen shows
//   quit           ends the game (OnApplicationPause, OnApplicationFocus, then OnApplicationQuit)
// The end of the input is a quit too; the commands of a file are echoed ("> tap Next"). What the engine logs
// (the exceptions that scripts throw, the engine's messages) goes to standard error, the screen to standard
// output.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public class Host
{
	// The start view: the scene that Unity loaded first.
	public const string StartView = "Scenes/Main";

	// How long a tap, a typed text or the back key runs the game: the touch begins in one frame and ends in
	// the next, and what it starts (a fade, a dialog opening) is seen after that.
	const float CommandTime = 0.1f;

	readonly string m_Server;
	readonly TextWriter m_Out;

	public Host(string server, string dataPath, TextWriter output)
	{
		m_Server = server.TrimEnd('/');
		m_Out = output;
		EngineHost.ResourcesPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");
		EngineHost.DataPath = dataPath;
	}

	// Points the game at the server, loads the start view and runs its first frame.
	public void Start()
	{
		Game.SaveData.SetString(Game.SaveData.Key.HOST_URL, m_Server);
		Game.SaveData.SetString(Game.SaveData.Key.IMAGE_HOST_URL, m_Server);
		Game.SaveData.Save();
		UnityEngine.Object.Instantiate(Resources.Load(StartView));
		EngineLoop.Step();
	}

	// Runs one command; false once the game has ended.
	public bool Command(string line)
	{
		line = line.Trim();
		if (line.Length == 0) return true;
		int space = line.IndexOf(' ');
		string verb = space < 0 ? line : line.Substring(0, space);
		string rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
		switch (verb)
		{
		case "tap":
			if (!EngineHost.Tap(rest)) m_Out.WriteLine("nothing to tap: " + rest);
			EngineLoop.Run(CommandTime);
			break;
		case "drag":
			string[] ends = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (ends.Length != 2 || !EngineHost.Drag(ends[0], ends[1])) m_Out.WriteLine("nothing to drag: " + rest);
			EngineLoop.Run(EngineHost.HoldTime + CommandTime);
			break;
		case "touch":
			string[] point = rest.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			float x, y, hold = 0f;
			if (point.Length < 2 || point.Length > 3 || !float.TryParse(point[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
				|| !float.TryParse(point[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y)
				|| (point.Length == 3 && !float.TryParse(point[2], NumberStyles.Float, CultureInfo.InvariantCulture, out hold)))
			{
				m_Out.WriteLine("touch X Y [SECONDS]");
				break;
			}
			EngineHost.Touch(x, y, hold);
			EngineLoop.Run(CommandTime + hold);
			break;
		case "page":
			if (!WebViewObject.SendPageMessage(rest)) m_Out.WriteLine("no web page open");
			EngineLoop.Run(CommandTime);
			break;
		case "type":
			if (!EngineHost.Type(rest)) m_Out.WriteLine("no keyboard open");
			EngineLoop.Run(CommandTime);
			break;
		case "back":
			EngineHost.Back();
			EngineLoop.Run(CommandTime);
			break;
		case "wait":
			float seconds;
			if (float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) EngineLoop.Run(seconds);
			else m_Out.WriteLine("wait SECONDS");
			break;
		case "seed":
			int seed;
			if (int.TryParse(rest, NumberStyles.Integer, CultureInfo.InvariantCulture, out seed)) UnityEngine.Random.seed = seed;
			else m_Out.WriteLine("seed NUMBER");
			break;
		case "screen":
			m_Out.Write(EngineHost.ScreenText());
			m_Out.WriteLine("--");
			break;
		case "quit":
			Quit();
			return false;
		default:
			m_Out.WriteLine("commands: tap NAME, drag FROM TO, touch X Y [SECONDS], page MESSAGE, type TEXT, back, wait SECONDS, seed NUMBER, screen, quit");
			break;
		}
		m_Out.Flush();
		return true;
	}

	// Runs the commands of the input to its end or to quit; echo prints each command before what it shows.
	public void Run(TextReader input, bool echo)
	{
		string line;
		while ((line = input.ReadLine()) != null)
		{
			if (echo && line.Trim().Length > 0) m_Out.WriteLine("> " + line.Trim());
			if (!Command(line)) return;
		}
		Quit();
	}

	public void Quit()
	{
		EngineLoop.Quit();
		PlayerPrefs.Save();
	}

	static int Main(string[] args)
	{
		string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
		int at = 0;
		if (args.Length >= 2 && args[0] == "--data")
		{
			data = Path.GetFullPath(args[1]);
			at = 2;
		}
		if (args.Length - at < 1 || args.Length - at > 2)
		{
			Console.Error.WriteLine("usage: Host.exe [--data DIR] SERVER_URL [COMMANDS_FILE]");
			return 2;
		}
		Host host = new Host(args[at], data, Console.Out);
		host.Start();
		if (args.Length - at == 2)
		{
			using (TextReader commands = File.OpenText(args[at + 1])) host.Run(commands, true);
		}
		else
		{
			host.Run(Console.In, false);
		}
		return 0;
	}
}
