/*
 * Keeps the game's server-defined catalogue and the player's authentication in static state, and
 * sends every backend call through one MonoBehaviour instance that inherits the request methods.
 * ServerSideAuthentication obtains an HttpAuth and stores it through SetAuth. FetchDescriptionData
 * and FetchFullGameData rebuild the static Hashtables that the Get lookups then read by id. The
 * player-specific fetches pass the stored auth to the inherited request, copy the reply into
 * UserManager.Instance.userInfo, and then call the caller's callback. GetCharacterShipset and
 * PushBattles work on other characters' data and do not use the stored auth.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The request methods come from BackendWrapper. Awake and OnDestroy are the only instance members
/// here; every other member is a static wrapper that reaches those requests through instance.
/// </summary>
public class BackendManager : BackendWrapper
{
    /// <summary>
    /// Set by the first BackendManager to run Awake. The static methods below dereference it, so
    /// calling any of them before that Awake throws NullReferenceException.
    /// </summary>
    public static BackendManager instance;
    /// <summary>
    /// Token state for the signed-in player. Only SetAuth writes it, and each authenticated request
    /// below receives it.
    /// </summary>
    public static HttpAuth auth { get; private set; }

    /// <summary>
    /// Keyed by language name. m_descriptionsWithCode is keyed by descriptionCode and
    /// m_descriptions by _id, and LoadLocalDescriptionData fills all three.
    /// </summary>
    private static Hashtable m_languages = new Hashtable();
    private static Hashtable m_descriptionsWithCode = new Hashtable();
    private static Hashtable m_descriptions = new Hashtable();

    /// <summary>
    /// Catalogue tables keyed by each record's _id. LoadLocalFullGameData replaces them wholesale,
    /// and the matching Get methods read them.
    /// </summary>
    private static Hashtable m_ranks = new Hashtable();
    private static Hashtable m_currencies = new Hashtable();
    private static Hashtable m_ships = new Hashtable();
    private static Hashtable m_shipclasses = new Hashtable();
    private static Hashtable m_shipfighters = new Hashtable();
    private static Hashtable m_shipphysicalbasedmodels = new Hashtable();
    private static Hashtable m_moduletypes = new Hashtable();
    private static Hashtable m_modules = new Hashtable();
    private static Hashtable m_projectiles = new Hashtable();
    private static Hashtable m_afterburnerInjectors = new Hashtable();
    private static Hashtable m_engineInjectors = new Hashtable();
    private static Hashtable m_hulloptimizations = new Hashtable();
    private static Hashtable m_thrustersInjectors = new Hashtable();
    private static Hashtable m_shieldextenders = new Hashtable();
    private static Hashtable m_shieldrechargers = new Hashtable();
    private static Hashtable m_radars = new Hashtable();
    private static Hashtable m_sightingsystems = new Hashtable();

    public void Awake()
    {
        // Only the first instance claims the slot. A later one still runs, but static calls keep
        // going to the first.
        if (instance == null)
        {
            instance = this;
        }
    }

    public void OnDestroy()
    {
        // Clears the slot only when this object owns it, so destroying a duplicate does not unset
        // the live instance.
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// Replaces the auth used by all later authenticated requests and calls UpdateVerifyToken on it
    /// before returning. It dereferences inputAuth, which is why both callers below skip it when
    /// the reply is null.
    /// </summary>
    public static void SetAuth(HttpAuth inputAuth)
    {
        auth = inputAuth;
        auth.UpdateVerifyToken();
    }

    public static void ServerSideAuthentication(Action<Exception> error, Action callback)
    {
        // Read once, before the branch, and sent with both the guest request and the Google
        // request.
        string notificationId = UserManager.Instance.notificationId;

        // The guest path never touches Google Play; the notification id is the only data it sends.
        if (ApplicationManager.Instance.isGuest)
        {
            instance.GuestAuthRequest(notificationId, error, inputAuth =>
            {
                // A null auth is not stored, but callback still runs, so the caller cannot assume
                // that auth was set.
                if (inputAuth != null) SetAuth(inputAuth);
                callback();
            });
        }
        else
        {
            // The Unity Social user name is captured before the asynchronous auth-code request
            // starts and is sent as the account.
            string account = UnityEngine.Social.localUser.userName;

            GooglePlayGames.PlayGamesPlatform.Instance.GetServerAuthCode((status, authCode) =>
            {
                // Only a Success status goes on to the backend. Any other status is passed to
                // error, and callback never runs.
                if (status == GooglePlayGames.BasicApi.CommonStatusCodes.Success)
                {
                    // The Play Games user id is sent together with the server auth code and the
                    // account name.
                    string platformId = GooglePlayGames.PlayGamesPlatform.Instance.localUser.id;

                    instance.GoogleAuthRequest(notificationId, account, authCode, platformId, error, inputAuth =>
                    {
                        if (inputAuth != null) SetAuth(inputAuth);
                        callback();
                    });
                }
                else
                {
                    // The exception message is just the status value as text.
                    error(new Exception(status.ToString()));
                }
            });
        }
    }

    /// <summary>
    /// The tables are rebuilt before callback runs, so the callback can already use GetLanguage.
    /// </summary>
    public static void FetchDescriptionData(Action<Exception> error, Action<HttpDescriptionData> callback)
    {
        instance.DescriptionDataRequest(error, inputDescriptionData =>
        {
            LoadLocalDescriptionData(inputDescriptionData);
            callback(inputDescriptionData);
        });
    }

    /// <summary>
    /// Replaces the language and description tables from one reply. A duplicate name,
    /// descriptionCode or _id makes Hashtable.Add throw ArgumentException, which leaves the tables
    /// partly filled.
    /// </summary>
    public static void LoadLocalDescriptionData(HttpDescriptionData inputDescriptionData)
    {
        // A new table is created rather than clearing the old one, so entries from an earlier load
        // never survive a reload.
        m_languages = new Hashtable();

        foreach (HttpLanguage l in inputDescriptionData.languages)
        {
            m_languages.Add(l.name, l);
        }

        m_descriptionsWithCode = new Hashtable();
        m_descriptions = new Hashtable();

        foreach (HttpDescription el in inputDescriptionData.descriptions)
        {
            m_descriptionsWithCode.Add(el.descriptionCode, el);
            // Each description is stored twice, once under its code and once under its _id, so
            // either key finds the same object.
            m_descriptions.Add(el._id, el);
        }
    }

    public static HttpLanguage GetLanguage(string name)
    {
        // An unknown name logs a warning and returns a new, empty HttpLanguage instead of null.
        if (m_languages.Contains(name)) return (HttpLanguage)m_languages[name];

        Debug.LogWarning("m_languages does not contain item " + name);
        return new HttpLanguage();
    }

    /// <summary>
    /// Works in the same order as FetchDescriptionData: local tables first, then the callback.
    /// </summary>
    public static void FetchFullGameData(Action<Exception> error, Action<HttpFullGameData> callback)
    {
        instance.FullGameDataRequest(error, inputGameData =>
        {
            LoadLocalFullGameData(inputGameData);
            callback(inputGameData);
        });
    }

    /// <summary>
    /// Rebuilds all seventeen catalogue tables from one full game data reply. Every table is
    /// replaced before any is filled. If a duplicate _id throws, the failing table is left partial
    /// and the tables filled after it stay empty.
    /// </summary>
    public static void LoadLocalFullGameData(HttpFullGameData inputGameData)
    {
        m_ranks = new Hashtable();
        m_currencies = new Hashtable();
        m_ships = new Hashtable();
        m_shipclasses = new Hashtable();
        m_shipfighters = new Hashtable();
        m_shipphysicalbasedmodels = new Hashtable();
        m_modules = new Hashtable();
        m_moduletypes = new Hashtable();
        m_projectiles = new Hashtable();
        m_radars = new Hashtable();
        m_afterburnerInjectors = new Hashtable();
        m_engineInjectors = new Hashtable();
        m_hulloptimizations = new Hashtable();
        m_thrustersInjectors = new Hashtable();
        m_shieldextenders = new Hashtable();
        m_shieldrechargers = new Hashtable();
        m_sightingsystems = new Hashtable();

        foreach (HttpRank r in inputGameData.ranks)
        {
            m_ranks.Add(r._id, r);
        }

        foreach (HttpCurrency c in inputGameData.currencies)
        {
            m_currencies.Add(c._id, c);
        }

        foreach (HttpShip s in inputGameData.ships)
        {
            m_ships.Add(s._id, s);
        }

        // shipclasses is the one list allowed to be null. When it is, the table stays empty and
        // GetShipClass returns null for every id.
        if (inputGameData.shipclasses != null)
        {
            foreach (HttpShipClass s in inputGameData.shipclasses)
            {
                m_shipclasses.Add(s._id, s);
            }
        }

        foreach (HttpShipFighter f in inputGameData.shipfighters)
        {
            m_shipfighters.Add(f._id, f);
        }

        foreach (HttpShipPhysicalBasedModel m in inputGameData.shipphysicalbasedmodels)
        {
            m_shipphysicalbasedmodels.Add(m._id, m);
        }

        foreach (HttpModule m in inputGameData.modules)
        {
            m_modules.Add(m._id, m);
        }

        foreach (HttpModuleType m in inputGameData.mouduletypes)
        {
            m_moduletypes.Add(m._id, m);
        }

        foreach (HttpProjectile m in inputGameData.projectiles)
        {
            m_projectiles.Add(m._id, m);
        }

        foreach (HttpAfterburnerInjector bi in inputGameData.afterburnerinjectors)
        {
            m_afterburnerInjectors.Add(bi._id, bi);
        }

        foreach (HttpEngineInjector ei in inputGameData.engineinjectors)
        {
            m_engineInjectors.Add(ei._id, ei);
        }

        foreach (HttpHullOptimization ho in inputGameData.hulloptimizations)
        {
            m_hulloptimizations.Add(ho._id, ho);
        }

        foreach (HttpThrustersInjector ti in inputGameData.thrustersinjectors)
        {
            m_thrustersInjectors.Add(ti._id, ti);
        }

        foreach (HttpShieldExtender si in inputGameData.shieldextenders)
        {
            m_shieldextenders.Add(si._id, si);
        }

        foreach (HttpShieldRecharger sr in inputGameData.shieldrechargers)
        {
            m_shieldrechargers.Add(sr._id, sr);
        }

        foreach (HttpRadar r in inputGameData.radars)
        {
            m_radars.Add(r._id, r);
        }

        foreach (HttpSightingSystem ss in inputGameData.sightingsystems)
        {
            m_sightingsystems.Add(ss._id, ss);
        }
    }

    /// <summary>
    /// A null or empty id silently returns a new default HttpRank. An unknown id also returns one,
    /// but logs a warning first. Most Get methods below follow this same pattern.
    /// </summary>
    public static HttpRank GetRank(string id)
    {
        if (string.IsNullOrEmpty(id)) return new HttpRank();
        if (m_ranks.Contains(id)) return (HttpRank)m_ranks[id];

        Debug.LogWarning("m_ranks does not contain item " + id);
        return new HttpRank();
    }

    /// <summary>
    /// Picks the rank for an experience total. It sorts the ranks by exp and keeps the last index
    /// whose threshold the total strictly exceeds. With thresholds 0, 100 and 300, exp 150 returns
    /// the 100 rank, exp exactly 100 returns the 0 rank, and any exp at or below the lowest
    /// threshold returns the lowest rank.
    /// </summary>
    public static HttpRank GetRank(int exp)
    {
        HttpRank[] ranks = new HttpRank[m_ranks.Count];
        m_ranks.Values.CopyTo(ranks, 0);

        var ascending = new List<HttpRank>(ranks);
        // Hashtable enumeration order is unspecified, so this explicit sort is what makes the
        // index scan meaningful.
        ascending.Sort((x, y) => x.exp.CompareTo(y.exp));

        int result = 0;
        for (int i = 0; i < ascending.Count; i++)
            if (exp > ascending[i].exp)
                result = i;

        return ascending[result];
    }

    /// <summary>
    /// Finds the next rank by name, not by exp: the rank whose name, parsed as an int, is one more
    /// than the current one. A current rank named "5", or one with no successor, is returned
    /// unchanged. Every compared name must parse as an int, or int.Parse throws FormatException.
    /// </summary>
    public static HttpRank GetNextRank(HttpRank currentRank)
    {
        HttpRank[] ranks = new HttpRank[m_ranks.Count];
        m_ranks.Values.CopyTo(ranks, 0);

        if (currentRank.name == "5") return currentRank;

        for (int i = 0; i < ranks.Length; i++)
        {
            // For example, a current rank named "2" matches the rank named "3".
            if (int.Parse(currentRank.name)+1 == int.Parse(ranks[i].name)) return ranks[i];
        }

        return currentRank;
    }

    public static HttpCurrency GetCurrency(string id)
    {
        if (string.IsNullOrEmpty(id)) return new HttpCurrency();
        if (m_currencies.Contains(id)) return (HttpCurrency)m_currencies[id];

        Debug.LogWarning("m_currencies does not contain item " + id);
        return new HttpCurrency();
    }

    /// <summary>
    /// This lookup returns null rather than a default object for an empty or unknown id, so callers
    /// must check for null.
    /// </summary>
    public static HttpShipClass GetShipClass(string id)
    {
        if (string.IsNullOrEmpty(id)) return null;
        if (m_shipclasses.Contains(id)) return (HttpShipClass)m_shipclasses[id];

        Debug.LogWarning("m_ships does not contain class " + id);
        return null;
    }

    public static HttpShip GetShip(string id)
    {
        if (string.IsNullOrEmpty(id)) return new HttpShip();
        if (m_ships.Contains(id)) return (HttpShip)m_ships[id];

        Debug.LogWarning("m_ships does not contain item " + id);
        return new HttpShip();
    }

    /// <summary>
    /// Lists every ship grouped by currencyId, with ascending price inside each group. Two ships in
    /// the same currency priced 500 and 200 come out as 200, then 500.
    /// </summary>
    public static HttpShip[] GetAllShips()
    {
        List<HttpShip> ships = m_ships.Values.Cast<HttpShip>().ToList();

        return ships.OrderBy(x => x.currencyId).ThenBy(x => x.price).ToArray();
    }

    public static HttpShipFighter GetShipFighter(string id)
    {
        if (string.IsNullOrEmpty(id)) return new HttpShipFighter();
        if (m_shipfighters.Contains(id)) return (HttpShipFighter)m_shipfighters[id];

        Debug.LogWarning("m_shipfighters does not contain item " + id);
        return new HttpShipFighter();
    }

    public static HttpShipPhysicalBasedModel GetShipPhysicalBasedModel(string id)
    {
        if (string.IsNullOrEmpty(id)) return new HttpShipPhysicalBasedModel();
        if (m_shipphysicalbasedmodels.Contains(id)) return (HttpShipPhysicalBasedModel)m_shipphysicalbasedmodels[id];

        Debug.LogWarning("m_shipphysicalbasedmodels does not contain item " + id);
        return new HttpShipPhysicalBasedModel();
    }

    public static HttpModule GetModule(string id)
    {
        if (string.IsNullOrEmpty(id)) return new HttpModule();
        if (m_modules.Contains(id)) return (HttpModule)m_modules[id];

        Debug.LogWarning("m_modules does not contain item " + id);
        return new HttpModule();
    }

    /// <summary>
    /// Returns weapons only, in the same order as GetAllShips. GetSubsystemModules returns the
    /// non-weapons, so together the two cover every module exactly once.
    /// </summary>
    public static HttpModule[] GetWeaponModules()
    {
        List<HttpModule> modules = new List<HttpModule>();

        foreach (DictionaryEntry entry in m_modules)
        {
            HttpModule module = (HttpModule)entry.Value;

            if (module.isWeapon) modules.Add(module);
        }

        return modules.OrderBy(x => x.currencyId).ThenBy(x => x.price).ToArray();
    }

    public static HttpModule[] GetSubsystemModules()
    {
        List<HttpModule> modules = new List<HttpModule>();

        foreach (DictionaryEntry entry in m_modules)
        {
            HttpModule module = (HttpModule)entry.Value;

            if (!module.isWeapon) modules.Add(module);
        }

        return modules.OrderBy(x => x.currencyId).ThenBy(x => x.price).ToArray();
    }

    /// <summary>
    /// An unknown id logs a warning and returns a new HttpModuleType rather than null.
    /// </summary>
    public static HttpModuleType GetModuleType(string id)
    {
        if (m_moduletypes.Contains(id)) return (HttpModuleType)m_moduletypes[id];

        Debug.LogWarning("m_mouduletypes does not contain item " + id);
        return new HttpModuleType();
    }

    public static HttpProjectile GetProjectile(string id)
    {
        if (string.IsNullOrEmpty(id)) return new HttpProjectile();
        if (m_projectiles.Contains(id)) return (HttpProjectile)m_projectiles[id];

        Debug.LogWarning("m_projectiles does not contain item " + id);
        return new HttpProjectile();
    }

    public static HttpAfterburnerInjector GetAfterburnerInjector(string id)
    {
        if (string.IsNullOrEmpty(id)) return new HttpAfterburnerInjector();
        if (m_afterburnerInjectors.Contains(id)) return (HttpAfterburnerInjector)m_afterburnerInjectors[id];

        Debug.LogWarning("m_afterburnerInjectors does not contain item " + id);
        return new HttpAfterburnerInjector();
    }

    public static HttpEngineInjector GetEngineInjector(string id)
    {
        if (string.IsNullOrEmpty(id)) return new HttpEngineInjector();
        if (m_engineInjectors.Contains(id)) return (HttpEngineInjector)m_engineInjectors[id];

        Debug.LogWarning("m_engineInjectors does not contain item " + id);
        return new HttpEngineInjector();
    }

    public static HttpHullOptimization GetHullOptimization(string id)
    {
        if (string.IsNullOrEmpty(id)) return new HttpHullOptimization();
        if (m_hulloptimizations.Contains(id)) return (HttpHullOptimization)m_hulloptimizations[id];

        Debug.LogWarning("m_hulloptimizations does not contain item " + id);
        return new HttpHullOptimization();
    }

    public static HttpThrustersInjector GetThrustersInjector(string id)
    {
        if (string.IsNullOrEmpty(id)) return new HttpThrustersInjector();
        if (m_thrustersInjectors.Contains(id)) return (HttpThrustersInjector)m_thrustersInjectors[id];

        Debug.LogWarning("m_thrustersInjectors does not contain item " + id);
        return new HttpThrustersInjector();
    }

    public static HttpShieldExtender GetShieldExtender(string id)
    {
        if (string.IsNullOrEmpty(id)) return new HttpShieldExtender();
        if (m_shieldextenders.Contains(id)) return (HttpShieldExtender)m_shieldextenders[id];

        Debug.LogWarning("m_shieldextenders does not contain item " + id);
        return new HttpShieldExtender();
    }

    public static HttpShieldRecharger GetShieldRecharger(string id)
    {
        if (string.IsNullOrEmpty(id)) return new HttpShieldRecharger();
        if (m_shieldrechargers.Contains(id)) return (HttpShieldRecharger)m_shieldrechargers[id];

        Debug.LogWarning("m_shieldrechargers does not contain item " + id);
        return new HttpShieldRecharger();
    }

    public static HttpRadar GetRadar(string id)
    {
        if (string.IsNullOrEmpty(id)) return new HttpRadar();
        if (m_radars.Contains(id)) return (HttpRadar)m_radars[id];

        Debug.LogWarning("m_radars does not contain item " + id);
        return new HttpRadar();
    }

    public static HttpSightingSystem GetSightingSystem(string id)
    {
        if (string.IsNullOrEmpty(id)) return new HttpSightingSystem();
        if (m_sightingsystems.Contains(id)) return (HttpSightingSystem)m_sightingsystems[id];

        Debug.LogWarning("m_sightingsystems does not contain item " + id);
        return new HttpSightingSystem();
    }

    /// <summary>
    /// Sends the port of NetworkManager.singleton. callback is optional, and no error handler is
    /// passed.
    /// </summary>
    public static void BlockBattle(Action callback = null)
    {
        instance.BlockBattleRequest(NetworkManager.singleton.networkPort, callback);
    }

    /// <summary>
    /// Fetches the whole character profile and copies the character, shipsets, statistics, battles,
    /// transactions and inventory into userInfo before callback runs.
    /// </summary>
    public static void FetchFullCharacterData(Action<Exception> error, Action<HttpFullCharacter> callback)
    {
        instance.FullCharacterDataRequest(auth, error, inputCharacterData =>
        {
            UserManager.Instance.userInfo.userId = inputCharacterData.character._id;
            UserManager.Instance.userInfo.name = inputCharacterData.character.name;
            UserManager.Instance.userInfo.shipSets = inputCharacterData.shipsets;
            // currentShipSetId is taken from userInfo after the shipsets from this reply have been
            // stored on the line above.
            UserManager.Instance.userInfo.currentShipSetId = UserManager.Instance.userInfo.GetCurrentShipSet()._id;
            // Server numbers are narrowed with explicit casts to match the int and float fields of
            // userInfo.
            UserManager.Instance.userInfo.credits = (int)inputCharacterData.character.credits;
            UserManager.Instance.userInfo.crystallit = (int)inputCharacterData.character.crystallit;
            UserManager.Instance.userInfo.repairskit = inputCharacterData.character.repairskit;
            UserManager.Instance.userInfo.shieldkit = inputCharacterData.character.shieldkit;
            UserManager.Instance.userInfo.exp = (int)inputCharacterData.character.exp;
            UserManager.Instance.userInfo.sellTax = (float)inputCharacterData.character.sellTax;
            UserManager.Instance.userInfo.premiumDate = inputCharacterData.character.premiumDate;
            UserManager.Instance.userInfo.premium = inputCharacterData.character.premium;
            UserManager.Instance.userInfo.battleStatistic = inputCharacterData.battlestatistic;
            UserManager.Instance.userInfo.battles = inputCharacterData.battles;
            UserManager.Instance.userInfo.transactions = inputCharacterData.transactions;
            UserManager.Instance.userInfo.inventory = inputCharacterData.inventory;

            callback(inputCharacterData);
        });
    }

    /// <summary>
    /// Refreshes only the character fields. The shipsets, battles, statistics and transactions
    /// already in userInfo are left as they were.
    /// </summary>
    public static void FetchCharacter(Action<Exception> error, Action<HttpCharacter> callback)
    {
        instance.CharacterRequest(auth, error, inputCharacter =>
        {
            UserManager.Instance.userInfo.userId = inputCharacter._id;
            UserManager.Instance.userInfo.name = inputCharacter.name;
            UserManager.Instance.userInfo.credits = (int)inputCharacter.credits;
            UserManager.Instance.userInfo.crystallit = (int)inputCharacter.crystallit;
            UserManager.Instance.userInfo.repairskit = inputCharacter.repairskit;
            UserManager.Instance.userInfo.shieldkit = inputCharacter.shieldkit;
            UserManager.Instance.userInfo.exp = (int)inputCharacter.exp;
            UserManager.Instance.userInfo.sellTax = (float)inputCharacter.sellTax;
            UserManager.Instance.userInfo.premiumDate = inputCharacter.premiumDate;
            UserManager.Instance.userInfo.premium = inputCharacter.premium;
            UserManager.Instance.userInfo.inventory = inputCharacter.inventory;

            callback(inputCharacter);
        });
    }

    /// <summary>
    /// Each Fetch from here down to FetchTransactions stores its slice of the reply in userInfo and
    /// then passes the whole reply on.
    /// </summary>
    public static void FetchBattles(Action<Exception> error, Action<HttpBattles> callback)
    {
        instance.BattlesRequest(auth, error, inputBattles =>
        {
            UserManager.Instance.userInfo.battles = inputBattles.battles;

            callback(inputBattles);
        });
    }

    public static void FetchBattleStatistic(Action<Exception> error, Action<HttpBattleStatistic> callback)
    {
        instance.BattleStatisticRequest(auth, error, inputBattleStatistic =>
        {
            UserManager.Instance.userInfo.battleStatistic = inputBattleStatistic;

            callback(inputBattleStatistic);
        });
    }

    public static void FetchWeeklyBattleStatistic(Action<Exception> error, Action<HttpBattleStatistic> callback)
    {
        instance.WeeklyBattleStatisticRequest(auth, error, inputBattleStatistic =>
        {
            UserManager.Instance.userInfo.weeklyBattleStatistic = inputBattleStatistic;

            callback(inputBattleStatistic);
        });
    }

    /// <summary>
    /// The global and weekly top lists are requested without auth.
    /// </summary>
    public static void FetchGlobalBattleStatisticTop(Action<Exception> error, Action<HttpBattleStatisticTop> callback)
    {
        instance.GlobalBattleStatisticTopRequest(error, inputBattleStatistic =>
        {
            UserManager.Instance.userInfo.globalTop = inputBattleStatistic;

            callback(inputBattleStatistic);
        });
    }

    public static void FetchWeeklyBattleStatisticTop(Action<Exception> error, Action<HttpBattleStatisticTop> callback)
    {
        instance.WeeklyBattleStatisticTopRequest(error, inputBattleStatistic =>
        {
            UserManager.Instance.userInfo.weeklyTop = inputBattleStatistic;

            callback(inputBattleStatistic);
        });
    }

    public static void FetchTransactions(Action<Exception> error, Action<HttpTransactions> callback)
    {
        instance.TransactionsRequest(auth, error, inputTransactions =>
        {
            UserManager.Instance.userInfo.transactions = inputTransactions.transactions;

            callback(inputTransactions);
        });
    }

    /// <summary>
    /// Returns the current shipset without writing anything to userInfo. The shipset-changing
    /// wrappers below likewise leave storing the result to the caller.
    /// </summary>
    public static void FetchCurrentShipset(Action<Exception> error, Action<HttpShipset> callback)
    {
        instance.CurrentShipsetRequest(auth, error, inputShipset =>
        {
            callback(inputShipset);
        });
    }

    /// <summary>
    /// Replaces the stored shipsets and then re-derives currentShipSetId, in the same order as
    /// FetchFullCharacterData.
    /// </summary>
    public static void FetchShipsets(Action<Exception> error, Action<HttpShipsets> callback)
    {
        instance.ShipsetsRequest(auth, error, inputShipsets =>
        {
            UserManager.Instance.userInfo.shipSets = inputShipsets.shipsets;
            UserManager.Instance.userInfo.currentShipSetId = UserManager.Instance.userInfo.GetCurrentShipSet()._id;

            callback(inputShipsets);
        });
    }

    public static void AddShipset(Action<Exception> error, Action<HttpShipset> callback)
    {
        instance.AddShipsetRequest(auth, error, inputShipset =>
        {
            callback(inputShipset);
        });
    }

    public static void BuyShip(string shipName, Action<Exception> error, Action<HttpShipset> callback)
    {
        instance.BuyShipRequest(auth, shipName, error, inputShipset =>
        {
            callback(inputShipset);
        });
    }

    public static void SellShip(Action<Exception> error, Action<HttpShipset> callback)
    {
        instance.SellShipRequest(auth, error, inputShipset =>
        {
            callback(inputShipset);
        });
    }

    public static void SelectShipset(string shipsetId, Action<Exception> error, Action<HttpShipset> callback)
    {
        instance.SelectShipsetRequest(auth, shipsetId, error, inputShipset =>
        {
            callback(inputShipset);
        });
    }

    public static void BuyModule(string moduleId, string slotId, Action<Exception> error, Action<HttpShipset> callback)
    {
        instance.BuyModuleRequest(auth, moduleId, slotId, error, inputShipset =>
        {
            callback(inputShipset);
        });
    }

    public static void SellModule(string moduleId, string slotId, Action<Exception> error, Action<HttpShipset> callback)
    {
        instance.SellModuleRequest(auth, moduleId, slotId, error, inputShipset =>
        {
            callback(inputShipset);
        });
    }

    /// <summary>
    /// The player's own token must name the character, so that no one joins a battle as another.
    /// </summary>
    public static void GetCharacterShipset(string characterId, HttpAuth characterAuth, Action<Exception> error, Action<HttpShipset> callback)
    {
        // Checks the token by fetching the character it belongs to. The shipset is requested only
        // when that character's _id equals characterId; a mismatch goes to error, and callback is
        // never called.
        instance.CharacterRequest(characterAuth, error, inputCharacter =>
        {
            if (inputCharacter._id != characterId)
            {
                error(new Exception("the token is not the character's"));
                return;
            }
            // This second request carries no auth and is keyed only by characterId.
            instance.CharacterShipsetRequest(characterId, error, inputShipset =>
            {
                callback(inputShipset);
            });
        });
    }

    /// <summary>
    /// Reports results for the clients in both arrays in one request. The arrays are concatenated
    /// with inputBattles first: 3 clients plus 2 give an array of 5, and the second array starts at
    /// index 3. Each client that is not skipped becomes one HttpBattle.
    /// </summary>
    public static void PushBattles(ClientInfo[] inputBattles, ClientInfo[] disconnectedBattles, Action<Exception> error, Action callback)
    {
        ClientInfo[] clients = new ClientInfo[inputBattles.Length + disconnectedBattles.Length];
        inputBattles.CopyTo(clients, 0);
        disconnectedBattles.CopyTo(clients, inputBattles.Length);

        var battles = new List<HttpBattle>();

        for (int i = 0; i < clients.Length; i++)
        {
            // Ids beginning with "bot-" get no battle record. The check indexes the first four
            // characters directly, so every userId must be at least four characters long.
            if (clients[i].userId[0]=='b' && clients[i].userId[1]=='o' && clients[i].userId[2]=='t' && clients[i].userId[3]=='-') continue;

            HttpBattle battle = new HttpBattle();
            battle.credits = clients[i].credits;
            battle.deaths = clients[i].deaths;
            battle.exp = clients[i].exp;
            battle.kills = clients[i].kills;
            battle.characterId = clients[i].userId;
            battle.win = clients[i].win;

            battles.Add(battle);
        }

        // Sent without auth. If every client was skipped, an empty array is still sent.
        instance.AddBattlesRequest(battles.ToArray(), error, callback);
    }

    public static void GetBattleBonus(string battleId, Action<Exception> error, Action<HttpBattle> callback)
    {
        instance.BattleBonusRequest(auth, battleId, error, inputBattle =>
        {
            callback(inputBattle);
        });
    }

    public static void PurchaseConsumables(string productId, Action<Exception> error, Action<HttpCharacter> callback)
    {
        instance.PurchaseConsumableRequest(auth, productId, error, character =>
        {
            callback(character);
        });
    }

    /// <summary>
    /// callback may be null here. The other purchase wrappers call it without checking.
    /// </summary>
    public static void SpendConsumables(string productId, Action<Exception> error, Action<HttpCharacter> callback)
    {
        instance.SpendConsumableRequest(auth, productId, error, character =>
        {
            if (callback != null) callback(character);
        });
    }

    public static void PurchaseCR(string productId, Action<Exception> error, Action<HttpCharacter> callback)
    {
        instance.PurchaseCRRequest(auth, productId, error, character =>
        {
            callback(character);
        });
    }

    /// <summary>
    /// Sends a receipt string where the other purchase calls send a product id.
    /// </summary>
    public static void PurchaseCRY(string receipt, Action<Exception> error, Action<HttpCharacter> callback)
    {
        instance.PurchaseCRYRequest(auth, receipt, error, character =>
        {
            callback(character);
        });
    }

    public static void License(string licenseId, Action<Exception> error, Action<HttpCharacter> callback)
    {
        instance.LicenseRequest(auth, licenseId, error, character =>
        {
            callback(character);
        });
    }

    /// <summary>
    /// Sends the log as UTF-8 bytes and the screenshot encoded as PNG. The callback only learns
    /// success or failure, because the exception is dropped. A null callback is allowed.
    /// </summary>
    public static void SendEmail(string email, string subject, string text, string log, Texture2D screenshot, Action<bool> callback)
    {
        instance.SendEmailRequest(email, subject, text, Encoding.UTF8.GetBytes(log), screenshot.EncodeToPNG(), ex =>
        {
            if (callback != null) callback(false);
        }, () =>
        {
            if (callback != null) callback(true);
        });
    }

    /// <summary>
    /// Copies balances and premium state from a server character into userInfo. Pass consumables as
    /// false to keep the local repairskit and shieldkit counts unchanged.
    /// </summary>
    public static void UpdateProfileData(HttpCharacter character, bool consumables = true)
    {
        UserManager.Instance.userInfo.credits = (int)character.credits;
        UserManager.Instance.userInfo.crystallit = (int)character.crystallit;
        if (consumables)
        {
            UserManager.Instance.userInfo.repairskit = character.repairskit;
            UserManager.Instance.userInfo.shieldkit = character.shieldkit;
        }
        UserManager.Instance.userInfo.premium = character.premium;
        UserManager.Instance.userInfo.premiumDate = character.premiumDate;
    }
}
