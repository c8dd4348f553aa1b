// Stand-in for the game's servers. One program runs, on 127.0.0.1:
// - the backend HTTP API: every endpoint of src/BackendWrapper.cs, with a character per access token kept in memory;
// - the matchmaking TCP server as src/BattlesClient.cs speaks to it (verify, status, join, leave, chat);
// - the battle-block port the dedicated battle host posts to near the end of a round.
// Usage: Servers [backend port] [matchmaking port] [battle host] [battle port] [block port] [map]
// Environment: GAME_REPO (repository root), STANDIN_DATA (folder holding game.json and descriptions.json),
// STANDIN_VERSION (when set, a client sending another version gets "Wrong version"), STANDIN_EXIT_ON_EOF (ends when
// standard input closes).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;

static class Program
{
	static void Main(string[] args)
	{
		// Arguments are positional, so a later one can be given only with all those before it; a
		// missing one takes its default, and a port that is not a number makes int.Parse throw
		// before anything listens.
		int backendPort = args.Length > 0 ? int.Parse(args[0]) : 11300;
		int matchPort = args.Length > 1 ? int.Parse(args[1]) : 11310;
		Matchmaking.battleHost = args.Length > 2 ? args[2] : "127.0.0.1";
		Matchmaking.battlePort = args.Length > 3 ? int.Parse(args[3]) : 7777;
		int blockPort = args.Length > 4 ? int.Parse(args[4]) : 11301;
		Matchmaking.map = args.Length > 5 ? args[5] : "abandoned-mine-base";

		string repo = Environment.GetEnvironmentVariable("GAME_REPO");
		if (string.IsNullOrEmpty(repo))
			repo = typeof(Program).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "RepoRoot").Value;
		Backend.dataDir = Environment.GetEnvironmentVariable("STANDIN_DATA") ?? Path.Combine(repo, "src", "Resources", "data");
		Backend.requiredVersion = Environment.GetEnvironmentVariable("STANDIN_VERSION");
		// This runs before matchmaking listens, because the message numbers are set only here; a
		// missing file keeps the defaults 0 to 4.
		Matchmaking.ReadMessageTypes(Path.Combine(repo, "src", "BattlesMessageType.cs"));

		// Each Listen starts its own background thread and returns at once, so Main has to block
		// below or the process would end.
		Http.Listen(backendPort, Backend.Handle);
		Http.Listen(blockPort, Matchmaking.HandleBlock);
		Matchmaking.Listen(matchPort);
		Console.WriteLine("Server stand-ins listening: backend http://127.0.0.1:{0}, matchmaking 127.0.0.1:{1}, battle host {2}:{3} map {4}, block port {5}, data {6}",
			backendPort, matchPort, Matchmaking.battleHost, Matchmaking.battlePort, Matchmaking.map, blockPort, Backend.dataDir);
		// A test that starts it sets STANDIN_EXIT_ON_EOF, so that it ends with the test process, even one that crashed.
		if (Environment.GetEnvironmentVariable("STANDIN_EXIT_ON_EOF") != null)
		{
			// ReadToEnd returns only when standard input closes, which happens when the parent
			// process ends, however it ends.
			Console.In.ReadToEnd();
			return;
		}
		// Without that variable the main thread sleeps forever; the listener threads are
		// background threads and would end with it.
		Thread.Sleep(Timeout.Infinite);
	}
}

// ---------------------------------------------------------------- a small HTTP/1.1 server (one request per connection)

class Request
{
	public string method, path;
	/// <summary>
	/// Header names are matched without regard to case, as HTTP requires, so "content-length" finds
	/// "Content-Length".
	/// </summary>
	public Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
	public Dictionary<string, string> query = new Dictionary<string, string>();
	public Dictionary<string, string> form = new Dictionary<string, string>();
	public Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();

	public string Header(string name) { string v; return headers.TryGetValue(name, out v) ? v : null; }
	/// <summary>
	/// A form field wins over a query field of the same name; null when neither has it.
	/// </summary>
	public string Field(string name) { string v; return form.TryGetValue(name, out v) || query.TryGetValue(name, out v) ? v : null; }
}

class Response
{
	public int status = 200;
	public string body = "";
	/// <summary>
	/// When null, no Etag header is sent.
	/// </summary>
	public string etag;
}

// An error the client reads as {"error": "..."}: HttpTransport hands that text to its error callback.
class Fail : Exception
{
	/// <summary>
	/// The HTTP status to answer with, such as 400, 401 or 404.
	/// </summary>
	public int status;
	public Fail(int inputStatus, string message) : base(message) { status = inputStatus; }
}

static class Http
{
	/// <summary>
	/// The server binds to loopback only. The accept loop never ends, and each connection is served
	/// on the thread pool, so several requests can be read at once; Backend.Handle then runs them
	/// one at a time under its lock.
	/// </summary>
	public static void Listen(int port, Func<Request, Response> handler)
	{
		var listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		new Thread(() =>
		{
			while (true)
			{
				TcpClient client = listener.AcceptTcpClient();
				ThreadPool.QueueUserWorkItem(_ => Serve(client, handler));
			}
		}) { IsBackground = true }.Start();
	}

	/// <summary>
	/// Reads bytes up to a newline and drops a trailing carriage return. It gives null only when
	/// the stream ends before any byte, so a blank line gives "" and ends the header loop. Latin1
	/// turns each byte into one char.
	/// </summary>
	static string ReadLine(Stream s)
	{
		var line = new List<byte>();
		int b;
		while ((b = s.ReadByte()) >= 0 && b != '\n') line.Add((byte)b);
		if (b < 0 && line.Count == 0) return null;
		return Encoding.Latin1.GetString(line.ToArray()).TrimEnd('\r');
	}

	static byte[] ReadExactly(Stream s, int count)
	{
		var data = new byte[count];
		// Stream.ReadExactly throws if the connection closes before count bytes arrive; Serve's
		// catch logs that.
		s.ReadExactly(data, 0, count);
		return data;
	}

	static void Serve(TcpClient client, Func<Request, Response> handler)
	{
		using (client)
		{
			try
			{
				Stream s = client.GetStream();
				// On a connection that closes without sending anything, ReadLine gives null, so
				// Split throws and the catch below only logs it.
				string[] first = ReadLine(s).Split(' ');
				var q = new Request { method = first[0] };
				string target = first[1];
				int mark = target.IndexOf('?');
				// The path is percent-decoded and its slashes trimmed, so "/character/full/?x=1"
				// routes as "character/full", with x in the query.
				q.path = Uri.UnescapeDataString(mark < 0 ? target : target.Substring(0, mark)).Trim('/');
				if (mark >= 0) ParseUrlEncoded(target.Substring(mark + 1), q.query);
				string line;
				// Header lines run until the first blank line. A line with no colon, or with a
				// colon first, is skipped, and a repeated header keeps its last value.
				while (!string.IsNullOrEmpty(line = ReadLine(s)))
				{
					int colon = line.IndexOf(':');
					if (colon > 0) q.headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
				}

				byte[] body = new byte[0];
				// Content-Length is checked before chunked encoding, so a request with both is
				// read by its length.
				if (q.Header("Content-Length") != null)
					body = ReadExactly(s, int.Parse(q.Header("Content-Length")));
				else if ((q.Header("Transfer-Encoding") ?? "").Contains("chunked"))
				{
					var all = new MemoryStream();
					int size;
					// A chunk starts with its size in hex, with any extension after ';' dropped:
					// "1a;x=y" is 26 bytes. A size of 0 ends the loop.
					while ((size = int.Parse(ReadLine(s).Split(';')[0], NumberStyles.HexNumber)) > 0)
					{
						all.Write(ReadExactly(s, size));
						// Each chunk's data is followed by a line break, which is read and
						// dropped.
						ReadLine(s);
					}
					// Trailer lines after the last chunk are skipped up to the blank line.
					while (!string.IsNullOrEmpty(ReadLine(s))) { }
					body = all.ToArray();
				}
				// The body is parsed before the handler runs, so Field and files already hold its
				// values.
				ParseBody(q, body);

				Response r = handler(q);
				Console.WriteLine("{0} {1} /{2} -> {3}{4}", DateTime.Now.ToString("HH:mm:ss"), q.method, q.path, r.status, r.status >= 400 ? " " + r.body : "");
				// A 304 goes out with no body and Content-Length 0.
				byte[] payload = r.status == 304 ? new byte[0] : Encoding.UTF8.GetBytes(r.body);
				// Only these five statuses have their own reason text; any other, such as 403,
				// keeps its number but is sent with "Internal Server Error".
				string reason = r.status == 200 ? "OK" : r.status == 304 ? "Not Modified" : r.status == 400 ? "Bad Request" :
					r.status == 401 ? "Unauthorized" : r.status == 404 ? "Not Found" : "Internal Server Error";
				// Each connection carries one request, and the using block closes it once this
				// answer is written.
				string head = "HTTP/1.1 " + r.status + " " + reason + "\r\nContent-Type: application/json; charset=utf-8\r\nContent-Length: " + payload.Length +
					"\r\nConnection: close\r\n" + (r.etag != null ? "Etag: " + r.etag + "\r\n" : "") + "\r\n";
				s.Write(Encoding.Latin1.GetBytes(head));
				s.Write(payload);
			}
			catch (Exception ex)
			{
				Console.WriteLine("http connection error: " + ex.Message);
			}
		}
	}

	/// <summary>
	/// A later pair overwrites an earlier one, and a name with no '=' gets "": "a=1&amp;b&amp;a=2"
	/// gives a="2" and b="". WebUtility.UrlDecode also turns '+' into a space.
	/// </summary>
	static void ParseUrlEncoded(string text, Dictionary<string, string> into)
	{
		foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
		{
			int eq = pair.IndexOf('=');
			into[WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
		}
	}

	static void ParseBody(Request q, byte[] body)
	{
		string type = q.Header("Content-Type") ?? "";
		Match boundary = Regex.Match(type, "boundary=\"?([^\";]+)\"?");
		// Any body that is not multipart with a boundary, whatever its type, is read as
		// URL-encoded fields.
		if (!type.StartsWith("multipart/") || !boundary.Success)
		{
			ParseUrlEncoded(Encoding.UTF8.GetString(body), q.form);
			return;
		}
		// Latin1 maps every byte to one char, so binary parts survive the split unchanged.
		foreach (string part in Encoding.Latin1.GetString(body).Split("--" + boundary.Groups[1].Value))
		{
			// The piece before the first boundary and the "--" closing piece have no blank line
			// between headers and data, so they are skipped.
			int split = part.IndexOf("\r\n\r\n");
			if (split < 0) continue;
			string headers = part.Substring(0, split);
			string data = part.Substring(split + 4);
			// The line break before the next boundary belongs to the boundary, not to the part's
			// data.
			if (data.EndsWith("\r\n")) data = data.Substring(0, data.Length - 2);
			// A part with no name attribute is stored under "".
			string name = Regex.Match(headers, "name=\"([^\"]*)\"").Groups[1].Value;
			// Parts with a file name keep their raw bytes. Other parts are turned back into bytes
			// and then decoded as UTF-8 text.
			if (headers.Contains("filename="))
				q.files[name] = Encoding.Latin1.GetBytes(data);
			else
				q.form[name] = Encoding.UTF8.GetString(Encoding.Latin1.GetBytes(data));
		}
	}
}

// ---------------------------------------------------------------- the backend

class Shipset
{
	public string id, shipId, name;
	public bool active;
	/// <summary>
	/// Each slot holds a module id. An empty slot holds EMPTY_WEAPON or EMPTY_SUBSYSTEM, and the
	/// array length is the number of slots.
	/// </summary>
	public string[] weapons, subsystems;
}

class Stat
{
	public string id;
	/// <summary>
	/// Running totals over every battle pushed for the character; "loses" counts lost battles.
	/// </summary>
	public int deaths, kills, loses, wins, battles;
}

class Character
{
	/// <summary>
	/// token is the access token the client sends. premiumDate is a round-trip ("o") time string or
	/// null, and week is the ISO year and week the weekly statistic belongs to.
	/// </summary>
	public string id, token, name, userId, notificationId, premiumDate, week;
	public double credits, crystallit, exp;
	public int repairskit, shieldkit;
	public List<Shipset> shipsets = new List<Shipset>();
	public List<JsonObject> battles = new List<JsonObject>(), transactions = new List<JsonObject>();
	public Stat stat = new Stat(), weekly = new Stat();
}

/// <summary>
/// All players, their ships, money and battles live only in these in-memory lists and are lost when
/// the process ends. Every HTTP request and matchmaking message reads and changes them under gate.
/// </summary>
static class Backend
{
	// Shared by the HTTP threads and the matchmaking threads.
	public static readonly object gate = new object();
	/// <summary>
	/// A null requiredVersion lets every client version through.
	/// </summary>
	public static string dataDir, requiredVersion;
	public static readonly List<Character> characters = new List<Character>();
	static readonly List<JsonNode> battlesPushed = new List<JsonNode>();
	static readonly List<JsonObject> supportMails = new List<JsonObject>();

	// The key the client's HttpAuth.UpdateVerifyToken gives VerifyRequest (src/BackendModels.cs).
	const string VERIFY_KEY = "AAAAB3NzaC1yc2EAAAADAQABAAABAQDJWUksRVzAV/jFnIo8iCIPZdSsto7pSvB1exONLwSdVRTbBMo/85Ql8ckUoX9zgtMCZ+wX8YoPi/Qidd6RdBGB8dZUq7yThi8iq0qhMYpycs661etpOYLUXHKF0X8fvvNKU+IhEWsM0rNy+Lz6R8H7lNeIb93TLBsKynOMpfEgLIHLCG0zbIR7buMSK8/VaiMY6Gwo97YFPQX8VaFSu6Ol4pAl08RAbZCYKchwyko5u5WsccFUBvpAfJoX9eubzWuhnTf2MlFzawlnJLNs+/JFAS95AdY1jEW8jRAfKlOD3G7I0TTu3aV71FwQZxihHf+vLcgT/5bsBLXucPaZs0Df";
	// Ids the game's code hard-codes.
	const string EMPTY_SHIP = "57bd489b595141bc305cf5a7", EMPTY_WEAPON = "57a7129b4c3bbe3c24f539e7", EMPTY_SUBSYSTEM = "57a712bf4c3bbe3c24f539e8";
	const double SELL_TAX = 0.3;
	const int SHIP_SLOT_MAX = 5, START_CREDITS = 200000;
	// The client's own price tables (UIStore.cs, UIOutfitting.cs): CRY per CR pack, licence, kit; a new ship slot.
	static readonly Dictionary<string, int> crPackCost = new Dictionary<string, int> { { "100000cr", 250 }, { "250000cr", 550 }, { "600000cr", 1200 }, { "1500000cr", 2500 }, { "3500000cr", 5250 }, { "8000000cr", 11000 } };
	static readonly Dictionary<string, int> licenseCost = new Dictionary<string, int> { { "1day", 250 }, { "3days", 650 }, { "7days", 1250 }, { "30days", 2500 }, { "90days", 6500 }, { "360days", 16000 } };
	static readonly Dictionary<string, int> kitCost = new Dictionary<string, int> { { "repairkit", 10 }, { "shieldkit", 15 } };
	/// <summary>
	/// Every CRY receipt accepted so far, for all characters; the same receipt string is accepted
	/// only once.
	/// </summary>
	static readonly HashSet<string> receiptsUsed = new HashSet<string>();
	/// <summary>
	/// NewId increments this on every call; all its callers run under gate.
	/// </summary>
	static int idCounter;

	/// <summary>
	/// The verify token is HMAC-SHA256 keyed with the UTF-8 bytes of VERIFY_KEY, taken over the
	/// access token and written as 64 lowercase hex digits. A null token is hashed as "".
	/// </summary>
	public static string VerifyToken(string accessToken)
	{
		using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(VERIFY_KEY)))
			return Convert.ToHexString(hmac.ComputeHash(Encoding.UTF8.GetBytes(accessToken ?? ""))).ToLowerInvariant();
	}

	// Ids shaped like the 24-hex-digit ids of the catalogue.
	static string NewId() { return (DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString("x8") + (++idCounter).ToString("x6") + Convert.ToHexString(RandomNumberGenerator.GetBytes(5)).ToLowerInvariant()); }
	/// <summary>
	/// UTC time in round-trip ISO 8601 form, used for every stored date.
	/// </summary>
	static string Now() { return DateTime.UtcNow.ToString("o"); }

	/// <summary>
	/// The lock makes each request run alone and keeps matchmaking from changing state halfway
	/// through one. A Fail becomes its status with {"error": message}; any other exception is
	/// printed and becomes 500 "InternalError".
	/// </summary>
	public static Response Handle(Request q)
	{
		try
		{
			lock (gate) return Route(q);
		}
		catch (Fail f) { return Error(f.status, f.Message); }
		catch (Exception ex)
		{
			Console.WriteLine(ex);
			return Error(500, "InternalError");
		}
	}

	public static Response Error(int status, string message) { return new Response { status = status, body = new JsonObject { ["error"] = message }.ToJsonString() }; }

	// Every answer carries an Etag: BackendWrapper reads responseHeaders["Etag"] after each cached GET and after POST shipset.
	static Response Ok(JsonNode body) { return Ok(body == null ? "null" : body.ToJsonString()); }
	/// <summary>
	/// The etag is the first 20 hex digits of the body's SHA-1, in quotes, so an unchanged body
	/// always gets the same etag and status 200.
	/// </summary>
	static Response Ok(string body) { return new Response { body = body, etag = "\"" + Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(body))).Substring(0, 20).ToLowerInvariant() + "\"" }; }

	// A cached GET answers 304 when the client's If-None-Match is the etag of what it would get now.
	static Response Cached(Request q, JsonNode body) { return Cached(q, body.ToJsonString()); }
	static Response Cached(Request q, string body)
	{
		Response r = Ok(body);
		// The header must match the quoted etag exactly; on a match only the status changes, and
		// Serve then leaves out the body.
		if (q.Header("If-None-Match") == r.etag) r.status = 304;
		return r;
	}

	/// <summary>
	/// The version check runs first, then the GET routes that need no login, then those that do.
	/// Any other method goes to the second half, with its own open routes ahead of Auth.
	/// </summary>
	static Response Route(Request q)
	{
		// A request with no version header passes. With STANDIN_VERSION=1.2, a request carrying
		// version 1.3 fails with 400 "Wrong version".
		if (requiredVersion != null && q.Header("version") != null && q.Header("version") != requiredVersion) throw new Fail(400, "Wrong version");
		string p = q.path;
		if (q.method == "GET")
		{
			switch (p)
			{
				// The data files are read from disk on every request, and a missing file gives
				// 404.
				case "data/game": return Cached(q, ReadData("game.json"));
				case "data/descriptions": return Cached(q, ReadData("descriptions.json"));
				case "battlestatistic/global": return Cached(q, Top(false));
				case "tournament/weekly": return Cached(q, Top(true));
				// A report of all state for tests. It needs no token and is never answered with
				// 304.
				case "stand-in/state": return Ok(State());
			}
			// Auth runs before the path is matched, so an unknown GET path without valid tokens
			// gets 401, not 404.
			Character c = Auth(q);
			switch (p)
			{
				case "character/full":
					// One answer with the character, its overall statistic, all shipsets, battles
					// and transactions; the battle and transaction objects are cloned so the
					// stored ones stay out of the reply.
					return Cached(q, new JsonObject { ["_id"] = c.id, ["etag"] = "", ["__v"] = 0, ["character"] = CharacterJson(c), ["battlestatistic"] = StatJson(c, c.stat),
						["shipsets"] = Arr(c.shipsets.Select(s => ShipsetJson(c, s))), ["battles"] = Arr(c.battles.Select(b => b.DeepClone())),
						["transactions"] = Arr(c.transactions.Select(t => t.DeepClone())), ["inventory"] = new JsonArray() });
				case "character": return Cached(q, CharacterJson(c));
				case "battle": return Cached(q, Arr(c.battles.Select(b => b.DeepClone())));
				case "battlestatistic": return Cached(q, StatJson(c, c.stat));
				// Before the week's first battle the client is given null, which it takes as an empty statistic.
				case "battlestatistic/weekly": return Cached(q, Weekly(c).battles == 0 ? "null" : StatJson(c, c.weekly).ToJsonString());
				case "transaction": return Cached(q, Arr(c.transactions.Select(t => t.DeepClone())));
				// Current falls back to the first shipset when none is marked active.
				case "shipset/current": return Cached(q, ShipsetJson(c, Current(c)));
				case "shipset": return Cached(q, Arr(c.shipsets.Select(s => ShipsetJson(c, s))));
			}
			throw new Fail(404, "Not found");
		}

		switch (p)
		{
			case "auth": return Ok(Authenticate(q, false));
			case "guestauth": return Ok(Authenticate(q, true));
			case "battle": return Ok(PushBattles(q));
			case "support":
				supportMails.Add(new JsonObject { ["email"] = q.Field("email"), ["subject"] = q.Field("subject"), ["text"] = q.Field("text"),
					["log"] = q.files.ContainsKey("log") ? Encoding.UTF8.GetString(q.files["log"]) : null,
					["screenshotBytes"] = q.files.ContainsKey("screenshot") ? q.files["screenshot"].Length : 0, ["date"] = Now() });
				return Ok("{}");
			case "stand-in/give":
				// A hook for tests. It finds the character by access token alone, needs no verify
				// token, and writes no transaction.
				Character g = characters.FirstOrDefault(x => x.token == q.Field("token")) ?? throw new Fail(404, "no character for that token");
				// Missing amounts count as 0; a negative amount takes money away. Numbers are read
				// with a '.' decimal point whatever the culture.
				g.crystallit += double.Parse(q.Field("cry") ?? "0", CultureInfo.InvariantCulture);
				g.credits += double.Parse(q.Field("cr") ?? "0", CultureInfo.InvariantCulture);
				return Ok(CharacterJson(g));
		}
		// This route comes before Auth, so it answers without tokens.
		if (p.StartsWith("shipset/characteractive/"))
		{
			// The battle host asks for a joining player's active shipset, by character id and without a token.
			Character owner = characters.FirstOrDefault(x => x.id == p.Substring("shipset/characteractive/".Length)) ?? throw new Fail(404, "character not found");
			return Ok(ShipsetJson(owner, Current(owner)));
		}

		// Every other route below needs a valid token pair, or Auth throws 401.
		Character c2 = Auth(q);
		// The rest of the path is the battle id, as in "battlebonus/<id>".
		if (p.StartsWith("battlebonus/")) return Ok(BattleBonus(c2, p.Substring("battlebonus/".Length)));
		switch (p)
		{
			case "shipset": return Ok(AddShipset(c2));
			case "shipset/buy": return Ok(BuyShip(c2, q.Field("shipName")));
			case "shipset/sell": return Ok(SellShip(c2));
			case "shipset/select": return Ok(SelectShipset(c2, q.Field("shipsetId")));
			case "shipset/module/buy": return Ok(BuyModule(c2, q.Field("moduleId"), q.Field("slotId")));
			case "shipset/module/sell": return Ok(SellModule(c2, q.Field("moduleId"), q.Field("slotId")));
			// CR packs, licences and kits are paid for in CRY from the character's balance; only
			// purchase/cry is paid for with a store receipt.
			case "purchase/cr": return Ok(PurchaseCR(c2, q.Field("productId")));
			case "purchase/license": return Ok(License(c2, q.Field("licenseId")));
			case "purchase/consumables": return Ok(Consumable(c2, q.Field("productId"), 1));
			case "spend/consumables": return Ok(Consumable(c2, q.Field("productId"), -1));
			case "purchase/cry": return Ok(PurchaseCRY(c2, q.Field("receipt")));
		}
		throw new Fail(404, "Not found");
	}

	static string ReadData(string file)
	{
		string path = Path.Combine(dataDir, file);
		// Fail turns a missing file into a 404 with its name, rather than a 500.
		if (!File.Exists(path)) throw new Fail(404, "no " + file + " on the stand-in");
		return File.ReadAllText(path);
	}

	/// <summary>
	/// The items are copied into an array first, because JsonArray takes nodes that have no parent.
	/// </summary>
	static JsonArray Arr(IEnumerable<JsonNode> items) { return new JsonArray(items.ToArray()); }

	// ------------------------------------------------ auth and characters

	public static Character ByToken(string accessToken, string verifyToken)
	{
		// Both parts have to match: a known access token and the verify token computed from it.
		// Otherwise the result is null.
		Character c = characters.FirstOrDefault(x => x.token == accessToken);
		return c != null && verifyToken == VerifyToken(accessToken) ? c : null;
	}

	static Character Auth(Request q)
	{
		// Missing headers give a null token, which matches no character, because every created
		// character gets a token. The result is then 401 "Unauthorized".
		return ByToken(q.Header("access-token"), q.Header("verification-token")) ?? throw new Fail(401, "Unauthorized");
	}

	// A Google player is found again by its player id, a guest by its notification id; anyone else is a new character.
	static JsonObject Authenticate(Request q, bool guest)
	{
		string notificationId = q.Field("notificationId") ?? "";
		// A Google sign-in needs a non-empty userId and authCode; the auth code is not checked any
		// further.
		if (!guest && (string.IsNullOrEmpty(q.Field("userId")) || string.IsNullOrEmpty(q.Field("authCode")))) throw new Fail(401, "gpg-auth-error");
		// Guests match only guest characters (null userId), and only by a non-empty notification
		// id, so a guest who sends none gets a new character every time.
		Character c = guest
			? characters.FirstOrDefault(x => x.userId == null && notificationId != "" && x.notificationId == notificationId)
			: characters.FirstOrDefault(x => x.userId == q.Field("userId"));
		if (c == null)
		{
			// A new character starts with START_CREDITS and no CRY. Its token is two ids in a row,
			// 48 hex digits.
			c = new Character { id = NewId(), token = NewId() + NewId(), userId = guest ? null : q.Field("userId"), notificationId = notificationId, credits = START_CREDITS };
			// A guest is named after the last six hex digits of its id; a Google player takes the
			// userName field, which may be null.
			c.name = guest ? "Guest-" + c.id.Substring(c.id.Length - 6) : q.Field("userName");
			c.stat.id = NewId();
			c.weekly.id = NewId();
			// The starting ship is the first ship in game.json that is not an empty ship; with
			// none, First throws and the sign-in answers 500.
			JsonObject first = Items("ships").First(s => !IsEmptyShip((string)s["_id"]));
			c.shipsets.Add(NewShipset(c, (string)first["_id"]));
			c.shipsets[0].active = true;
			characters.Add(c);
			Console.WriteLine("new character {0} \"{1}\" with {2}", c.id, c.name, first["name"]);
		}
		// The notification id is replaced at every sign-in, even with "".
		c.notificationId = notificationId;
		// The client sends this pair back as the access-token and verification-token headers and
		// in its matchmaking verify message.
		return new JsonObject { ["accessToken"] = c.token, ["verifyToken"] = VerifyToken(c.token) };
	}

	// A licence holds while its date lies ahead.
	static bool Premium(Character c) { return c.premiumDate != null && DateTime.Parse(c.premiumDate, null, DateTimeStyles.RoundtripKind) > DateTime.UtcNow; }

	static JsonObject CharacterJson(Character c)
	{
		// premium is worked out at the moment of the answer, so it turns false once premiumDate
		// has passed, with nothing stored changing.
		return new JsonObject { ["_id"] = c.id, ["etag"] = "", ["__v"] = 0, ["sellTax"] = SELL_TAX, ["shipSlotMaxCount"] = SHIP_SLOT_MAX,
			["crystallit"] = c.crystallit, ["credits"] = c.credits, ["exp"] = c.exp, ["currentShipSetId"] = Current(c).id, ["name"] = c.name,
			["userId"] = c.userId, ["premiumDate"] = c.premiumDate, ["premium"] = Premium(c), ["repairskit"] = c.repairskit, ["shieldkit"] = c.shieldkit,
			["inventory"] = new JsonArray() };
	}

	static JsonObject StatJson(Character c, Stat s)
	{
		return new JsonObject { ["_id"] = s.id, ["etag"] = "", ["__v"] = 0, ["deaths"] = s.deaths, ["kills"] = s.kills, ["loses"] = s.loses,
			["wins"] = s.wins, ["battles"] = s.battles, ["characterId"] = c.id };
	}

	static Stat Weekly(Character c)
	{
		// Keyed by ISO year and week, so days at the turn of the year fall in the right week.
		string week = ISOWeek.GetYear(DateTime.UtcNow) + "-" + ISOWeek.GetWeekOfYear(DateTime.UtcNow);
		// The statistic resets lazily, the first time it is read in a new week; the old week's
		// numbers are dropped.
		if (c.week != week) { c.week = week; c.weekly = new Stat { id = NewId() }; }
		return c.weekly;
	}

	static JsonObject Top(bool weekly)
	{
		// Only characters with at least one battle are listed, by wins and then kills, top 100. In
		// the weekly list, Weekly may reset a character's statistic as it is read.
		var entries = characters.Select(c => new { c, s = weekly ? Weekly(c) : c.stat }).Where(e => e.s.battles > 0)
			.OrderByDescending(e => e.s.wins).ThenByDescending(e => e.s.kills).Take(100)
			.Select(e => (JsonNode)new JsonObject { ["_id"] = e.s.id, ["etag"] = "", ["__v"] = 0, ["name"] = e.c.name, ["deaths"] = e.s.deaths, ["kills"] = e.s.kills,
				["loses"] = e.s.loses, ["wins"] = e.s.wins, ["battles"] = e.s.battles, ["characterId"] = new JsonObject { ["_id"] = e.c.id, ["etag"] = "", ["__v"] = 0, ["name"] = e.c.name } });
		// The _id tells the two lists apart; each entry nests the character's id and name under
		// characterId.
		return new JsonObject { ["_id"] = weekly ? "weekly" : "global", ["etag"] = "", ["__v"] = 0, ["top"] = Arr(entries) };
	}

	static JsonObject State()
	{
		// The whole in-memory state, for tests to check after they have driven the client.
		return new JsonObject
		{
			["characters"] = Arr(characters.Select(c => (JsonNode)new JsonObject { ["accessToken"] = c.token, ["character"] = CharacterJson(c),
				["shipsets"] = Arr(c.shipsets.Select(s => ShipsetJson(c, s))), ["battlestatistic"] = StatJson(c, c.stat), ["weekly"] = StatJson(c, Weekly(c)),
				["battles"] = Arr(c.battles.Select(b => b.DeepClone())), ["transactions"] = Arr(c.transactions.Select(t => t.DeepClone())) })),
			["battlesPushed"] = Arr(battlesPushed.Select(b => b.DeepClone())),
			["supportMails"] = Arr(supportMails.Select(m => m.DeepClone())),
			["matchmaking"] = Matchmaking.StatusJson(),
		};
	}

	// ------------------------------------------------ the catalogue (game.json, read afresh so an edit shows at once)

	static IEnumerable<JsonObject> Items(string list) { return (JsonNode.Parse(ReadData("game.json"))[list]?.AsArray() ?? new JsonArray()).Select(n => n.AsObject()); }
	/// <summary>
	/// Gives null when the list or the id is missing.
	/// </summary>
	static JsonObject Find(string list, string id) { return Items(list).FirstOrDefault(n => (string)n["_id"] == id); }
	/// <summary>
	/// An item with no currencyId, or one not in the list, is priced in CR.
	/// </summary>
	static string CurrencyName(JsonObject item) { return (string)Find("currencies", (string)item["currencyId"])?["name"] ?? "CR"; }
	/// <summary>
	/// Null when game.json has no currency of that name; the transaction then gets a null
	/// currencyId.
	/// </summary>
	static string CurrencyId(string name) { return (string)Items("currencies").FirstOrDefault(n => (string)n["name"] == name)?["_id"]; }
	/// <summary>
	/// A ship is empty if it is EMPTY_SHIP or its catalogue name contains "empty-ship". Any other
	/// id not in the catalogue counts as a real ship.
	/// </summary>
	static bool IsEmptyShip(string shipId) { return shipId == EMPTY_SHIP || ((string)Find("ships", shipId)?["name"] ?? "").Contains("empty-ship"); }

	// ------------------------------------------------ money and the transactions log

	static void Add(Character c, string currency, double value, string product, string productType)
	{
		// Every currency name other than "CR" goes to crystallit.
		if (currency == "CR") c.credits += value; else c.crystallit += value;
		// Transactions are stored newest first, and the balance is the one after this change.
		c.transactions.Insert(0, new JsonObject { ["_id"] = NewId(), ["etag"] = "", ["__v"] = 0, ["balance"] = currency == "CR" ? c.credits : c.crystallit,
			["product"] = product, ["productType"] = productType, ["value"] = value, ["currencyId"] = CurrencyId(currency), ["characterId"] = c.id, ["date"] = Now() });
	}

	static void Pay(Character c, string currency, int price, string product, string productType)
	{
		// The check comes before any change, so a character with 150 CR buying at 200 gets
		// "not-enough" and keeps its 150.
		if ((currency == "CR" ? c.credits : c.crystallit) < price) throw new Fail(400, "not-enough");
		Add(c, currency, -price, product, productType);
	}

	/// <summary>
	/// Uses the item's own currency and price, and logs it under the item's id.
	/// </summary>
	static void Pay(Character c, JsonObject item, string productType) { Pay(c, CurrencyName(item), (int)item["price"], (string)item["_id"], productType); }

	// A sale gives back the price less the sell tax, in the item's own currency.
	static void Refund(Character c, JsonObject item, string productType)
	{
		// For a price of 1000, Floor(1000 × 0.7) gives back 700.
		Add(c, CurrencyName(item), Math.Floor((int)item["price"] * (1 - SELL_TAX)), (string)item["_id"], productType);
	}

	// ------------------------------------------------ shipsets

	static Shipset Current(Character c) { return c.shipsets.FirstOrDefault(s => s.active) ?? c.shipsets[0]; }

	static JsonObject ShipsetJson(Character c, Shipset s)
	{
		// currentShipSetId in CharacterJson and active here both come from the same Shipset
		// objects.
		return new JsonObject { ["_id"] = s.id, ["etag"] = "", ["__v"] = 0, ["active"] = s.active, ["shipId"] = s.shipId, ["name"] = s.name, ["characterId"] = c.id,
			["subsystems"] = Arr(s.subsystems.Select(x => (JsonNode)x)), ["weapons"] = Arr(s.weapons.Select(x => (JsonNode)x)) };
	}

	// A ship comes with as many empty weapon and subsystem slots as its fighter model has.
	static Shipset NewShipset(Character c, string shipId, Shipset into = null)
	{
		JsonObject ship = Find("ships", shipId);
		// An unknown ship or fighter model gives zero slots, not an error.
		JsonObject fighter = ship == null ? null : Find("shipfighters", (string)ship["shipFighterId"]);
		// When a shipset is passed in, its id, name and active flag stay and only the ship and
		// slots change. A new one is named from the count, so the third becomes "shipset3".
		into = into ?? new Shipset { id = NewId(), name = "shipset" + (c.shipsets.Count + 1) };
		into.shipId = shipId;
		// Every slot starts empty, so any modules the shipset held are gone; callers that sell
		// must refund them first.
		into.weapons = Enumerable.Repeat(EMPTY_WEAPON, fighter == null ? 0 : (int)fighter["weaponSlots"]).ToArray();
		into.subsystems = Enumerable.Repeat(EMPTY_SUBSYSTEM, fighter == null ? 0 : (int)fighter["subsystemSlots"]).ToArray();
		return into;
	}

	// The first extra slot costs 100 000 CR, the later ones 500 CRY, as UIOutfitting.BuyNewShipset shows.
	static JsonObject AddShipset(Character c)
	{
		// The limit is checked before payment, so a sixth slot fails without charging.
		if (c.shipsets.Count >= SHIP_SLOT_MAX) throw new Fail(400, "shipSlotMaxCount");
		if (c.shipsets.Count < 2) Pay(c, "CR", 100000, "shipset", "shipset"); else Pay(c, "CRY", 500, "shipset", "shipset");
		// The new slot holds the empty ship with no module slots, and it is not made active.
		Shipset s = NewShipset(c, EMPTY_SHIP);
		c.shipsets.Add(s);
		return ShipsetJson(c, s);
	}

	// The ship goes into the current slot, which must be empty: UIOutfitting sells the old ship first.
	static JsonObject BuyShip(Character c, string ship)
	{
		// The field is tried as a ship id first and then as a ship name.
		JsonObject info = Find("ships", ship) ?? Items("ships").FirstOrDefault(n => (string)n["name"] == ship) ?? throw new Fail(404, "ship not found");
		Shipset s = Current(c);
		if (IsEmptyShip((string)info["_id"])) throw new Fail(400, "ship is not selected");
		if (!IsEmptyShip(s.shipId)) throw new Fail(400, "selected_slot_already_in_use");
		// Payment comes before the slot changes, so a failed payment leaves the slot empty.
		Pay(c, info, "ship");
		NewShipset(c, (string)info["_id"], s);
		return ShipsetJson(c, s);
	}

	// Selling the current ship sells its modules with it and leaves the slot empty. Keeping one ship is the client's own
	// check on its SELL button: its replace order sells the only ship before the new one is bought.
	static JsonObject SellShip(Character c)
	{
		Shipset s = Current(c);
		if (IsEmptyShip(s.shipId)) throw new Fail(400, "selected_slot_is_empty");
		Refund(c, Find("ships", s.shipId), "ship");
		// Each fitted module is refunded on its own, with the sell tax.
		foreach (string m in s.weapons.Concat(s.subsystems).Where(m => m != EMPTY_WEAPON && m != EMPTY_SUBSYSTEM))
			Refund(c, Find("modules", m), "module");
		// The slot keeps its id and active flag but holds the empty ship, with no module slots.
		NewShipset(c, EMPTY_SHIP, s);
		return ShipsetJson(c, s);
	}

	static JsonObject SelectShipset(Character c, string shipsetId)
	{
		Shipset s = c.shipsets.FirstOrDefault(x => x.id == shipsetId) ?? throw new Fail(404, "shipset not found");
		// Exactly one shipset ends up active.
		foreach (Shipset x in c.shipsets) x.active = x == s;
		return ShipsetJson(c, s);
	}

	// slotId is the index in the weapons or subsystems of the current shipset, as the module is a weapon or not.
	static string[] Slots(Character c, JsonObject module, string slotId, out int slot)
	{
		Shipset s = Current(c);
		if (IsEmptyShip(s.shipId)) throw new Fail(400, "ship is not selected");
		// The shipset's own array is returned, so a write through it changes the stored shipset.
		string[] slots = (bool)module["isWeapon"] ? s.weapons : s.subsystems;
		// With three weapon slots, "2" is accepted and "3", "-1" or "x" fail; all of these use the
		// "selected_slot_is_empty" message.
		if (!int.TryParse(slotId, out slot) || slot < 0 || slot >= slots.Length) throw new Fail(400, "selected_slot_is_empty");
		return slots;
	}

	static JsonObject BuyModule(Character c, string moduleId, string slotId)
	{
		JsonObject module = Find("modules", moduleId) ?? throw new Fail(404, "module not found");
		int slot;
		string[] slots = Slots(c, module, slotId, out slot);
		// A slot is free only when it holds one of the two empty ids.
		if (slots[slot] != EMPTY_WEAPON && slots[slot] != EMPTY_SUBSYSTEM) throw new Fail(400, "selected_slot_already_in_use");
		Pay(c, module, "module");
		slots[slot] = moduleId;
		return ShipsetJson(c, Current(c));
	}

	static JsonObject SellModule(Character c, string moduleId, string slotId)
	{
		JsonObject module = Find("modules", moduleId) ?? throw new Fail(404, "module not found");
		int slot;
		string[] slots = Slots(c, module, slotId, out slot);
		// The slot has to hold exactly this module, so the wrong id in a filled slot is refused
		// too.
		if (slots[slot] != moduleId) throw new Fail(400, "selected_slot_is_empty");
		Refund(c, module, "module");
		// The slot goes back to the empty id of its kind.
		slots[slot] = (bool)module["isWeapon"] ? EMPTY_WEAPON : EMPTY_SUBSYSTEM;
		return ShipsetJson(c, Current(c));
	}

	// ------------------------------------------------ the store

	static JsonObject PurchaseCR(Character c, string productId)
	{
		if (productId == null || !crPackCost.ContainsKey(productId)) throw new Fail(400, "unknown product");
		Pay(c, "CRY", crPackCost[productId], productId, "store");
		// The CR amount comes from the id: "250000cr" costs 550 CRY and adds 250000 CR, logged as
		// two transactions.
		Add(c, "CR", int.Parse(productId.Replace("cr", "")), productId, "store");
		return CharacterJson(c);
	}

	// A licence bought while another runs extends it.
	static JsonObject License(Character c, string licenseId)
	{
		if (licenseId == null || !licenseCost.ContainsKey(licenseId)) throw new Fail(400, "unknown product");
		Pay(c, "CRY", licenseCost[licenseId], licenseId, "store");
		// The new days count from the current end while the licence still runs, and from now once
		// it has run out: with three days left, a "7days" licence ends ten days from now.
		DateTime from = Premium(c) ? DateTime.Parse(c.premiumDate, null, DateTimeStyles.RoundtripKind) : DateTime.UtcNow;
		// The days are the first number in the id: "30days" gives 30 and "1day" gives 1.
		c.premiumDate = from.AddDays(int.Parse(Regex.Match(licenseId, @"\d+").Value)).ToString("o");
		return CharacterJson(c);
	}

	static JsonObject Consumable(Character c, string productId, int count)
	{
		if (productId == null || !kitCost.ContainsKey(productId)) throw new Fail(400, "unknown product");
		// Buying costs CRY; spending is free but needs at least one kit in stock.
		if (count > 0) Pay(c, "CRY", kitCost[productId], productId, "store");
		else if ((productId == "repairkit" ? c.repairskit : c.shieldkit) <= 0) throw new Fail(400, "not-enough");
		// count is +1 for a purchase and -1 for a spend; any id other than "repairkit" changes
		// shieldkit.
		if (productId == "repairkit") c.repairskit += count; else c.shieldkit += count;
		return CharacterJson(c);
	}

	// The store's receipt names the product; CRY packs give the CRY in their name. A receipt counts once.
	static JsonObject PurchaseCRY(Character c, string receipt)
	{
		// A receipt is accepted if it has a "<n>cry" word or an "offer_" word: one holding
		// "500cry" adds 500 CRY.
		Match m = Regex.Match(receipt ?? "", @"\b(\d+)cry\b|\boffer_\w+");
		// The receipt is recorded only when it matches, and a receipt seen before, from any
		// character, is refused.
		if (!m.Success || !receiptsUsed.Add(receipt)) throw new Fail(400, "not-auth-purchase");
		// An offer receipt is accepted and used up but adds nothing here.
		if (m.Groups[1].Success) Add(c, "CRY", int.Parse(m.Groups[1].Value), m.Value, "store");
		return CharacterJson(c);
	}

	// ------------------------------------------------ battles

	// The battle host posts every human's result at the end of a round; a premium licence adds half again.
	static JsonObject PushBattles(Request q)
	{
		// The results come as a JSON array in the form field "battles"; without it nothing is
		// recorded, but the battle is still unblocked below.
		JsonArray pushed = JsonNode.Parse(q.Field("battles") ?? "[]").AsArray();
		battlesPushed.Add(pushed.DeepClone());
		foreach (JsonNode b in pushed)
		{
			// Each result names its player in characterId; unknown ids are logged and skipped.
			Character c = characters.FirstOrDefault(x => x.id == (string)b["characterId"]);
			if (c == null) { Console.WriteLine("battle result for unknown character " + b["characterId"]); continue; }
			// With a licence, 1000 credits become 1500 and 333 exp becomes 499, because (int)
			// drops the half.
			double boost = Premium(c) ? 1.5 : 1;
			var battle = new JsonObject { ["_id"] = NewId(), ["etag"] = "", ["__v"] = 0, ["bonus"] = false, ["win"] = (bool)b["win"],
				["credits"] = (int)((int)b["credits"] * boost), ["exp"] = (int)((int)b["exp"] * boost), ["deaths"] = (int)b["deaths"], ["kills"] = (int)b["kills"],
				["characterId"] = c.id, ["date"] = Now() };
			// Battles are stored newest first with bonus false, so BattleBonus can pay once.
			c.battles.Insert(0, battle);
			c.exp += (int)battle["exp"];
			// The credits go through Add, logged as a "mission" transaction under the battle's id.
			Add(c, "CR", (int)battle["credits"], (string)battle["_id"], "mission");
			// Each result counts in both the overall and the weekly statistic.
			foreach (Stat s in new[] { c.stat, Weekly(c) })
			{
				s.battles++;
				s.kills += (int)b["kills"];
				s.deaths += (int)b["deaths"];
				if ((bool)b["win"]) s.wins++; else s.loses++;
			}
		}
		// The round is over, so the battle takes players again.
		Matchmaking.Unblock();
		// Unblock clears every blocked port, not just the one that posted.
		return new JsonObject();
	}

	// Once per battle: 30% of its credits and 3% of its exp, as UIDetailedBattleResult adds on its side.
	static JsonObject BattleBonus(Character c, string battleId)
	{
		JsonObject battle = c.battles.FirstOrDefault(b => (string)b["_id"] == battleId) ?? throw new Fail(404, "battle not found");
		// The stored flag is what stops a second bonus for the same battle.
		if ((bool)battle["bonus"]) throw new Fail(400, "bonus already received");
		battle["bonus"] = true;
		// For 250 exp and 1000 credits, the bonus is (int)7.5 = 7 exp and 300 credits.
		c.exp += (int)((int)battle["exp"] * 0.03);
		Add(c, "CR", (int)((int)battle["credits"] * 0.3), battleId, "mission");
		// The reply is a copy, so the stored battle cannot be changed through it.
		return (JsonObject)battle.DeepClone();
	}
}

// ---------------------------------------------------------------- matchmaking

static class Matchmaking
{
	/// <summary>
	/// One connected client. character stays null until a verify message succeeds; state moves
	/// between "idle", "queue" and "battle".
	/// </summary>
	class Peer
	{
		public TcpClient tcp;
		public Character character;
		public string state = "idle";
	}

	public static string battleHost, map;
	public static int battlePort;
	/// <summary>
	/// Holds unverified connections too; counts, broadcasts and chat skip those whose character is
	/// null.
	/// </summary>
	static readonly List<Peer> peers = new List<Peer>();
	/// <summary>
	/// Only battlePort is ever checked, since all players go to the one battle host.
	/// </summary>
	static readonly HashSet<int> blocked = new HashSet<int>();
	// BattlesMessageType values: verify must be 0 (BattlesClient never sets it); the rest are read from the game's enum.
	static int verify = 0, status = 1, join = 2, leave = 3, chat = 4;

	/// <summary>
	/// Comments are stripped first, so a commented-out member does not count. Values follow C#: a
	/// member with no value gets one more than the last, so "verify, status = 5, join" gives 0, 5
	/// and 6.
	/// </summary>
	public static void ReadMessageTypes(string file)
	{
		if (!File.Exists(file)) return;
		string text = Regex.Replace(File.ReadAllText(file), @"//[^\n]*|/\*.*?\*/", "", RegexOptions.Singleline);
		Match body = Regex.Match(text, @"enum\s+BattlesMessageType\s*\{([^}]*)\}");
		int next = 0;
		foreach (string member in body.Groups[1].Value.Split(',').Select(x => x.Trim()).Where(x => x != ""))
		{
			string[] parts = member.Split('=');
			// An explicit value must be a plain decimal number, or int.Parse throws.
			int value = parts.Length > 1 ? int.Parse(parts[1].Trim()) : next;
			next = value + 1;
			// Members with other names are skipped but still move the count on.
			switch (parts[0].Trim())
			{
				case "verify": verify = value; break;
				case "status": status = value; break;
				case "join": join = value; break;
				case "leave": leave = value; break;
				case "chat": chat = value; break;
			}
		}
	}

	public static void Listen(int port)
	{
		var listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		new Thread(() =>
		{
			while (true)
			{
				var peer = new Peer { tcp = listener.AcceptTcpClient() };
				// Each peer gets its own thread, which blocks on reading its socket.
				new Thread(() => Read(peer)) { IsBackground = true }.Start();
			}
		}) { IsBackground = true }.Start();
		// Every ten seconds, starting ten seconds after start, all verified peers get the player
		// counts, under the same lock as the HTTP handlers.
		new Timer(_ => { lock (Backend.gate) Broadcast(); }, null, 10000, 10000);
	}

	// Messages come as bare JSON objects with no delimiter, possibly several in one read or split across reads.
	static void Read(Peer p)
	{
		// The peer is added under the lock, because Broadcast and chat go through the list from
		// other threads.
		lock (Backend.gate) peers.Add(p);
		try
		{
			Stream s = p.tcp.GetStream();
			// The decoder keeps a UTF-8 character cut off at the end of one read and finishes it
			// in the next.
			Decoder decoder = Encoding.UTF8.GetDecoder();
			var buffer = new byte[65536];
			var chars = new char[65536];
			string pending = "";
			int n;
			while ((n = s.Read(buffer, 0, buffer.Length)) > 0)
			{
				string text = pending + new string(chars, 0, decoder.GetChars(buffer, 0, n, chars, 0));
				int end = 0;
				// The pattern matches a whole {...} object: the balancing group d counts nested
				// braces, and quoted strings, with their escapes, are skipped so braces inside
				// them do not count.
				foreach (Match m in Regex.Matches(text, @"\{(?>""(?:[^""\\]|\\.)*""|[^{}""]+|\{(?<d>)|\}(?<-d>))*(?(d)(?!))\}"))
				{
					Handle(p, m.Value);
					end = m.Index + m.Length;
				}
				// Text before the next '{' after the last object is dropped: after `{"a":1} {"b":`
				// only `{"b":` is kept for the next read.
				int open = text.IndexOf('{', end);
				pending = open < 0 ? "" : text.Substring(open);
			}
		}
		catch (Exception ex)
		{
			Console.WriteLine("matchmaking: " + ex.Message);
		}
		// When a connection ends, however it ends, the peer is removed and the others get the new
		// counts.
		lock (Backend.gate)
		{
			peers.Remove(p);
			Broadcast();
		}
		p.tcp.Close();
		Console.WriteLine("{0} matchmaking: {1} disconnected", DateTime.Now.ToString("HH:mm:ss"), p.character?.name ?? "unverified client");
	}

	static void Handle(Peer p, string json)
	{
		JsonNode message;
		try { message = JsonNode.Parse(json); }
		catch (Exception) { Console.WriteLine("matchmaking: not JSON: " + json); return; }
		// A message with no messageType counts as 0, which is verify unless the enum gives 0 to
		// another type.
		int type = message["messageType"] == null ? 0 : (int)message["messageType"];
		lock (Backend.gate)
		{
			if (type == verify)
			{
				// Verify can be sent again; a failed one clears any character set before.
				p.character = Backend.ByToken((string)message["accessToken"], (string)message["verifyToken"]);
				// With a required version, a message that lacks a version is refused too.
				bool versionOk = Backend.requiredVersion == null || (string)message["version"] == Backend.requiredVersion;
				Console.WriteLine("{0} matchmaking: verify {1}", DateTime.Now.ToString("HH:mm:ss"), p.character != null && versionOk ? "ok for " + p.character.name : "refused");
				if (p.character == null || !versionOk)
				{
					p.character = null;
					// The shutdown makes the next read return 0, so Read's loop ends and the peer
					// is removed.
					p.tcp.Client.Shutdown(SocketShutdown.Both);
					return;
				}
				// Counts go out at once, so every peer sees the new player.
				Broadcast();
				return;
			}
			// Until verify succeeds, every other message is ignored.
			if (p.character == null) return;
			if (type == join)
			{
				p.state = "queue";
				// While the battle's port is blocked, the player stays queued; Unblock sends them
				// in when the round's results arrive.
				if (!blocked.Contains(battlePort)) SendJoin(p);
				Console.WriteLine("{0} matchmaking: {1} joins, {2}", DateTime.Now.ToString("HH:mm:ss"), p.character.name, p.state == "battle" ? "sent to " + battleHost + ":" + battlePort + " " + map : "queued (battle blocked)");
				Broadcast();
			}
			else if (type == leave)
			{
				// Leave sets idle from any state, including battle.
				p.state = "idle";
				Console.WriteLine("{0} matchmaking: {1} leaves", DateTime.Now.ToString("HH:mm:ss"), p.character.name);
				Broadcast();
			}
			else if (type == chat)
			{
				// Chat goes to every verified peer, the sender included, and carries only the
				// text, without the sender's name.
				foreach (Peer other in peers.Where(x => x.character != null))
					Send(other, new JsonObject { ["messageType"] = chat, ["message"] = (string)message["message"] });
			}
		}
	}

	static void SendJoin(Peer p)
	{
		p.state = "battle";
		// Tells the client where to play: the battle host, port and map from the command line.
		Send(p, new JsonObject { ["messageType"] = join, ["host"] = battleHost, ["port"] = battlePort, ["map"] = map });
	}

	static void Send(Peer p, JsonObject message)
	{
		// Errors are logged and not thrown, so one dead peer does not stop a broadcast to the
		// rest. Messages go without delimiters, as Read expects them.
		try { p.tcp.GetStream().Write(Encoding.UTF8.GetBytes(message.ToJsonString())); }
		catch (Exception ex) { Console.WriteLine("matchmaking send: " + ex.Message); }
	}

	public static JsonObject StatusJson()
	{
		int inBattles = peers.Count(x => x.character != null && x.state == "battle");
		return new JsonObject { ["messageType"] = status, ["playersOnline"] = peers.Count(x => x.character != null),
			["playersInQueue"] = peers.Count(x => x.character != null && x.state == "queue"), ["playersInBattles"] = inBattles,
			["battlesOnline"] = inBattles > 0 ? 1 : 0, ["blockedPorts"] = new JsonArray(blocked.Select(x => (JsonNode)x).ToArray()) };
	}

	static void Broadcast()
	{
		JsonObject message = StatusJson();
		// Clients are sent the counts without the blocked ports.
		message.Remove("blockedPorts");
		foreach (Peer p in peers.Where(x => x.character != null)) Send(p, (JsonObject)message.DeepClone());
	}

	// The battle host asks, as a form field "battle" holding its port, that no more players be sent to it this round.
	public static Response HandleBlock(Request q)
	{
		int port;
		// The port is read from the form or the query; any number is accepted, even one other than
		// battlePort.
		if (!int.TryParse(q.Field("battle"), out port)) return Backend.Error(400, "no battle port");
		// The lock is needed because this runs on an HTTP thread, outside Backend.Handle's lock.
		lock (Backend.gate) blocked.Add(port);
		Console.WriteLine("{0} matchmaking: battle on port {1} blocked to new joins", DateTime.Now.ToString("HH:mm:ss"), port);
		// Unlike Backend's answers, this one carries no Etag.
		return new Response { body = "{}" };
	}

	// Players who queued while the battle was blocked are sent in once it opens again.
	public static void Unblock()
	{
		// Called from PushBattles, which already holds gate.
		blocked.Clear();
		foreach (Peer p in peers.Where(x => x.character != null && x.state == "queue")) SendJoin(p);
		Broadcast();
	}
}
