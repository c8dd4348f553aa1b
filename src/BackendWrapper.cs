/*
 * Wraps the game backend's HTTP routes: each public method builds a URL from Host and a route
 * constant, fills a WWWForm and a header dictionary, and hands them to the inherited
 * StartRequestProcess, whose response callback parses the body with LitJson and passes the typed
 * result to the caller's callback. The lookup methods that send If-None-Match keep their last
 * result in PlayerPrefs, keyed by the full URL, so a 304 reply hands back the stored object. The
 * form-sending methods return the parsed reply and never touch that store. Token-carrying calls
 * read an HttpAuth of the kind the two auth methods return.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

/// <summary>
/// Gets StartRequestProcess from HttpTransport; the overloads used here take a form with headers,
/// headers alone, or a form alone, then an error callback, an argument passed as null on every call
/// here, and the response callback.
/// </summary>
public class BackendWrapper : HttpTransport
{
	/// <summary>
	/// Assigned in the Inspector; every URL except BlockBattleRequest's is read through Host from
	/// this, so it must be set before any other request is made.
	/// </summary>
	[SerializeField]
	protected ServerSettings serverSettings;

	private const string ROOT = "/";
	private const string DESCRIPTION = "data/descriptions";
	private const string GAME_FULL = "data/game";
	private const string GOOGLE_AUTH = "auth";
	private const string GUEST_AUTH = "guestauth";
	private const string CHARACTER_FULL = "character/full";
	private const string CHARACTER = "character";
	private const string BATTLE = "battle";
	private const string BATTLE_BONUS = "battlebonus";
	private const string BATTLE_STATISTIC = "battlestatistic";
	private const string BATTLE_STATISTIC_WEEKLY = "battlestatistic/weekly";
	private const string BATTLE_STATISTIC_GLOBAL_TOP = "battlestatistic/global";
	private const string BATTLE_STATISTIC_WEEKLY_TOP = "tournament/weekly";
	private const string TRANSACTION = "transaction";
	private const string CURRENT_SHIPSET = "shipset/current";
	private const string SHIPSET_CHARACTER_ACTIVE = "shipset/characteractive";
	private const string SHIPSET = "shipset";
	private const string BUY = "buy";
	private const string SELL = "sell";
	private const string SELECT = "select";
	private const string MODULE = "module";
	private const string SUPPORT = "support";
	private const string PURCHASE_CR = "purchase/cr";
	private const string PURCHASE_CRY = "purchase/cry";
	private const string PURCHASE_LICENSE = "purchase/license";
	private const string PURCHASE_CONSUMABLE = "purchase/consumables";
	private const string SPEND_CONSUMABLE = "spend/consumables";

	public BackendWrapper() : base()
	{

	}

	/// <summary>
	/// Re-reads the settings on each access, so a changed backend host takes effect on the next
	/// request; with host "h", DescriptionDataRequest targets "h/data/descriptions".
	/// </summary>
	public string Host
	{
		get 
		{
			return GetServerSettings().GetBackendHost();
		}
	}

	public ServerSettings GetServerSettings()
	{
		return serverSettings;
	}

	public void BlockBattleRequest(int battlePort, Action callback)
	{
		string requestPath = "http://localhost:" + ApplicationManager.Instance.blockBattlePort;

		WWWForm form = new WWWForm();
		form.AddField(BATTLE, battlePort);

		Dictionary<string, string> headers = form.headers;
		headers.Add("version", Application.version);

		// No error callback is passed, and the reply body is ignored: the callback only signals
		// that a response arrived.
		StartRequestProcess(requestPath, form, headers, null, null, response =>
			{
				if(callback != null)
				{
					callback();
				}
			}
		);
	}

	/// <summary>
	/// Conditional fetch of the description data; the other cached lookups below repeat these steps
	/// with their own route and result type.
	/// </summary>
	public void DescriptionDataRequest(Action<Exception> error, Action<HttpDescriptionData> callback)
	{
		string requestPath = Host + "/" + DESCRIPTION;
		// The PlayerPrefs key is the full URL including Host, so each backend host keeps its own
		// cached copy.
		string textData = PlayerPrefs.GetString(requestPath, string.Empty);
		// With nothing stored, a fresh object supplies the etag sent below, so the server has no
		// matching tag and should send a full body.
		HttpDescriptionData description = string.IsNullOrEmpty(textData) ? new HttpDescriptionData() : JsonMapper.ToObject<HttpDescriptionData>(textData);

		WWWForm form = new WWWForm();

		Dictionary<string, string> headers = form.headers;
		headers.Add("version", Application.version);
		// Sends the stored etag so the server can answer 304 when its data is unchanged;
		// Dictionary.Add throws if a header of this name is already present.
		headers.Add("If-None-Match", description.etag);

		StartRequestProcess(requestPath, headers, error, null, response => 
		{
			// Only this exact status line counts as "unchanged"; any other status text, including
			// another protocol version, takes the parse branch.
			if(response.responseHeaders["STATUS"] == "HTTP/1.1 304 Not Modified")
			{
				if(callback != null)
				{
					callback(description);
				}
			}
			else
			{
				// Replaces the cached object with the new body; a malformed body throws here
				// inside the response callback, before the cache is written.
				description = JsonMapper.ToObject<HttpDescriptionData>(response.text);
				// Keeps the new tag inside the object, so the serialized copy saved next carries
				// it into the next request's If-None-Match.
				description.etag = response.responseHeaders["Etag"];
				// Persists under the same URL key read above, so the next call, even after a
				// restart, starts from this copy.
				PlayerPrefs.SetString(requestPath, JsonMapper.ToJson(description));
				if(callback != null)
				{
					callback(description);
				}
			}
		});
	}

	/// <summary>
	/// Same conditional fetch as DescriptionDataRequest, for the full game data under the
	/// "data/game" key.
	/// </summary>
	public void FullGameDataRequest(Action<Exception> error, Action<HttpFullGameData> callback)
	{
		string requestPath = Host + "/" + GAME_FULL;
		string textData = PlayerPrefs.GetString(requestPath, string.Empty);
		HttpFullGameData gameData = string.IsNullOrEmpty(textData) ? new HttpFullGameData() : JsonMapper.ToObject<HttpFullGameData>(textData);

		WWWForm form = new WWWForm();

		Dictionary<string, string> headers = form.headers;
		headers.Add("version", Application.version);

		headers.Add("If-None-Match", gameData.etag);

		StartRequestProcess(requestPath, headers, error, null, response => 
		{
			if(response.responseHeaders["STATUS"] == "HTTP/1.1 304 Not Modified")
			{
				if(callback != null)
				{
					callback(gameData);
				}
			}
			else
			{
				gameData = JsonMapper.ToObject<HttpFullGameData>(response.text);
				gameData.etag = response.responseHeaders["Etag"];
				PlayerPrefs.SetString(requestPath, JsonMapper.ToJson(gameData));
				if(callback != null)
				{
					callback(gameData);
				}
			}
		});
	}

	/// <summary>
	/// Sends four form fields and no token headers; the reply is parsed into an HttpAuth, the type
	/// whose tokens the authenticated requests below put into their headers.
	/// </summary>
	public void GoogleAuthRequest(string notificationId, string userName, string authCode, string userId, Action<Exception> error, Action<HttpAuth> callback)
	{
		string requestPath = Host + "/" + GOOGLE_AUTH;

		WWWForm form = new WWWForm();

		Dictionary<string, string> headers = form.headers;
		form.AddField("notificationId", notificationId);
		form.AddField("userName", userName);
		form.AddField("authCode", authCode);
		form.AddField("userId", userId);
		headers.Add("version", Application.version);

		StartRequestProcess(requestPath, form, headers, error, null, response => 
		{
			if(callback != null)
			{
				// The reply is parsed only when a callback is supplied; with a null callback the
				// body is dropped.
				callback(JsonMapper.ToObject<HttpAuth>(response.text));
			}
		});
	}

	/// <summary>
	/// Same as GoogleAuthRequest but sends only the notification id, to the "guestauth" route.
	/// </summary>
	public void GuestAuthRequest(string notificationId, Action<Exception> error, Action<HttpAuth> callback)
	{
		string requestPath = Host + "/" + GUEST_AUTH;
		
		WWWForm form = new WWWForm();
		
		Dictionary<string, string> headers = form.headers;
		form.AddField("notificationId", notificationId);
		headers.Add("version", Application.version);
		
		StartRequestProcess(requestPath, form, headers, error, null, response => 
		{
			if(callback != null)
			{
				callback(JsonMapper.ToObject<HttpAuth>(response.text));
			}
		});
	}

	/// <summary>
	/// Conditional fetch of the full character, cached under "character/full", a key separate from
	/// CharacterRequest's "character" entry.
	/// </summary>
	[Obsolete]
	public void FullCharacterDataRequest(HttpAuth httpAuth, Action<Exception> error, Action<HttpFullCharacter> callback)
	{
		string requestPath = Host + "/" + CHARACTER_FULL;
		string textData = PlayerPrefs.GetString(requestPath, string.Empty);
		HttpFullCharacter characterData = string.IsNullOrEmpty(textData) ? new HttpFullCharacter() : JsonMapper.ToObject<HttpFullCharacter>(textData);

		WWWForm form = new WWWForm();
		
		Dictionary<string, string> headers = form.headers;
		// Both tokens come from the caller's HttpAuth, so a null httpAuth throws here before any
		// request is started.
		headers.Add("verification-token", httpAuth.verifyToken);
		headers.Add("access-token", httpAuth.accessToken);
		headers.Add("version", Application.version);


		headers.Add("If-None-Match", characterData.etag);

		StartRequestProcess(requestPath, headers, error, null, response => 
		{
			if(response.responseHeaders["STATUS"] == "HTTP/1.1 304 Not Modified")
			{
				if(callback != null)
				{
					callback(characterData);
				}
			}
			else
			{
				characterData = JsonMapper.ToObject<HttpFullCharacter>(response.text);
				characterData.etag = response.responseHeaders["Etag"];
				PlayerPrefs.SetString(requestPath, JsonMapper.ToJson(characterData));
				if(callback != null)
				{
					callback(characterData);
				}
			}
		});
	}

	/// <summary>
	/// Conditional fetch of the character; the purchase, spend and license methods also return
	/// HttpCharacter but do not update this cache, so a later call here still sends the older etag
	/// and relies on the server to answer with a full body.
	/// </summary>
	public void CharacterRequest(HttpAuth httpAuth, Action<Exception> error, Action<HttpCharacter> callback)
	{
		string requestPath = Host + "/" + CHARACTER;
		string textData = PlayerPrefs.GetString(requestPath, string.Empty);
		HttpCharacter characterData = string.IsNullOrEmpty(textData) ? new HttpCharacter() : JsonMapper.ToObject<HttpCharacter>(textData);
		
		WWWForm form = new WWWForm();
		
		Dictionary<string, string> headers = form.headers;
		headers.Add("verification-token", httpAuth.verifyToken);
		headers.Add("access-token", httpAuth.accessToken);
		headers.Add("version", Application.version);
		
		
		headers.Add("If-None-Match", characterData.etag);
		
		StartRequestProcess(requestPath, headers, error, null, response => 
		                    {
			if(response.responseHeaders["STATUS"] == "HTTP/1.1 304 Not Modified")
			{
				if(callback != null)
				{
					callback(characterData);
				}
			}
			else
			{
				characterData = JsonMapper.ToObject<HttpCharacter>(response.text);
				characterData.etag = response.responseHeaders["Etag"];
				PlayerPrefs.SetString(requestPath, JsonMapper.ToJson(characterData));
				if(callback != null)
				{
					callback(characterData);
				}
			}
		});
	}

	/// <summary>
	/// Conditional fetch of the battle list; the body is a bare JSON array rather than an object.
	/// </summary>
	public void BattlesRequest(HttpAuth httpAuth, Action<Exception> error, Action<HttpBattles> callback)
	{
		string requestPath = Host + "/" + BATTLE;
		string textData = PlayerPrefs.GetString(requestPath, string.Empty);
		HttpBattles battlesData = string.IsNullOrEmpty(textData) ? new HttpBattles() : JsonMapper.ToObject<HttpBattles>(textData);
		
		WWWForm form = new WWWForm();
		
		Dictionary<string, string> headers = form.headers;
		headers.Add("verification-token", httpAuth.verifyToken);
		headers.Add("access-token", httpAuth.accessToken);
		headers.Add("version", Application.version);
		
		
		headers.Add("If-None-Match", battlesData.etag);
		
		StartRequestProcess(requestPath, headers, error, null, response => 
		                    {
			if(response.responseHeaders["STATUS"] == "HTTP/1.1 304 Not Modified")
			{
				if(callback != null)
				{
					callback(battlesData);
				}
			}
			else
			{
				// The array is placed into the existing wrapper (cached or new) and only then is
				// the wrapper's etag set, so the saved JSON holds both the list and its tag.
				battlesData.battles = JsonMapper.ToObject<HttpBattle[]>(response.text);
				battlesData.etag = response.responseHeaders["Etag"];
				PlayerPrefs.SetString(requestPath, JsonMapper.ToJson(battlesData));
				if(callback != null)
				{
					callback(battlesData);
				}
			}
		});
	}

	/// <summary>
	/// Same conditional fetch pattern for the player's overall battle statistic.
	/// </summary>
	public void BattleStatisticRequest(HttpAuth httpAuth, Action<Exception> error, Action<HttpBattleStatistic> callback)
	{
		string requestPath = Host + "/" + BATTLE_STATISTIC;
		string textData = PlayerPrefs.GetString(requestPath, string.Empty);
		HttpBattleStatistic battleStatistic = string.IsNullOrEmpty(textData) ? new HttpBattleStatistic() : JsonMapper.ToObject<HttpBattleStatistic>(textData);
		
		WWWForm form = new WWWForm();
		
		Dictionary<string, string> headers = form.headers;
		headers.Add("verification-token", httpAuth.verifyToken);
		headers.Add("access-token", httpAuth.accessToken);
		headers.Add("version", Application.version);
		
		
		headers.Add("If-None-Match", battleStatistic.etag);
		
		StartRequestProcess(requestPath, headers, error, null, response => 
		                    {
			if(response.responseHeaders["STATUS"] == "HTTP/1.1 304 Not Modified")
			{
				if(callback != null)
				{
					callback(battleStatistic);
				}
			}
			else
			{
				battleStatistic = JsonMapper.ToObject<HttpBattleStatistic>(response.text);
				battleStatistic.etag = response.responseHeaders["Etag"];
				PlayerPrefs.SetString(requestPath, JsonMapper.ToJson(battleStatistic));
				if(callback != null)
				{
					callback(battleStatistic);
				}
			}
		});
	}

	/// <summary>
	/// Like BattleStatisticRequest, plus a third case for an empty or "null" body.
	/// </summary>
	public void WeeklyBattleStatisticRequest(HttpAuth httpAuth, Action<Exception> error, Action<HttpBattleStatistic> callback)
	{
		string requestPath = Host + "/" + BATTLE_STATISTIC_WEEKLY;
		string textData = PlayerPrefs.GetString(requestPath, string.Empty);
		HttpBattleStatistic battleStatistic = string.IsNullOrEmpty(textData) ? new HttpBattleStatistic() : JsonMapper.ToObject<HttpBattleStatistic>(textData);

		WWWForm form = new WWWForm();

		Dictionary<string, string> headers = form.headers;
		headers.Add("verification-token", httpAuth.verifyToken);
		headers.Add("access-token", httpAuth.accessToken);
		headers.Add("version", Application.version);


		headers.Add("If-None-Match", battleStatistic.etag);

		StartRequestProcess(requestPath, headers, error, null, response => 
		                    {
			if(response.responseHeaders["STATUS"] == "HTTP/1.1 304 Not Modified")
			{
				if(callback != null)
				{
					callback(battleStatistic);
				}
			}
			else if(string.IsNullOrEmpty(response.text) || response.text == "null")
			{
				// An empty result is passed on but not saved and carries no etag, so the
				// previously stored copy and its tag remain for the next call's If-None-Match.
				battleStatistic = new HttpBattleStatistic();
				if(callback != null)
				{
					callback(battleStatistic);
				}
			}
			else
			{
				battleStatistic = JsonMapper.ToObject<HttpBattleStatistic>(response.text);
				battleStatistic.etag = response.responseHeaders["Etag"];
				PlayerPrefs.SetString(requestPath, JsonMapper.ToJson(battleStatistic));
				if(callback != null)
				{
					callback(battleStatistic);
				}
			}
		});
	}

	/// <summary>
	/// Conditional fetch of the global leaderboard; it sends no token headers, only the version and
	/// the stored etag.
	/// </summary>
	public void GlobalBattleStatisticTopRequest(Action<Exception> error, Action<HttpBattleStatisticTop> callback)
	{
		string requestPath = Host + "/" + BATTLE_STATISTIC_GLOBAL_TOP;
		string textData = PlayerPrefs.GetString(requestPath, string.Empty);
		HttpBattleStatisticTop battleStatistic = string.IsNullOrEmpty(textData) ? new HttpBattleStatisticTop() : JsonMapper.ToObject<HttpBattleStatisticTop>(textData);

		WWWForm form = new WWWForm();

		Dictionary<string, string> headers = form.headers;
		headers.Add("version", Application.version);

		headers.Add("If-None-Match", battleStatistic.etag);

		StartRequestProcess(requestPath, headers, error, null, response => 
		                    {
			if(response.responseHeaders["STATUS"] == "HTTP/1.1 304 Not Modified")
			{
				if(callback != null)
				{
					callback(battleStatistic);
				}
			}
			else
			{
				battleStatistic = JsonMapper.ToObject<HttpBattleStatisticTop>(response.text);
				battleStatistic.etag = response.responseHeaders["Etag"];
				PlayerPrefs.SetString(requestPath, JsonMapper.ToJson(battleStatistic));
				if(callback != null)
				{
					callback(battleStatistic);
				}
			}
		});
	}

	/// <summary>
	/// Same as GlobalBattleStatisticTopRequest but for the "tournament/weekly" route, with its own
	/// cache key.
	/// </summary>
	public void WeeklyBattleStatisticTopRequest(Action<Exception> error, Action<HttpBattleStatisticTop> callback)
	{
		string requestPath = Host + "/" + BATTLE_STATISTIC_WEEKLY_TOP;
		string textData = PlayerPrefs.GetString(requestPath, string.Empty);
		HttpBattleStatisticTop battlestatistic = string.IsNullOrEmpty(textData) ? new HttpBattleStatisticTop() : JsonMapper.ToObject<HttpBattleStatisticTop>(textData);

		WWWForm form = new WWWForm();

		Dictionary<string, string> headers = form.headers;
		headers.Add("version", Application.version);

		headers.Add("If-None-Match", battlestatistic.etag);

		StartRequestProcess(requestPath, headers, error, null, response => 
		{
			if(response.responseHeaders["STATUS"] == "HTTP/1.1 304 Not Modified")
			{
				if(callback != null)
				{
					callback(battlestatistic);
				}
			}
			else
			{
				battlestatistic = JsonMapper.ToObject<HttpBattleStatisticTop>(response.text);
				battlestatistic.etag = response.responseHeaders["Etag"];
				PlayerPrefs.SetString(requestPath, JsonMapper.ToJson(battlestatistic));
				if(callback != null)
				{
					callback(battlestatistic);
				}
			}
		});
	}

	/// <summary>
	/// Conditional fetch of the transaction list; like BattlesRequest, the array body is stored
	/// inside the wrapper alongside the etag.
	/// </summary>
	public void TransactionsRequest(HttpAuth httpAuth, Action<Exception> error, Action<HttpTransactions> callback)
	{
		string requestPath = Host + "/" + TRANSACTION;
		string textData = PlayerPrefs.GetString(requestPath, string.Empty);
		HttpTransactions transactions = string.IsNullOrEmpty(textData) ? new HttpTransactions() : JsonMapper.ToObject<HttpTransactions>(textData);
		
		WWWForm form = new WWWForm();
		
		Dictionary<string, string> headers = form.headers;
		headers.Add("verification-token", httpAuth.verifyToken);
		headers.Add("access-token", httpAuth.accessToken);
		headers.Add("version", Application.version);
		
		headers.Add("If-None-Match", transactions.etag);
		
		StartRequestProcess(requestPath, headers, error, null, response => 
		{
			if(response.responseHeaders["STATUS"] == "HTTP/1.1 304 Not Modified")
			{
				if(callback != null)
				{
					callback(transactions);
				}
			}
			else
			{
				transactions.transactions = JsonMapper.ToObject<HttpTransaction[]>(response.text);
				transactions.etag = response.responseHeaders["Etag"];
				PlayerPrefs.SetString(requestPath, JsonMapper.ToJson(transactions));
				if(callback != null)
				{
					callback(transactions);
				}
			}
		});
	}

	/// <summary>
	/// Conditional fetch of the currently selected shipset; the shipset-changing methods below do
	/// not refresh this cached copy.
	/// </summary>
	public void CurrentShipsetRequest(HttpAuth httpAuth, Action<Exception> error, Action<HttpShipset> callback)
	{
		string requestPath = Host + "/" + CURRENT_SHIPSET;
		string textData = PlayerPrefs.GetString(requestPath, string.Empty);
		HttpShipset shipset = string.IsNullOrEmpty(textData) ? new HttpShipset() : JsonMapper.ToObject<HttpShipset>(textData);
		
		WWWForm form = new WWWForm();
		
		Dictionary<string, string> headers = form.headers;
		headers.Add("verification-token", httpAuth.verifyToken);
		headers.Add("access-token", httpAuth.accessToken);
		headers.Add("version", Application.version);
		
		headers.Add("If-None-Match", shipset.etag);
		
		StartRequestProcess(requestPath, headers, error, null, response => 
		                    {
			if(response.responseHeaders["STATUS"] == "HTTP/1.1 304 Not Modified")
			{
				if(callback != null)
				{
					callback(shipset);
				}
			}
			else
			{
				shipset = JsonMapper.ToObject<HttpShipset>(response.text);
				shipset.etag = response.responseHeaders["Etag"];
				PlayerPrefs.SetString(requestPath, JsonMapper.ToJson(shipset));
				if(callback != null)
				{
					callback(shipset);
				}
			}
		});
	}

	/// <summary>
	/// Conditional fetch of all shipsets; the array body is wrapped as in BattlesRequest.
	/// </summary>
	public void ShipsetsRequest(HttpAuth httpAuth, Action<Exception> error, Action<HttpShipsets> callback)
	{
		string requestPath = Host + "/" + SHIPSET;
		string textData = PlayerPrefs.GetString(requestPath, string.Empty);
		HttpShipsets shipsets = string.IsNullOrEmpty(textData) ? new HttpShipsets() : JsonMapper.ToObject<HttpShipsets>(textData);
		
		WWWForm form = new WWWForm();
		
		Dictionary<string, string> headers = form.headers;
		headers.Add("verification-token", httpAuth.verifyToken);
		headers.Add("access-token", httpAuth.accessToken);
		headers.Add("version", Application.version);
		
		headers.Add("If-None-Match", shipsets.etag);
		
		StartRequestProcess(requestPath, headers, error, null, response => 
		                    {
			if(response.responseHeaders["STATUS"] == "HTTP/1.1 304 Not Modified")
			{
				if(callback != null)
				{
					callback(shipsets);
				}
			}
			else
			{
				shipsets.shipsets = JsonMapper.ToObject<HttpShipset[]>(response.text);
				shipsets.etag = response.responseHeaders["Etag"];
				PlayerPrefs.SetString(requestPath, JsonMapper.ToJson(shipsets));
				if(callback != null)
				{
					callback(shipsets);
				}
			}
		});
	}

	/// <summary>
	/// Uses the same "shipset" route as ShipsetsRequest but goes through the form overload; the
	/// returned shipset gets the reply's etag yet is not written to PlayerPrefs.
	/// </summary>
	public void AddShipsetRequest(HttpAuth httpAuth, Action<Exception> error, Action<HttpShipset> callback)
	{
		string requestPath = Host + "/" + SHIPSET;
		WWWForm form = new WWWForm();
		Dictionary<string, string> headers = form.headers;
		
		// The form's only field carries Time.time, the seconds since startup, turned into a string
		// with the current culture's formatting.
		form.AddField("time", Time.time.ToString());

		headers.Add("verification-token", httpAuth.verifyToken);
		headers.Add("access-token", httpAuth.accessToken);
		headers.Add("version", Application.version);
		
		StartRequestProcess(requestPath, form, headers, error, null, response => 
		{
			HttpShipset shipset = JsonMapper.ToObject<HttpShipset>(response.text);
			shipset.etag = response.responseHeaders["Etag"];
			
			if(callback != null)
			{
				callback(shipset);
			}
		});
	}

	/// <summary>
	/// Sends the ship name to "shipset/buy" and passes the parsed shipset from the reply to the
	/// callback.
	/// </summary>
	public void BuyShipRequest(HttpAuth httpAuth, string shipName, Action<Exception> error, Action<HttpShipset> callback)
	{
		string requestPath = Host + "/" + SHIPSET + "/" + BUY;
		
		WWWForm form = new WWWForm();
		
		Dictionary<string, string> headers = form.headers;
		form.AddField("shipName", shipName);
		
		headers.Add("verification-token", httpAuth.verifyToken);
		headers.Add("access-token", httpAuth.accessToken);
		headers.Add("version", Application.version);
		
		StartRequestProcess(requestPath, form, headers, error, null, response => 
		{			
			if(callback != null)
			{
				callback(JsonMapper.ToObject<HttpShipset>(response.text));
			}
		});
	}

	/// <summary>
	/// Sends only the time field to "shipset/sell"; nothing in the form names which ship, so the
	/// request carries no selection of its own.
	/// </summary>
	public void SellShipRequest(HttpAuth httpAuth, Action<Exception> error, Action<HttpShipset> callback)
	{
		string requestPath = Host + "/" + SHIPSET + "/" + SELL;
		
		WWWForm form = new WWWForm();
		
		Dictionary<string, string> headers = form.headers;
		form.AddField("time", Time.time.ToString());
		
		headers.Add("verification-token", httpAuth.verifyToken);
		headers.Add("access-token", httpAuth.accessToken);
		headers.Add("version", Application.version);
		
		StartRequestProcess(requestPath, form, headers, error, null, response => 
		{			
			if(callback != null)
			{
				callback(JsonMapper.ToObject<HttpShipset>(response.text));
			}
		});
	}

	/// <summary>
	/// Sends the chosen shipset id to "shipset/select" and returns the reply as an HttpShipset.
	/// </summary>
	public void SelectShipsetRequest(HttpAuth httpAuth, string shipsetId, Action<Exception> error, Action<HttpShipset> callback)
	{
		string requestPath = Host + "/" + SHIPSET + "/" + SELECT;
		
		WWWForm form = new WWWForm();
		
		Dictionary<string, string> headers = form.headers;
		form.AddField("shipsetId", shipsetId);
		
		headers.Add("verification-token", httpAuth.verifyToken);
		headers.Add("access-token", httpAuth.accessToken);
		headers.Add("version", Application.version);
		
		StartRequestProcess(requestPath, form, headers, error, null, response => 
		{			
			if(callback != null)
			{
				callback(JsonMapper.ToObject<HttpShipset>(response.text));
			}
		});
	}

	/// <summary>
	/// Sends slot and module ids to "shipset/module/buy"; the reply is the resulting shipset.
	/// </summary>
	public void BuyModuleRequest(HttpAuth httpAuth, string moduleId, string slotId, Action<Exception> error, Action<HttpShipset> callback)
	{
		string requestPath = Host + "/" + SHIPSET + "/" + MODULE + "/" + BUY;
		
		WWWForm form = new WWWForm();
		
		Dictionary<string, string> headers = form.headers;
		form.AddField("slotId", slotId);
		form.AddField("moduleId", moduleId);
		
		headers.Add("verification-token", httpAuth.verifyToken);
		headers.Add("access-token", httpAuth.accessToken);
		headers.Add("version", Application.version);
		
		StartRequestProcess(requestPath, form, headers, error, null, response => 
		{			
			if(callback != null)
			{
				callback(JsonMapper.ToObject<HttpShipset>(response.text));
			}
		});
	}

	/// <summary>
	/// Mirror of BuyModuleRequest for "shipset/module/sell", with the same two fields.
	/// </summary>
	public void SellModuleRequest(HttpAuth httpAuth, string moduleId, string slotId, Action<Exception> error, Action<HttpShipset> callback)
	{
		string requestPath = Host + "/" + SHIPSET + "/" + MODULE + "/" + SELL;
		
		WWWForm form = new WWWForm();
		
		Dictionary<string, string> headers = form.headers;
		form.AddField("moduleId", moduleId);
		form.AddField("slotId", slotId);
		
		headers.Add("verification-token", httpAuth.verifyToken);
		headers.Add("access-token", httpAuth.accessToken);
		headers.Add("version", Application.version);
		
		StartRequestProcess(requestPath, form, headers, error, null, response => 
		{			
			if(callback != null)
			{
				callback(JsonMapper.ToObject<HttpShipset>(response.text));
			}
		});
	}

	/// <summary>
	/// Looks up another character's active shipset; the id is appended to the path as given, and no
	/// headers are sent, neither tokens nor version.
	/// </summary>
	public void CharacterShipsetRequest(string characterId, Action<Exception> error, Action<HttpShipset> callback)
	{
		string requestPath = Host + "/" + SHIPSET_CHARACTER_ACTIVE + "/" + characterId;
		
		WWWForm form = new WWWForm();
		
		form.AddField("time", Time.time.ToString());
		
		StartRequestProcess(requestPath, form, error, null, response => 
			                    {			
			if(callback != null)
			{
				callback(JsonMapper.ToObject<HttpShipset>(response.text));
			}
		});
	}

	/// <summary>
	/// Posts on the same "battle" route that BattlesRequest reads, sending the whole array as one
	/// JSON string field, without headers; the reply body is ignored.
	/// </summary>
	public void AddBattlesRequest(HttpBattle[] battles, Action<Exception> error, Action callback)
	{
		string requestPath = Host + "/" + BATTLE;
		WWWForm form = new WWWForm();
		
		form.AddField("battles", JsonMapper.ToJson(battles));
		
		StartRequestProcess(requestPath, form, error, null, response => 
		                    {
			if(callback != null)
			{
				callback();
			}
		});
	}

	/// <summary>
	/// Builds a form with three text fields and two file parts; the log goes with content type
	/// "text" and the screenshot as "image/png".
	/// </summary>
	public void SendEmailRequest(string email, string subject, string text, byte[] log, byte[] screenshot, Action<Exception> error, Action callback)
	{
		string requestPath = Host + "/" + SUPPORT;
		WWWForm form = new WWWForm();


		form.AddField("email", email);
		form.AddField("subject", subject);
		form.AddField("text", text);
		form.AddBinaryData("log", log, "log.txt", "text");
		form.AddBinaryData("screenshot", screenshot, "screenshot.png", "image/png");
		// Only the form's own headers are sent: no tokens and no version header.
		Dictionary<string, string> headers = form.headers;

		StartRequestProcess(requestPath, form, headers, error, null, response => 
		{
			if(callback != null)
			{
				callback();
			}
		});
	}

	/// <summary>
	/// Appends the battle id to the "battlebonus" route and parses the reply into a single
	/// HttpBattle.
	/// </summary>
	public void BattleBonusRequest(HttpAuth httpAuth, string battleId, Action<Exception> error, Action<HttpBattle> callback)
	{
		string requestPath = Host + "/" + BATTLE_BONUS + "/" + battleId;
		WWWForm form = new WWWForm();
		Dictionary<string, string> headers = form.headers;

		form.AddField("time", Time.time.ToString());

		headers.Add("verification-token", httpAuth.verifyToken);
		headers.Add("access-token", httpAuth.accessToken);
		headers.Add("version", Application.version);

		StartRequestProcess(requestPath, form, headers, error, null, response => 
		                    {
			if(callback != null)
			{
				callback(JsonMapper.ToObject<HttpBattle>(response.text));
			}
		});
	}

	/// <summary>
	/// Sends the receipt string to "purchase/cry"; the reply is the updated character, which is not
	/// written into CharacterRequest's cache.
	/// </summary>
	public void PurchaseCRYRequest(HttpAuth httpAuth, string receipt, Action<Exception> error, Action<HttpCharacter> callback)
	{
		string requestPath = Host + "/" + PURCHASE_CRY;
		WWWForm form = new WWWForm();
		Dictionary<string, string> headers = form.headers;

		form.AddField("receipt", receipt);

		headers.Add("verification-token", httpAuth.verifyToken);
		headers.Add("access-token", httpAuth.accessToken);
		headers.Add("version", Application.version);
		
		StartRequestProcess(requestPath, form, headers, error, null, response => 
		                    {
			if(callback != null)
			{
				callback(JsonMapper.ToObject<HttpCharacter>(response.text));
			}
		});
	}

	/// <summary>
	/// Sends a product id to "purchase/cr" and returns the character parsed from the reply.
	/// </summary>
	public void PurchaseCRRequest(HttpAuth httpAuth, string productId, Action<Exception> error, Action<HttpCharacter> callback)
	{
		string requestPath = Host + "/" + PURCHASE_CR;
		WWWForm form = new WWWForm();
		Dictionary<string, string> headers = form.headers;
		form.AddField("productId", productId);
		
		headers.Add("verification-token", httpAuth.verifyToken);
		headers.Add("access-token", httpAuth.accessToken);
		headers.Add("version", Application.version);
		
		StartRequestProcess(requestPath, form, headers, error, null, response => 
		                    {
			if(callback != null)
			{
				callback(JsonMapper.ToObject<HttpCharacter>(response.text));
			}
		});
	}

	/// <summary>
	/// Same as PurchaseCRRequest for the "purchase/consumables" route.
	/// </summary>
	public void PurchaseConsumableRequest(HttpAuth httpAuth, string productId, Action<Exception> error, Action<HttpCharacter> callback)
	{
		string requestPath = Host + "/" + PURCHASE_CONSUMABLE;
		WWWForm form = new WWWForm();
		Dictionary<string, string> headers = form.headers;
		form.AddField("productId", productId);
		
		headers.Add("verification-token", httpAuth.verifyToken);
		headers.Add("access-token", httpAuth.accessToken);
		headers.Add("version", Application.version);
		
		StartRequestProcess(requestPath, form, headers, error, null, response => 
		                    {
			if(callback != null)
			{
				callback(JsonMapper.ToObject<HttpCharacter>(response.text));
			}
		});
	}

	/// <summary>
	/// Same form and headers as PurchaseConsumableRequest, sent to "spend/consumables".
	/// </summary>
	public void SpendConsumableRequest(HttpAuth httpAuth, string productId, Action<Exception> error, Action<HttpCharacter> callback)
	{
		string requestPath = Host + "/" + SPEND_CONSUMABLE;
		WWWForm form = new WWWForm();
		Dictionary<string, string> headers = form.headers;
		form.AddField("productId", productId);

		headers.Add("verification-token", httpAuth.verifyToken);
		headers.Add("access-token", httpAuth.accessToken);
		headers.Add("version", Application.version);
		
		StartRequestProcess(requestPath, form, headers, error, null, response => 
		                    {
			if(callback != null)
			{
				callback(JsonMapper.ToObject<HttpCharacter>(response.text));
			}
		});
	}

	/// <summary>
	/// Sends the license id to "purchase/license" and returns the character from the reply, which,
	/// as with the other purchases, leaves the cached character untouched.
	/// </summary>
	public void LicenseRequest(HttpAuth httpAuth, string licenseId, Action<Exception> error, Action<HttpCharacter> callback)
	{
		string requestPath = Host + "/" + PURCHASE_LICENSE;

		WWWForm form = new WWWForm();
		Dictionary<string, string> headers = form.headers;
		form.AddField("licenseId", licenseId);
		
		headers.Add("verification-token", httpAuth.verifyToken);
		headers.Add("access-token", httpAuth.accessToken);
		headers.Add("version", Application.version);
		
		StartRequestProcess(requestPath, form, headers, error, null, response => 
		                    {
			if(callback != null)
			{
				callback(JsonMapper.ToObject<HttpCharacter>(response.text));
			}
		});
	}
}
