using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

// Base of the tests that run the program from its start: the host loads the start view and a player plays through
// its typed commands, against the game server stand-in (its own process, on a free port, stopped by closing its
// standard input). Each start runs in an application domain of its own, as each start of the program is a
// process of its own; what it prints on standard output (the screen, the phone's and the browser's prints) is
// what Play returns. What the server tells on its standard error is ServerLog.
public abstract class HostTest : IDisposable
{
	readonly string m_Data = Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N"));
	readonly Process m_Server;
	readonly string m_Url;
	readonly StringBuilder m_ServerLog = new StringBuilder();

	protected HostTest() : this(null)
	{
	}

	// A server with the files of a folder of its data (stubs/GameServer/data/NAME) laid over its data.
	protected HostTest(string serverData)
	{
		TcpListener free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		int port = ((IPEndPoint)free.LocalEndpoint).Port;
		free.Stop();
		string bin = AppDomain.CurrentDomain.BaseDirectory;
		string server = Path.Combine(bin, "GameServer.exe");
		string arguments = port + " \"" + Path.Combine(bin, "Resources/Settings/Network.json") + "\"";
		if (serverData != null) arguments += " \"" + Path.Combine(bin, "data/" + serverData) + "\"";
		bool mono = Type.GetType("Mono.Runtime") != null;
		m_Server = Process.Start(new ProcessStartInfo(mono ? "mono" : server, mono ? "\"" + server + "\" " + arguments : arguments) {
			UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true });
		m_Server.ErrorDataReceived += (sender, e) => { lock (m_ServerLog) m_ServerLog.AppendLine(e.Data); };
		m_Server.BeginErrorReadLine();
		m_Server.StandardOutput.ReadLine();
		m_Url = "http://127.0.0.1:" + port;
	}

	// The game's data folder (its saved settings, the phone's answer file Phone.json).
	protected string DataFolder { get { return m_Data; } }

	// Writes the phone's answer file (Phone.json) into the data folder.
	protected void Phone(string json)
	{
		Directory.CreateDirectory(m_Data);
		File.WriteAllText(Path.Combine(m_Data, "Phone.json"), json);
	}

	// What the server has told on its standard error so far.
	protected string ServerLog { get { lock (m_ServerLog) return m_ServerLog.ToString(); } }

	// That the server has told this on its standard error; its lines are read as they come, so they are waited for
	// (5 seconds at the most).
	protected void AssertServerTold(string text)
	{
		for (int i = 0; i < 50 && !ServerLog.Contains(text); i++) Thread.Sleep(100);
		Assert.Contains(text, ServerLog);
	}

	public void Dispose()
	{
		m_Server.StandardInput.Close();
		m_Server.WaitForExit(10000);
		if (Directory.Exists(m_Data)) Directory.Delete(m_Data, true);
	}

	// One start of the host in its own domain: the typed commands, and what they printed.
	public class Start : MarshalByRefObject
	{
		public virtual string Play(string server, string data, string token, string[] commands)
		{
			StringWriter output = new StringWriter();
			Console.SetOut(output);
			Host host = new Host(server, data, output);
			if (token != null)
			{
				UnityEngine.PlayerPrefs.SetString("token", token);
				UnityEngine.PlayerPrefs.Save();
			}
			host.Start();
			host.Run(new StringReader(string.Join("\n", commands)), true);
			return output.ToString();
		}
	}

	protected string Play(string token, params string[] commands)
	{
		return Play<Start>(token, commands);
	}

	// The runner's own domain makes the starts' domains through the first one, by remoting, and in Mono two made or
	// unloaded at once can throw: so they are made and unloaded one at a time, and played side by side.
	static readonly object s_Domains = new object();

	// A start played by a Start of the test's own (a player who reads the screen before each move).
	protected string Play<T>(string token, params string[] commands) where T : Start
	{
		AppDomain domain;
		lock (s_Domains) domain = AppDomain.CreateDomain("start", null, AppDomain.CurrentDomain.BaseDirectory, null, false);
		try
		{
			Start start = (Start)domain.CreateInstanceAndUnwrap(typeof(T).Assembly.FullName, typeof(T).FullName);
			return start.Play(m_Url, m_Data, token, commands);
		}
		finally
		{
			lock (s_Domains) AppDomain.Unload(domain);
		}
	}

	// What the last "screen" printed.
	protected static string LastScreen(string output)
	{
		int at = output.LastIndexOf("> screen", StringComparison.Ordinal);
		return output.Substring(at);
	}

	// What each "screen" printed, in order.
	protected static string[] Screens(string output)
	{
		string[] parts = output.Split(new[] { "> screen" }, StringSplitOptions.None);
		string[] screens = new string[parts.Length - 1];
		Array.Copy(parts, 1, screens, 0, screens.Length);
		return screens;
	}

	// A registered player's commands from the title to the world map: the account offer, the login bonus and the
	// news closed.
	protected static readonly string[] ToTheWorldMap = {
		"wait 4", "tap Close", "wait 1", "tap Next", "wait 4", "tap Screen", "wait 1", "tap OK", "wait 1", "tap Close", "wait 4" };

	// Plays a registered player's commands from the world map on.
	protected string PlayFromTheWorldMap(params string[] commands)
	{
		string[] all = new string[ToTheWorldMap.Length + commands.Length];
		ToTheWorldMap.CopyTo(all, 0);
		commands.CopyTo(all, ToTheWorldMap.Length);
		return Play("player-token", all);
	}
}
