using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

// The start: the host loads the start view and a player plays through its typed commands, against the game
// server stand-in (its own process, on a free port, stopped by closing its standard input). Each start runs in
// an application domain of its own, as each start of the program is a process of its own.
public class StartTests : IDisposable
{
	readonly string m_Data = Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N"));
	readonly Process m_Server;
	readonly string m_Url;

	public StartTests()
	{
		TcpListener free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		int port = ((IPEndPoint)free.LocalEndpoint).Port;
		free.Stop();
		string bin = AppDomain.CurrentDomain.BaseDirectory;
		string server = Path.Combine(bin, "GameServer.exe");
		string arguments = port + " \"" + Path.Combine(bin, "Resources/Settings/Network.json") + "\"";
		bool mono = Type.GetType("Mono.Runtime") != null;
		m_Server = Process.Start(new ProcessStartInfo(mono ? "mono" : server, mono ? "\"" + server + "\" " + arguments : arguments) {
			UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
		m_Server.StandardOutput.ReadLine();
		m_Url = "http://127.0.0.1:" + port;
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
		public string Play(string server, string data, string token, string[] commands)
		{
			StringWriter output = new StringWriter();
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

	string Play(string token, params string[] commands)
	{
		AppDomain domain = AppDomain.CreateDomain("start", null, AppDomain.CurrentDomain.BaseDirectory, null, false);
		try
		{
			Start start = (Start)domain.CreateInstanceAndUnwrap(typeof(Start).Assembly.FullName, typeof(Start).FullName);
			return start.Play(m_Url, m_Data, token, commands);
		}
		finally
		{
			AppDomain.Unload(domain);
		}
	}

	// What the last "screen" printed.
	static string LastScreen(string output)
	{
		int at = output.LastIndexOf("> screen", StringComparison.Ordinal);
		return output.Substring(at);
	}

	[Fact]
	public void NewPlayerGoesThroughThePrologueToTheWorldMapWithTheNameTyped()
	{
		string output = Play(null,
			"wait 3", "tap Next", "wait 4",
			"tap OK", "wait 1", "tap OK", "wait 2",
			"tap Talk", "wait 1",
			"tap Decide", "wait 1", "screen", "tap OK", "wait 1",
			"tap Name", "type Alice", "tap Decide", "wait 1",
			"tap Check", "tap Decide", "wait 1",
			"tap BG", "wait 1", "tap Decide", "wait 1", "tap Yes", "wait 3",
			"screen", "quit");

		Assert.Contains("Text \"TUTORIAL_NAME_ERROR\"", output);
		string world = LastScreen(output);
		Assert.Contains("WorldMenu(Clone)", world);
		Assert.Contains("Name \"Alice\"", world);
		Assert.DoesNotContain("PrologueMain", world);
	}

	[Fact]
	public void RegisteredPlayerIsLoggedInAtTheTitleAndGoesToTheWorldMap()
	{
		string output = Play("player-token",
			"wait 4", "screen", "tap Close", "wait 1",
			"tap Next", "wait 4", "tap Screen", "wait 1", "tap OK", "wait 1",
			"tap Close", "wait 4",
			"screen", "quit");

		Assert.Contains("AdvancedInfo0002(Clone)", output);
		string world = LastScreen(output);
		Assert.Contains("WorldMenu(Clone)", world);
		Assert.Contains("TopMenu(Clone)", world);
		Assert.DoesNotContain("PrologueMain", output);
	}
}
