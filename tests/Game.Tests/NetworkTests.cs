/*
 * Each test points AbstractNetworkAction.HOST at a free loopback port and sets a fresh data path.
 * Either Answer starts an in-process HttpListener on that port, or the last test starts the
 * GameServer process on it. The manager's request coroutines run on m_Runner, and RunUntil steps
 * the engine loop until the delegate has fired. Answer has to be called before the request is
 * made, because it is what starts listening. Dispose puts back HOST and the data path, stops the
 * listener and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

// The network layer as NetworkRequestManager drives it: a request posts t, ver and its JSON encrypted under the
// stored key; the reply, decrypted the same way, reaches the manager's delegate with its result code; a reply
// that fails becomes the status code ExceptionHandler gives it; an image comes from the image host once and from
// the image cache after. Each test has a data folder of its own, so PlayerPrefs start empty.
[Collection("Engine")]
public class NetworkTests : IDisposable
{
	// NetworkRequestManager runs its requests as coroutines of the MonoBehaviour it keeps.
	class Runner : MonoBehaviour { }

	/// <summary>
	/// SimpleHash's cipher methods are looked up by reflection and invoked statically through
	/// Cipher as (key, iv, text).
	/// </summary>
	static readonly MethodInfo Encrypt = typeof(AbstractNetworkAction).Assembly.GetType("SimpleHash").GetMethod("EncryptRJ256");
	static readonly MethodInfo Decrypt = typeof(AbstractNetworkAction).Assembly.GetType("SimpleHash").GetMethod("DecryptRJ256");
	static readonly string SettingsFile = Path.Combine(EngineHost.ResourcesPath, "Settings/Network.json");
	/// <summary>
	/// The failing-reply theory encrypts its replies under this key, since PlayerPrefs hold no
	/// nHash in a fresh data folder.
	/// </summary>
	static readonly string DefaultKey = new JSONObject(File.ReadAllText(SettingsFile)).GetString("key", null);
	static readonly string Iv = new JSONObject(File.ReadAllText(SettingsFile)).GetString("iv", null);

	readonly string m_Data = Path.Combine(Path.GetTempPath(), "network-" + Guid.NewGuid().ToString("N"));
	/// <summary>
	/// The data path and HOST in effect before the test are kept here so Dispose can restore them.
	/// </summary>
	readonly string m_OldData = EngineHost.DataPath;
	readonly string m_OldHost = AbstractNetworkAction.HOST;
	readonly Runner m_Runner;
	readonly int m_Port = FreePort();
	readonly HttpListener m_Listener = new HttpListener();
	/// <summary>
	/// The listener thread raises this count once per request; the image test expects 1 after two
	/// runs.
	/// </summary>
	int m_Hits;

	public NetworkTests()
	{
		Directory.CreateDirectory(m_Data);
		EngineHost.DataPath = m_Data;
		m_Runner = new GameObject("NetworkRunner").AddComponent<Runner>();
		// The instance is created first, then its static gameObject is replaced with this test's
		// runner, so every request coroutine runs on an object Dispose destroys.
		NetworkRequestManager.GetInstance();
		NetworkRequestManager.gameObject = m_Runner;
		AbstractNetworkAction.HOST = "http://127.0.0.1:" + m_Port;
	}

	public void Dispose()
	{
		AbstractNetworkAction.HOST = m_OldHost;
		// Closing makes the blocked GetContext throw, which ends the answer thread through its
		// catch.
		m_Listener.Close();
		UnityEngine.Object.Destroy(m_Runner.gameObject);
		// One step lets the Destroy take effect before the next test builds its own runner.
		EngineLoop.Step();
		EngineHost.DataPath = m_OldData;
		Directory.Delete(m_Data, true);
	}

	static int FreePort()
	{
		// Binding to port 0 makes the system pick a free port, which is read back and released.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return port;
	}

	static string Cipher(MethodInfo method, string key, string text)
	{
		return (string)method.Invoke(null, new object[] { key, Iv, text });
	}

	static void RunUntil(Func<bool> done)
	{
		// The loop gives up after 300 frames, and the assert then fails the test instead of
		// hanging.
		for (int i = 0; i < 300 && !done(); i++)
			EngineLoop.Step();
		Assert.True(done());
	}

	// Answers every request on the test's port with the status and body given; keeps the form last posted.
	Dictionary<string, string> Answer(int status, byte[] body)
	{
		Dictionary<string, string> form = new Dictionary<string, string>();
		// HttpListener prefixes must end with a slash, so "/" is appended to the host.
		m_Listener.Prefixes.Add(AbstractNetworkAction.HOST + "/");
		m_Listener.Start();
		new Thread(() => {
			while (true) {
				HttpListenerContext context;
				try {
					context = m_Listener.GetContext();
				} catch (Exception) {
					return;
				}
				Interlocked.Increment(ref m_Hits);
				string posted = new StreamReader(context.Request.InputStream).ReadToEnd();
				// The test thread reads the form under the same lock, after its delegate fired.
				lock (form) {
					// Each pair is split at its first '=', and a later post overwrites earlier
					// keys. For example, "t=the-token&ver=1.5.5" gives form["t"] = "the-token".
					foreach (string pair in posted.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)) {
						int eq = pair.IndexOf('=');
						form[WebUtility.UrlDecode(pair.Substring(0, eq))] = WebUtility.UrlDecode(pair.Substring(eq + 1));
					}
				}
				context.Response.StatusCode = status;
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			}
		}) { IsBackground = true }.Start();
		return form;
	}

	Dictionary<string, string> Answer(int status, string body)
	{
		return Answer(status, Encoding.UTF8.GetBytes(body));
	}

	[Fact]
	public void ARequestPostsTokenVersionAndItsJsonEncryptedUnderTheStoredKey()
	{
		const string storedKey = "0123456789abcdefghijklmnopqrstuv";
		PlayerPrefs.SetString("token", "the-token");
		PlayerPrefs.SetString("nHash", storedKey);
		Dictionary<string, string> form = Answer(200, Cipher(Encrypt, storedKey, "{\"result\":1}"));

		int result = 0;
		NetworkRequestManager.GetInstance().requestUserCommentUpdate("a b&c", r => result = r);
		RunUntil(() => result != 0);

		lock (form) {
			Assert.Equal("the-token", form["t"]);
			Assert.Equal("1.5.5", form["ver"]);
			// The comment is URL-escaped inside the JSON ("a b&c" becomes "a%20b%26c"), and the
			// decrypted text's trailing '\0' padding is trimmed before comparing.
			Assert.Equal("{\"agent\":\"" + NetworkNative.getDefaultUserAgent() + "\",\"comment\":\"a%20b%26c\"}",
				Cipher(Decrypt, storedKey, form["data"]).TrimEnd('\0'));
		}
	}

	[Theory]
	[InlineData(200, "{\"result\":-999}", -999)]        // maintenance
	[InlineData(200, "{\"result\":-60000}", -60000)]    // version too old
	[InlineData(200, "not a reply", -80000)]            // a body that does not decrypt
	[InlineData(500, "", -50000)]                       // the server failed
	public void AFailedReplyGivesTheDelegateItsStatusCode(int httpStatus, string reply, int expected)
	{
		// JSON replies are encrypted as the server would send them. Other bodies are sent raw, so
		// "not a reply" fails to decrypt (-80000) and the empty 500 reply gives -50000.
		Answer(httpStatus, reply.StartsWith("{") ? Cipher(Encrypt, DefaultKey, reply) : reply);

		int result = 0;
		NetworkRequestManager.GetInstance().requestUserCommentUpdate("hello", r => result = r);
		RunUntil(() => result != 0);

		Assert.Equal(expected, result);
		// The manager's status field for the request ends holding the same code as the delegate
		// received.
		Assert.Equal(expected, NetworkRequestManager.requestUserCommentUpdateStatus);
	}

	[Fact]
	public void AnImageIsNamedAfterItsFileCachedAndReadFromTheCacheTheNextTime()
	{
		string oldImageHost = AbstractNetworkAction.IMGHOST, oldCache = ImageCache.IMAGECACHE_PATH;
		// Images are fetched from the same listener and cached into the test's own folder.
		AbstractNetworkAction.IMGHOST = AbstractNetworkAction.HOST;
		ImageCache.IMAGECACHE_PATH = m_Data;
		Answer(200, File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data/blank.png")));
		try {
			for (int run = 0; run < 2; run++) {
				Texture2D[] textures = null;
				NetworkRequestManager.GetInstance().requestImagesByPath(new[] { "card/small/abc1.png" }, (r, t) => textures = t);
				RunUntil(() => textures != null);
				Assert.Equal("abc1.png", textures[0].name);
			}
			// A single hit across two runs shows that the second texture was read from the cache.
			Assert.Equal(1, m_Hits);
			Assert.True(File.Exists(Path.Combine(m_Data, "abc1.png")));
		} finally {
			AbstractNetworkAction.IMGHOST = oldImageHost;
			ImageCache.IMAGECACHE_PATH = oldCache;
		}
	}

	// The game server stand-in: what one request posts is kept, and the next request's reply carries it back.
	[Fact]
	public void TheServersReplyReachesTheDelegateWithItsResultCodeAndData()
	{
		string program = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GameServer.exe");
		// The server is given this test's port, so HOST reaches it; no Answer runs here, so the
		// listener never takes the port.
		string arguments = m_Port + " \"" + SettingsFile + "\"";
		bool mono = Type.GetType("Mono.Runtime") != null;
		ProcessStartInfo start = new ProcessStartInfo(mono ? "mono" : program, mono ? "\"" + program + "\" " + arguments : arguments) {
			UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true,
		};
		using (Process server = Process.Start(start)) {
			try {
				// Requests start only after the server's first output line.
				server.StandardOutput.ReadLine();	// listening

				int commentResult = 0;
				NetworkRequestManager.GetInstance().requestUserCommentUpdate("a b&c", r => commentResult = r);
				RunUntil(() => commentResult != 0);
				Assert.Equal(1, commentResult);

				// The status request posts the player's notification settings.
				PlayersStatus players = new GameObject("PlayersStatus").AddComponent<PlayersStatus>();
				int statusResult = 0;
				UserStatusData status = null;
				NetworkRequestManager.GetInstance().requestUserStatus(AbstractNetworkAction.userId, (r, s) => { statusResult = r; status = s; });
				RunUntil(() => statusResult != 0);
				Assert.Equal(1, statusResult);
				// The comment posted by the first request comes back in the status reply.
				Assert.Equal("a b&c", status.appealComment);
				UnityEngine.Object.Destroy(players.gameObject);
			} finally {
				// Writing "quit" to standard input stops the server, and WaitForExit allows it 5
				// seconds.
				server.StandardInput.WriteLine("quit");
				server.WaitForExit(5000);
			}
		}
	}
}
