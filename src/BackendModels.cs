/*
 * Data classes that mirror backend JSON records for game content and player state, most deriving
 * from HttpBaseResponse for shared id, etag and version fields. Several records copy their numbers
 * onto live Unity components, narrowing doubles to floats, and some also load a charge prefab
 * through ResourceLoader. HttpShipset ties the catalogue together: it resolves its ship and module
 * ids through BackendManager lookups to build default loadouts, total prices per currency, pick
 * the highest rank and accumulate combat and physics stats. HttpBattleStatisticTop turns a
 * leaderboard into rows for display.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Holds the single error field of a failed response body; HttpTransport maps the response text
/// onto this class to replace the raw transport error message when parsing succeeds.
/// </summary>
public class HttpError
{
    public string error;

    public HttpError()
    { }

    public HttpError(string inputError)
    {
        error = inputError;
    }
}

/// <summary>
/// Pairs an access token with a verify token derived from it, so the two must be kept in step
/// whenever accessToken changes.
/// </summary>
public class HttpAuth
{
    public string accessToken;
    public string verifyToken;


    /// <summary>
    /// Leaves both tokens null and derives no verify token; call UpdateVerifyToken after setting
    /// accessToken.
    /// </summary>
    public HttpAuth()
    { }

    public HttpAuth(string inputAccessToken)
    {
        accessToken = inputAccessToken;
        UpdateVerifyToken();
    }

    /// <summary>
    /// Builds a VerifyRequest from a fixed embedded key string and stores what its GetToken returns
    /// for the current accessToken; call it again after changing accessToken or verifyToken goes
    /// stale.
    /// </summary>
    public void UpdateVerifyToken()
    {
        VerifyRequest verifyRequest = new VerifyRequest("AAAAB3NzaC1yc2EAAAADAQABAAABAQDJWUksRVzAV/jFnIo8iCIPZdSsto7pSvB1exONLwSdVRTbBMo/85Ql8ckUoX9zgtMCZ+wX8YoPi/Qidd6RdBGB8dZUq7yThi8iq0qhMYpycs661etpOYLUXHKF0X8fvvNKU+IhEWsM0rNy+Lz6R8H7lNeIb93TLBsKynOMpfEgLIHLCG0zbIR7buMSK8/VaiMY6Gwo97YFPQX8VaFSu6Ol4pAl08RAbZCYKchwyko5u5WsccFUBvpAfJoX9eubzWuhnTf2MlFzawlnJLNs+/JFAS95AdY1jEW8jRAfKlOD3G7I0TTu3aV71FwQZxihHf+vLcgT/5bsBLXucPaZs0Df");
        verifyToken = verifyRequest.GetToken(accessToken);
    }
}

/// <summary>
/// Shared record fields: _id is the value other records keep in their ...Id fields, as HttpShipset
/// does with shipId; etag starts empty rather than null.
/// </summary>
[Serializable]
public abstract class HttpBaseResponse
{
    public string _id;
    public string etag = string.Empty;
    public int __v;

    protected HttpBaseResponse()
    { }
}

public class HttpBaseObject : HttpBaseResponse
{
    public string name;

    public HttpBaseObject()
    { }
}

public class HttpDescriptionData : HttpBaseResponse
{
    public HttpLanguage[] languages;
    public HttpDescription[] descriptions;

    public HttpDescriptionData()
    { }
}

public class HttpLanguage : HttpBaseResponse
{
    public string name;

    public HttpLanguage()
    { }
}

public class HttpDescription : HttpBaseResponse
{
    public string descriptionCode;
    public HttpDescriptionItem[] descriptionItems;
    public HttpDescription()
    { }
}

public class HttpDescriptionItem : HttpBaseResponse
{
    public string language;
    public string descriptionItem;

    public HttpDescriptionItem()
    { }
}

/// <summary>
/// Holds the full catalogue in one response, one array per record kind; entries in one array point
/// at entries of others through their ...Id fields.
/// </summary>
public class HttpFullGameData : HttpBaseResponse
{
    public HttpRank[] ranks;
    public HttpCurrency[] currencies;
    public HttpShip[] ships;
    public HttpShipClass[] shipclasses;
    public HttpShipFighter[] shipfighters;
    public HttpShipPhysicalBasedModel[] shipphysicalbasedmodels;
    public HttpModuleType[] mouduletypes;
    public HttpModule[] modules;
    public HttpProjectile[] projectiles;
    public HttpAfterburnerInjector[] afterburnerinjectors;
    public HttpEngineInjector[] engineinjectors;
    public HttpHullOptimization[] hulloptimizations;
    public HttpThrustersInjector[] thrustersinjectors;
    public HttpShieldExtender[] shieldextenders;
    public HttpShieldRecharger[] shieldrechargers;
    public HttpRadar[] radars;
    public HttpSightingSystem[] sightingsystems;

    public HttpFullGameData()
    { }
}

/// <summary>
/// exp is the only field GetRank compares, so a higher exp counts as a higher rank.
/// </summary>
public class HttpRank : HttpBaseResponse
{
    public int exp;
    public string name;


    public HttpRank()
    { }
}

/// <summary>
/// Price code compares name against CR and CRY to decide which total an item counts toward.
/// </summary>
public class HttpCurrency : HttpBaseResponse
{
    public string name;

    public HttpCurrency()
    { }
}

/// <summary>
/// The ...Id fields hold _id values of other catalogue records, resolved through BackendManager
/// lookups such as GetShipFighter, GetRank and GetCurrency; price is in the currency named by
/// currencyId.
/// </summary>
public class HttpShip : HttpBaseResponse
{
    public string descriptionId;
    public string nameId;
    public string shipPhysicalBasedModelId;
    public string shipFighterId;
    public string rankId;
    public string currencyId;
    public int price;
    public string pathToPrefab;
    public string shipClassId;
    public string name;
    public double expMod;
    public double crMod;

    public HttpShip()
    { }
}

[Serializable]
public class HttpShipClass : HttpBaseResponse
{
    public string name;

    public HttpShipClass()
    { }
}

/// <summary>
/// weaponSlots and subsystemSlots set the array sizes of new HttpShipset loadouts built for a ship
/// using this fighter.
/// </summary>
[Serializable]
public class HttpShipFighter : HttpBaseResponse
{
    public int weaponSlots;
    public int subsystemSlots;
    public double onBoardFireResist;
    public int fuelRegeneration;
    public int fuelConsumption;
    public int forsageFuel;
    public double shieldRecoveryValue;
    public double hullArmorDamageFactor;
    public double shieldDamageFactor;
    public int hullArmor;
    public int shieldCapacity;
    public string name;

    public HttpShipFighter()
    { }

    /// <summary>
    /// Copies every stat except name onto the live fighter, narrowing the double values to float.
    /// </summary>
    public void ConfigureSpaceShipFighter(SpaceShipFighter input)
    {
        input.shieldCapacity = shieldCapacity;
        input.hullArmor = hullArmor;
        input.shieldDamageFactor = (float)shieldDamageFactor;
        input.hullArmorDamageFactor = (float)hullArmorDamageFactor;
        input.shieldRecoveryValue = (float)shieldRecoveryValue;
        input.forsageFuel = forsageFuel;
        input.fuelConsumption = fuelConsumption;
        input.fuelRegeneration = fuelRegeneration;
        input.onBoardFireResist = (float)onBoardFireResist;
        input.subsystemSlots = subsystemSlots;
        input.weaponSlots = weaponSlots;
    }
}

[Serializable]
public class HttpShipPhysicalBasedModel : HttpBaseResponse
{
    public double forsageTime;
    public double forsagePower;
    public double maxRoll;
    public double maxYaw;
    public double maxPitch;
    public double roll;
    public double yaw;
    public double pitch;
    public double enginePower;
    public double mass;
    public string name;

    public HttpShipPhysicalBasedModel()
    { }

    /// <summary>
    /// Sets mass both on the fighter and on its physics model's rigidbody, then fills the
    /// SpaceShipPhysicalBasedModel component found on the same GameObject; that component must be
    /// present, since the result of GetComponent is used without a null check.
    /// </summary>
    public void ConfigureSpaceShipFighter(SpaceShipFighter input)
    {
        input.mass = (float)mass;
        input.spaceShipPhysicalBasedModel.rigidBody.mass = (float)mass;
        var physics = input.GetComponent<SpaceShipPhysicalBasedModel>();
        physics.engiePower = (float)enginePower;
        physics.pitch = (float)pitch;
        physics.yaw = (float)yaw;
        physics.roll = (float)roll;
        physics.maxPitch = (float)maxPitch;
        physics.maxYaw = (float)maxYaw;
        physics.maxRoll = (float)maxRoll;
        physics.forsagePower = (float)forsagePower;
        physics.forsageTime = (float)forsageTime;
    }
}

public class HttpModuleType : HttpBaseResponse
{
    public string name;

    public HttpModuleType()
    { }

    /// <summary>
    /// Numeric module kinds; GetDPS, GetAlphaStrike and CalculateStats switch on the module type's
    /// name string, not on these values.
    /// </summary>
    public enum ModuleType
    {
        projectile = 1,
        launcher = 2,
        radar = 3,
        sightingSystem = 4
    }
}

/// <summary>
/// A catalogue module: moduleTypeId names its HttpModuleType, and moduleDetailId points to the
/// type-specific record, such as an HttpProjectile when the type's name is projectile.
/// </summary>
public class HttpModule : HttpBaseResponse
{
    public string descriptionId;
    public string nameId;
    public string moduleDetailId;
    public string moduleTypeId;
    public string rankId;
    public string currencyId;
    public int price;
    public double expMod;
    public double crMod;
    public string pathToPrefab;
    public bool isWeapon;
    public string name;

    public HttpModule()
    { }

    /// <summary>
    /// Only projectile modules yield damage per second; any other type name returns 0. The charge
    /// prefab named by the projectile is loaded to read its damage, which is divided by tempOfFire:
    /// damage 40 with tempOfFire 0.5 gives 80. The division is done in double, so a tempOfFire of
    /// zero gives infinity instead of throwing.
    /// </summary>
    public virtual float GetDPS()
    {
        float toReturn = 0;
        var moduleTypeInfo = BackendManager.GetModuleType(this.moduleTypeId);
        switch (moduleTypeInfo.name)
        {
            case "projectile":
                HttpProjectile projectile = BackendManager.GetProjectile(this.moduleDetailId);
                Charge projectileCharge = ResourceLoader.Instance.Load(projectile.pathToCharge, true).GetComponent<Charge>();
                projectileCharge.CompleteUsing();
                toReturn = (float)(projectileCharge.damage / projectile.tempOfFire);
                break;
        }
        return toReturn;
    }

    /// <summary>
    /// Damage of one charge, read from the loaded charge prefab, for projectile modules; other
    /// module types give 0.
    /// </summary>
    public virtual float GetAlphaStrike()
    {
        float toReturn = 0;
        var moduleTypeInfo = BackendManager.GetModuleType(this.moduleTypeId);
        switch (moduleTypeInfo.name)
        {
            case "projectile":
                HttpProjectile projectile = BackendManager.GetProjectile(this.moduleDetailId);
                Charge projectileCharge = ResourceLoader.Instance.Load(projectile.pathToCharge, true).GetComponent<Charge>();
                projectileCharge.CompleteUsing();
                toReturn = projectileCharge.damage;
                break;
        }
        return toReturn;
    }
}

public class HttpProjectile : HttpBaseResponse
{
    public double trackingSpeed;
    public double dispersion;
    public double recoilPower;
    public double cooling;
    public double heating;
    public double overHeating;
    public double rechargeTime;
    public double tempOfFire;
    public double preparationTime;
    public int chargeCount;
    public double mass;
    public string pathToCharge;
    public int slotType;
    public string name;

    public HttpProjectile()
    { }

    /// <summary>
    /// Copies gun parameters onto the Gun as floats, then loads the prefab at pathToCharge on every
    /// call and assigns its Charge component, so pathToCharge must name a prefab that has one.
    /// </summary>
    public void ConfigureProjectile(Gun input)
    {
        input.mass = (float)mass;
        input.chargeCount = chargeCount;
        input.slotType = slotType;
        input.preparationTime = (float)preparationTime;
        input.tempOfFire = (float)tempOfFire;
        input.rechargeTime = (float)rechargeTime;
        input.overHeating = (float)overHeating;
        input.heating = (float)heating;
        input.cooling = (float)cooling;
        input.recoilPower = (float)recoilPower;
        input.trackingSpeed = (float)trackingSpeed;
        input.dispersion = (float)dispersion;
        GameObject go = ResourceLoader.Instance.Load(pathToCharge, true);
        input.charge = go.GetComponent<Charge>();
        input.charge.CompleteUsing();
    }
}


public class HttpRadar : HttpBaseResponse
{
    public double lockingSpeed;
    public double lockingRange;
    public double lockingField;
    public double mass;
    public string name;

    public HttpRadar()
    { }

    /// <summary>
    /// Copies radar values onto the component and, when given, runs callback synchronously
    /// afterwards, so the callback sees the new values.
    /// </summary>
    public void ConfigureRadar(Radar input, Action callback = null)
    {
        input.lockingField = (float)lockingField;
        input.lockingRange = (float)lockingRange;
        input.lockingSpeed = (float)lockingSpeed;
        input.mass = (float)mass;

        if (callback != null)
        {
            callback();
        }
    }

}

public class HttpSightingSystem : HttpBaseResponse
{
    public double accuracy;
    public double mass;
    public string name;

    public HttpSightingSystem()
    { }

    /// <summary>
    /// Same pattern as the other Configure methods: copy values, then run the optional callback at
    /// once.
    /// </summary>
    public void Configure(SightingSystem input, Action callback = null)
    {
        input.mass = (float)mass;
        input.accuracy = (float)accuracy;

        if (callback != null)
        {
            callback();
        }
    }
}

public class HttpAfterburnerInjector : HttpBaseResponse
{
    public double boostFactor;
    public double mass;
    public string name;

    public HttpAfterburnerInjector()
    { }

    public void Configure(AfterburnerInjector input, Action callback = null)
    {
        input.mass = (float)mass;
        input.boostFactor = (float)boostFactor;

        if (callback != null)
        {
            callback();
        }
    }
}

public class HttpEngineInjector : HttpBaseResponse
{
    public double boostFactor;
    public double mass;
    public string name;

    public HttpEngineInjector()
    { }

    public void Configure(EngineInjector input, Action callback = null)
    {
        input.mass = (float)mass;
        input.boostFactor = (float)boostFactor;

        if (callback != null)
        {
            callback();
        }
    }
}

public class HttpHullOptimization : HttpBaseResponse
{
    public double massFactor;
    public double mass;
    public string name;

    public HttpHullOptimization()
    { }

    /// <summary>
    /// massFactor is copied as is; CalculateStats treats it as the fraction of accumulated mass to
    /// remove.
    /// </summary>
    public void Configure(HullOptimization input, Action callback = null)
    {
        input.mass = (float)mass;
        input.massFactor = (float)massFactor;

        if (callback != null)
        {
            callback();
        }
    }
}

public class HttpThrustersInjector : HttpBaseResponse
{
    public double boostFactor;
    public double mass;
    public string name;

    public HttpThrustersInjector()
    { }

    public void Configure(ThrustersInjector input, Action callback = null)
    {
        input.mass = (float)mass;
        input.boostFactor = (float)boostFactor;

        if (callback != null)
        {
            callback();
        }
    }
}

public class HttpShieldExtender : HttpBaseResponse
{
    public double shield;
    public double mass;
    public string name;

    public HttpShieldExtender()
    { }

    public void Configure(ShieldExtender input, Action callback = null)
    {
        input.mass = (float)mass;
        input.shield = (float)shield;

        if (callback != null)
        {
            callback();
        }
    }
}

public class HttpShieldRecharger : HttpBaseResponse
{
    public double boostFactor;
    public double mass;
    public string name;

    public HttpShieldRecharger()
    { }

    public void Configure(ShieldRecharger input, Action callback = null)
    {
        input.mass = (float)mass;
        input.boostFactor = (float)boostFactor;

        if (callback != null)
        {
            callback();
        }
    }
}

/// <summary>
/// Arrays and list start empty so a character with no ship sets, battles, transactions or inventory
/// can be iterated without null checks when those fields are not filled in.
/// </summary>
public class HttpFullCharacter : HttpBaseResponse
{
    public HttpCharacter character;
    public HttpBattleStatistic battlestatistic;
    public HttpShipset[] shipsets = new HttpShipset[0];
    public HttpBattle[] battles = new HttpBattle[0];
    public HttpTransaction[] transactions = new HttpTransaction[0];
    public List<HttpInventory> inventory = new List<HttpInventory>();


    public HttpFullCharacter()
    { }
}

/// <summary>
/// One inventory entry, pairing an object id with its type string.
/// </summary>
public class HttpInventory
{
    public string object_id;
    public string object_type;
    public HttpInventory() { }

}

public class HttpCharacter : HttpBaseResponse
{
    public double sellTax;
    public int shipSlotMaxCount;
    public double crystallit;
    public double credits;
    public double exp;
    public string currentShipSetId;
    public string name;
    public string userId;
    public string premiumDate;
    public bool premium;
    public int repairskit;
    public int shieldkit;
    public List<HttpInventory> inventory;


    public HttpCharacter()
    { }

    /// <summary>
    /// Copies the user's values; shipSlotMaxCount is not copied and stays 0, and inventory refers
    /// to the same list as the user's, so changes through one show in the other.
    /// </summary>
    public HttpCharacter(UserInfo user)
    {
        this.sellTax = user.sellTax;
        this.crystallit = user.crystallit;
        this.credits = user.credits;
        this.exp = user.exp;
        this.currentShipSetId = user.currentShipSetId;
        this.name = user.name;
        this.userId = user.userId;
        this.premiumDate = user.premiumDate;
        this.premium = user.premium;
        this.repairskit = user.repairskit;
        this.shieldkit = user.shieldkit;
        this.inventory = user.inventory;
    }
}

public class HttpBattleStatistic : HttpBaseResponse
{
    public int deaths;
    public int kills;
    public int loses;
    public int wins;
    public int battles;
    public string characterId;


    public HttpBattleStatistic()
    { }
}

/// <summary>
/// Leaderboard entry whose characterId is an embedded object carrying a name, not an id string as
/// in HttpBattleStatistic.
/// </summary>
public class HttpBattleStatisticTopEntity : HttpBaseObject
{
    public int deaths;
    public int kills;
    public int loses;
    public int wins;
    public int battles;
    public HttpBaseObject characterId;


    public HttpBattleStatisticTopEntity()
    { }
}

public class HttpBattleStatisticTop : HttpBaseResponse
{
    public HttpBattleStatisticTopEntity[] top;


    public HttpBattleStatisticTop()
    { }

    /// <summary>
    /// Builds one row per leaderboard slot in order, with number as the 1-based position. Positions
    /// 1 to 10 get a fixed bounty formatted with the ru culture's thousands grouping and a CRY
    /// suffix, so position 1 shows 2000 with that culture's group separator; rows past the tenth
    /// keep no bounty. top must not be null, since its Length is read first.
    /// </summary>
    public UIBattleStatisticTopData[] ToDisplayable()
    {
        UIBattleStatisticTopData[] toReturn = new UIBattleStatisticTopData[top.Length];

        for (int i = 0; i < top.Length; i++)
        {
            UIBattleStatisticTopData data = new UIBattleStatisticTopData();
            // A null entry leaves its slot in the result null, so callers must handle null rows;
            // later entries still count it in their position numbers.
            if (top[i] == null)
                continue;
            data.battles = top[i].battles;
            data.kills = top[i].kills;
            // A missing character object leaves the row's name unset rather than throwing.
            if (top[i].characterId != null)
                data.name = top[i].characterId.name;
            data.number = i + 1;
            data.wins = top[i].wins;
            switch (i)
            {
                case 0:
                    data.bounty = 2000.ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " CRY";
                    break;
                case 1:
                    data.bounty = 1700.ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " CRY";
                    break;
                case 2:
                    data.bounty = 1200.ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " CRY";
                    break;
                case 3:
                    data.bounty = 500.ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " CRY";
                    break;
                case 4:
                    data.bounty = 450.ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " CRY";
                    break;
                case 5:
                    data.bounty = 400.ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " CRY";
                    break;
                case 6:
                    data.bounty = 350.ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " CRY";
                    break;
                case 7:
                    data.bounty = 300.ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " CRY";
                    break;
                case 8:
                    data.bounty = 250.ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " CRY";
                    break;
                case 9:
                    data.bounty = 200.ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " CRY";
                    break;
            }

            toReturn[i] = data;
        }
        return toReturn;
    }
}


/// <summary>
/// Holds a shipset array as one response object; the constructor keeps the given array itself, not
/// a copy.
/// </summary>
public class HttpShipsets : HttpBaseResponse
{
    public HttpShipset[] shipsets;


    public HttpShipsets()
    { }

    public HttpShipsets(HttpShipset[] inputShipsets)
    {
        shipsets = inputShipsets;
    }
}

/// <summary>
/// A loadout: one ship id plus arrays of module ids for weapon and subsystem slots, which start
/// empty so a new instance can be iterated.
/// </summary>
[Serializable]
public class HttpShipset : HttpBaseResponse
{
    public bool active = false;
    public string shipId;
    public string name;
    public string characterId;
    public string[] subsystems = new string[0];
    public string[] weapons = new string[0];

    public HttpShipset()
    { }

    /// <summary>
    /// Resolves the ship through BackendManager.GetShip with the given string, sizes the weapon and
    /// subsystem arrays from the ship's fighter slot counts, and fills every slot with a fixed
    /// module id; a fighter with 2 weapon and 3 subsystem slots yields arrays of 2 and 3.
    /// </summary>
    public HttpShipset(string inputShipName)
    {
        var shipInfo = BackendManager.GetShip(inputShipName);
        this.name = shipInfo.name;
        var shipFighter = BackendManager.GetShipFighter(shipInfo.shipFighterId);
        this.shipId = shipInfo._id;
        this.weapons = new string[shipFighter.weaponSlots];
        this.subsystems = new string[shipFighter.subsystemSlots];

        for (int i = 0; i < this.weapons.Length; i++)
        {
            this.weapons[i] = "57a7129b4c3bbe3c24f539e7";
        }

        for (int i = 0; i < this.subsystems.Length; i++)
        {
            this.subsystems[i] = "57a712bf4c3bbe3c24f539e8";
        }
    }

    /// <summary>
    /// Same as the string constructor, but starts from an already resolved ship record and skips
    /// the ship lookup.
    /// </summary>
    public HttpShipset(HttpShip shipInfo)
    {
        this.name = shipInfo.name;
        var shipFighter = BackendManager.GetShipFighter(shipInfo.shipFighterId);
        this.shipId = shipInfo._id;
        this.weapons = new string[shipFighter.weaponSlots];
        this.subsystems = new string[shipFighter.subsystemSlots];


        for (int i = 0; i < this.weapons.Length; i++)
        {
            this.weapons[i] = "57a7129b4c3bbe3c24f539e7";
        }

        for (int i = 0; i < this.subsystems.Length; i++)
        {
            this.subsystems[i] = "57a712bf4c3bbe3c24f539e8";
        }
    }

    /// <summary>
    /// Takes the network shipset's arrays by reference, so later slot edits through either object
    /// affect both; name, characterId and active keep their defaults.
    /// </summary>
    public HttpShipset(NetworkShipset inputNetworkShipset)
    {
        this.shipId = inputNetworkShipset.shipId;
        this.weapons = inputNetworkShipset.weapons;
        this.subsystems = inputNetworkShipset.subsystems;
    }

    /// <summary>
    /// The returned object shares this shipset's arrays rather than copies of them.
    /// </summary>
    public NetworkShipset ToNetworkShipset()
    {
        return new NetworkShipset
        {
            shipId = this.shipId,
            weapons = this.weapons,
            subsystems = this.subsystems
        };
    }

    /// <summary>
    /// Credit-only total: ship and modules priced in any other currency add nothing.
    /// </summary>
    public int CalculateCRPrice()
    {
        return CalculateCRPrice(false);
    }
    /// <summary>
    /// Sums prices of the ship and every slotted module. Items in the currency named CR count at
    /// face value; other items count only when isCry is set, scaled by the ship's rank multiplier
    /// and truncated to int. With isCry and a rank 2 ship, a module costing 10 in another currency
    /// adds 420. Every slot id must resolve to a module and currency, since the lookup results are
    /// dereferenced directly.
    /// </summary>
    public int CalculateCRPrice(bool isCry)
    {
        var shipInfo = BackendManager.GetShip(shipId);
        var currency = BackendManager.GetCurrency(shipInfo.currencyId);

        // The multiplier comes from the ship's rank alone and is reused for every module, whatever
        // the module's own rank.
        float crymod = 1;

        if (isCry)
        {
            var shipRank = BackendManager.GetRank(shipInfo.rankId);
            crymod = GetCRYMod(shipRank.name);
        }

        int full = currency.name == "CR" ? shipInfo.price : isCry ? (int)(shipInfo.price * crymod) : 0;

        for (int i = 0; i < this.weapons.Length; i++)
        {
            var modInfo = BackendManager.GetModule(this.weapons[i]);
            currency = BackendManager.GetCurrency(modInfo.currencyId);
            full += currency.name == "CR" ? modInfo.price : isCry ? (int)(modInfo.price * crymod) : 0;
        }

        for (int i = 0; i < this.subsystems.Length; i++)
        {
            var modInfo = BackendManager.GetModule(this.subsystems[i]);
            currency = BackendManager.GetCurrency(modInfo.currencyId);
            full += currency.name == "CR" ? modInfo.price : isCry ? (int)(modInfo.price * crymod) : 0;
        }
        return full;
    }

    /// <summary>
    /// Rank names 1 to 5 map to fixed multipliers; any other rank name keeps 1.
    /// </summary>
    private float GetCRYMod(string rank)
    {
        float result = 1f;
        switch (rank)
        {
            case "1":
                result = 1;
                break;
            case "2":
                result = 42;
                break;
            case "3":
                result = 58;
                break;
            case "4":
                result = 140;
                break;
            case "5":
                result = 610;
                break;
        }


        return result;
    }

    /// <summary>
    /// Sums face prices of the ship and modules whose currency is named CRY, with no rank scaling;
    /// items in other currencies add 0.
    /// </summary>
    public int CalculateCRYPrice()
    {
        var shipInfo = BackendManager.GetShip(shipId);
        var currency = BackendManager.GetCurrency(shipInfo.currencyId);

        int full = currency.name == "CRY" ? shipInfo.price : 0;

        for (int i = 0; i < this.weapons.Length; i++)
        {
            var modInfo = BackendManager.GetModule(this.weapons[i]);
            currency = BackendManager.GetCurrency(modInfo.currencyId);

            full += currency.name == "CRY" ? modInfo.price : 0;
        }

        for (int i = 0; i < this.subsystems.Length; i++)
        {
            var modInfo = BackendManager.GetModule(this.subsystems[i]);
            currency = BackendManager.GetCurrency(modInfo.currencyId);

            full += currency.name == "CRY" ? modInfo.price : 0;
        }
        return full;
    }

    /// <summary>
    /// Sums weapon damage into dps and alphaStrike and applies subsystem effects to the two passed
    /// records, which are changed in place, so pass copies if the originals must keep their values.
    /// Weapons run first, so their mass is already counted when a hull optimization scales mass
    /// down.
    /// </summary>
    public void CalculateStats(out float dps, out float alphaStrike, ref HttpShipFighter shipFighter, ref HttpShipPhysicalBasedModel shipPhysicalBasedModel)
    {
        // Each projectile weapon adds damage divided by tempOfFire to dps and its full charge
        // damage to alphaStrike; other weapon types add nothing.
        dps = alphaStrike = 0;

        foreach (string weaponId in weapons)
        {
            // Slots whose id or module name is empty-weapon contribute nothing and need no further
            // lookups.
            if (weaponId == "empty-weapon") continue;
            var weaponInfo = BackendManager.GetModule(weaponId);
            if (weaponInfo.name == "empty-weapon")
            {
                continue;
            }
            var moduleTypeInfo = BackendManager.GetModuleType(weaponInfo.moduleTypeId);
            switch (moduleTypeInfo.name)
            {
                case "projectile":
                    HttpProjectile projectile = BackendManager.GetProjectile(weaponInfo.moduleDetailId);
                    Charge projectileCharge = ResourceLoader.Instance.Load(projectile.pathToCharge, true).GetComponent<Charge>();
                    projectileCharge.CompleteUsing();
                    shipPhysicalBasedModel.mass += projectile.mass;
                    dps += (float)(projectileCharge.damage * (1f / projectile.tempOfFire));
                    alphaStrike += projectileCharge.damage;
                    break;
            }
        }


        foreach (string subsystemId in subsystems)
        {
            if (subsystemId == "empty-weapon") continue;
            HttpModule subsystemInfo = BackendManager.GetModule(subsystemId);
            // Modules named empty-subsystem are skipped before their type is looked up.
            if (subsystemInfo.name == "empty-subsystem") continue;
            var moduleTypeInfo = BackendManager.GetModuleType(subsystemInfo.moduleTypeId);
            switch (moduleTypeInfo.name)
            {
                case "radar":
                    HttpRadar radar = BackendManager.GetRadar(subsystemInfo.moduleDetailId);
                    shipPhysicalBasedModel.mass += radar.mass;
                    break;
                case "sightingSystem":
                    HttpSightingSystem sightingSystem = BackendManager.GetSightingSystem(subsystemInfo.moduleDetailId);
                    shipPhysicalBasedModel.mass += sightingSystem.mass;
                    break;
                case "afterburnerinjector":
                    HttpAfterburnerInjector afterburnerInjector = BackendManager.GetAfterburnerInjector(subsystemInfo.moduleDetailId);
                    shipPhysicalBasedModel.mass += 1 + afterburnerInjector.mass;
                    shipPhysicalBasedModel.forsagePower *= 1 + afterburnerInjector.boostFactor;
                    break;
                case "engineinjector":
                    HttpEngineInjector engineInjector = BackendManager.GetEngineInjector(subsystemInfo.moduleDetailId);
                    shipPhysicalBasedModel.mass += engineInjector.mass;
                    // Boost factors multiply, so two engine injectors of 0.1 each give 1.1 × 1.1 =
                    // 1.21 times the engine power.
                    shipPhysicalBasedModel.enginePower *= 1 + engineInjector.boostFactor;
                    break;
                case "hulloptimization":
                    HttpHullOptimization hullOptimization = BackendManager.GetHullOptimization(subsystemInfo.moduleDetailId);
                    // Removes a fraction of the mass accumulated so far, so modules handled after
                    // this slot are not reduced; mass 200 with massFactor 0.1 becomes 180.
                    shipPhysicalBasedModel.mass -= shipPhysicalBasedModel.mass * hullOptimization.massFactor;
                    break;
                case "thrustersinjector":
                    HttpThrustersInjector thrustersInjector = BackendManager.GetThrustersInjector(subsystemInfo.moduleDetailId);
                    shipPhysicalBasedModel.mass += 1 + thrustersInjector.mass;
                    shipPhysicalBasedModel.maxPitch *= 1 + thrustersInjector.boostFactor;
                    shipPhysicalBasedModel.maxYaw *= 1 + thrustersInjector.boostFactor;
                    shipPhysicalBasedModel.maxRoll *= 1 + thrustersInjector.boostFactor;
                    // Turn rates grow one and a half times as much as their limits: boostFactor
                    // 0.2 scales maxPitch by 1.2 and pitch by 1.3.
                    shipPhysicalBasedModel.pitch *= 1 + thrustersInjector.boostFactor * 1.5;
                    shipPhysicalBasedModel.yaw *= 1 + thrustersInjector.boostFactor * 1.5;
                    shipPhysicalBasedModel.roll *= 1 + thrustersInjector.boostFactor * 1.5;
                    break;
                case "shieldextender":
                    HttpShieldExtender shieldExtender = BackendManager.GetShieldExtender(subsystemInfo.moduleDetailId);
                    shipPhysicalBasedModel.mass += shieldExtender.mass;
                    // The extender's shield is truncated to int before adding, so 12.9 adds 12.
                    shipFighter.shieldCapacity += (int)shieldExtender.shield;
                    break;
                case "shieldrecharger":
                    HttpShieldRecharger shieldRecharger = BackendManager.GetShieldRecharger(subsystemInfo.moduleDetailId);
                    shipPhysicalBasedModel.mass += shieldRecharger.mass;
                    shipFighter.shieldRecoveryValue *= 1 + shieldRecharger.boostFactor;
                    break;
            }
        }
    }

    /// <summary>
    /// Returns the rank with the highest exp among the ship and every slotted module; because the
    /// comparison is strict, ties keep the earlier one, with the ship checked first, then weapons,
    /// then subsystems.
    /// </summary>
    public HttpRank GetRank()
    {
        HttpRank highestRank = BackendManager.GetRank(BackendManager.GetShip(shipId).rankId);
        foreach (string weaponId in weapons)
        {
            HttpRank weaponRank = BackendManager.GetRank(BackendManager.GetModule(weaponId).rankId);
            if (weaponRank.exp > highestRank.exp)
            {
                highestRank = weaponRank;
            }
        }
        foreach (string subsystemId in subsystems)
        {
            HttpRank subsystemRank = BackendManager.GetRank(BackendManager.GetModule(subsystemId).rankId);
            if (subsystemRank.exp > highestRank.exp)
            {
                highestRank = subsystemRank;
            }
        }
        return highestRank;
    }
}

/// <summary>
/// Holds a battle array as one response object; the constructor keeps the given array itself, not a
/// copy.
/// </summary>
public class HttpBattles : HttpBaseResponse
{
    public HttpBattle[] battles;


    public HttpBattles()
    { }

    public HttpBattles(HttpBattle[] inputBattles)
    {
        battles = inputBattles;
    }
}

public class HttpBattle : HttpBaseResponse
{
    public bool bonus;
    public bool win;
    public int credits;
    public int exp;
    public int deaths;
    public int kills;
    public string characterId;
    public string date;

    public HttpBattle()
    { }
}

public class HttpTransactions : HttpBaseResponse
{
    public HttpTransaction[] transactions;


    public HttpTransactions()
    { }
}

public class HttpTransaction : HttpBaseResponse
{
    public double balance;
    public string product;
    public string productType;
    public double value;
    public string currencyId;
    public string characterId;
    public string date;


    public HttpTransaction()
    { }
}
