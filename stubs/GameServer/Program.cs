// Stand-in of the game's server: a console program that answers the client's HTTP routes on 127.0.0.1.
// Its data are the JSON files in data/; what the client posts that a job shows back (a name, a deck, cards
// sold or mixed, a present taken, a follow …) and what it gives the player are kept in memory for the run.
//
//   GameServer.exe PORT SETTINGS_JSON [DATA_DIR]
//
// SETTINGS_JSON is the client's network settings file (src/Resources/Settings/Network.json): its "key"
// and "iv" are the protocol's default key and IV. The data are data/ beside the program; the JSON files of
// DATA_DIR are laid over them, key by key (a list whole), e.g. a world.json of {"banners": [...]}. Where
// DATA_DIR holds errors.json (route → result code, e.g. {"/register/checkregister": -60000}), those routes
// answer only that result code: an error the client then shows.
// The server stops when its standard input closes or reads the line "quit". It prints one line when it
// listens; a request it has no route for, or that fails, is told on standard error.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

static class Program
{
	public static readonly string DefaultData = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");

	static int Main(string[] args)
	{
		if (args.Length < 2)
		{
			Console.Error.WriteLine("usage: GameServer.exe PORT SETTINGS_JSON [DATA_DIR]");
			return 2;
		}
		int port = int.Parse(args[0]);
		JObject settings = JObject.Parse(File.ReadAllText(args[1]));
		string dataDir = args.Length > 2 ? args[2] : DefaultData;
		Server server = new Server((string)settings["key"], (string)settings["iv"], dataDir);

		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		Thread input = new Thread(() => {
			string line;
			while ((line = Console.In.ReadLine()) != null && line.Trim() != "quit") {
			}
			listener.Stop();
		});
		input.IsBackground = true;
		input.Start();
		Console.WriteLine("GameServer listening on http://127.0.0.1:" + port + "/");

		// One request at a time, so the run's state needs no lock.
		while (true)
		{
			HttpListenerContext context;
			try
			{
				context = listener.GetContext();
			}
			catch (Exception)
			{
				break;
			}
			server.Handle(context);
		}
		return 0;
	}
}

/// <summary>
/// What the client sent: the form fields t and ver, the decrypted JSON of data, and the query string.
/// </summary>
class Request
{
	public string Path;
	public string Token = string.Empty;
	public string Version = string.Empty;
	public JObject Data = new JObject();
	public Dictionary<string, string> Query = new Dictionary<string, string>();

	/// <summary>A posted value (or, failing that, a query value) as text; null when absent.</summary>
	public string Get(string key)
	{
		JToken value = Data[key];
		if (value != null && value.Type != JTokenType.Null)
		{
			return value.Type == JTokenType.String ? (string)value : value.ToString(Formatting.None);
		}
		string text;
		return Query.TryGetValue(key, out text) ? text : null;
	}

	public int Int(string key)
	{
		int n;
		return int.TryParse(Get(key), out n) ? n : 0;
	}

	/// <summary>A posted list of ids, "3,7" → [3, 7].</summary>
	public List<int> Ids(string key)
	{
		List<int> ids = new List<int>();
		foreach (string part in (Get(key) ?? string.Empty).Split(','))
		{
			int n;
			if (int.TryParse(part.Trim(), out n))
			{
				ids.Add(n);
			}
		}
		return ids;
	}
}

/// <summary>
/// The HTTP side: reads the form, decrypts data, runs the route, encrypts the reply as the client's
/// decrypt2JSON expects it (SimpleHash.EncryptRJ256 with the same key and IV, as text).
/// Images on the image host (GET /img/...) are one blank PNG.
/// </summary>
class Server
{
	readonly string key;
	readonly string iv;
	readonly Routes routes;
	readonly byte[] blankPng;
	readonly JObject errors;

	public Server(string key, string iv, string dataDir)
	{
		this.key = key;
		this.iv = iv;
		routes = new Routes(dataDir, key);
		blankPng = File.ReadAllBytes(System.IO.Path.Combine(Program.DefaultData, "blank.png"));
		string errorsFile = System.IO.Path.Combine(dataDir, "errors.json");
		errors = File.Exists(errorsFile) ? JObject.Parse(File.ReadAllText(errorsFile)) : new JObject();
	}

	public void Handle(HttpListenerContext context)
	{
		HttpListenerResponse response = context.Response;
		string path = context.Request.Url.AbsolutePath;
		try
		{
			byte[] body;
			if (path.StartsWith("/img/"))
			{
				body = blankPng;
				response.ContentType = "image/png";
			}
			else
			{
				Request request = Read(context.Request);
				Func<Request, JObject> route = routes.Find(path);
				if (route == null)
				{
					Console.Error.WriteLine("GameServer: no route " + path);
					response.StatusCode = 404;
					response.Close();
					return;
				}
				JObject reply = errors[path] != null ? new JObject { { "result", errors[path] } } : route(request);
				body = Encoding.UTF8.GetBytes(SimpleHash.EncryptRJ256(key, iv, reply.ToString(Formatting.None)));
				response.ContentType = "text/plain";
			}
			response.ContentLength64 = body.Length;
			response.OutputStream.Write(body, 0, body.Length);
			response.Close();
		}
		catch (Exception e)
		{
			Console.Error.WriteLine("GameServer: " + path + " failed: " + e);
			response.StatusCode = 500;
			response.Close();
		}
	}

	Request Read(HttpListenerRequest http)
	{
		Request request = new Request();
		request.Path = http.Url.AbsolutePath;
		foreach (KeyValuePair<string, string> pair in ParseForm(http.Url.Query.TrimStart('?')))
		{
			request.Query[pair.Key] = pair.Value;
		}
		string form;
		using (StreamReader reader = new StreamReader(http.InputStream, Encoding.UTF8))
		{
			form = reader.ReadToEnd();
		}
		foreach (KeyValuePair<string, string> pair in ParseForm(form))
		{
			if (pair.Key == "t")
			{
				request.Token = pair.Value;
			}
			else if (pair.Key == "ver")
			{
				request.Version = pair.Value;
			}
			else if (pair.Key == "data" && pair.Value.Length > 0)
			{
				string json = SimpleHash.DecryptRJ256(key, iv, pair.Value).TrimEnd('\0');
				request.Data = JObject.Parse(json);
			}
		}
		return request;
	}

	static IEnumerable<KeyValuePair<string, string>> ParseForm(string text)
	{
		foreach (string part in text.Split('&'))
		{
			if (part.Length == 0)
			{
				continue;
			}
			int eq = part.IndexOf('=');
			string name = WebUtility.UrlDecode(eq < 0 ? part : part.Substring(0, eq));
			string value = eq < 0 ? string.Empty : WebUtility.UrlDecode(part.Substring(eq + 1));
			yield return new KeyValuePair<string, string>(name, value);
		}
	}
}
