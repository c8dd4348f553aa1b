/*
 * Shows a short summary card for a ship set: icon, split name, description, faction, generation
 * and battle rating. Configure resolves the set's ship, fighter, physical model and module records
 * from BackendManager, caches them in protected fields for derived classes, then writes the
 * labels. The empty ship is sent to Reset instead. Reset shows the "empty" term and zeros and
 * leaves the cached fields as they were.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using I2.Loc;

public class UIShipShortInfo : UIWidget
{
    #region Properties   

    public Image icon;

    public Text shipModel;
    public Text shipAlias;

    public Text shipDescription;

    public UIDynamicDescriptionLoader faction;
    public UIDynamicDescriptionLoader battleRating;
    public UIDynamicDescriptionLoader generation;

    protected HttpShipset m_shipSetInfo;
    protected HttpShip m_shipInfo;
    protected HttpShipFighter m_fighterInfo;
    protected HttpShipPhysicalBasedModel m_physicalBasedInfo;

    protected HttpModule[] m_modules;

    #endregion

    #region Methods   

    public virtual void Configure(HttpShipset shipSetInfo)
    {
        // shipSetInfo must be non-null, because its ship id is resolved before anything is cached.
        if (BackendManager.GetShip(shipSetInfo.shipId).name == "empty-ship")
        {
            Reset();
            return;
        }
        
        m_shipSetInfo = shipSetInfo;
        m_shipInfo = BackendManager.GetShip(m_shipSetInfo.shipId);
        m_fighterInfo = BackendManager.GetShipFighter(m_shipInfo.shipFighterId);
        m_physicalBasedInfo = BackendManager.GetShipPhysicalBasedModel(m_shipInfo.shipPhysicalBasedModelId);        

        // Weapons take indices [0, weapons.Length) and subsystems follow them. Empty entries stay
        // null.
        m_modules = new HttpModule[m_shipSetInfo.subsystems.Length + m_shipSetInfo.weapons.Length];        

        for (int i = 0; i < m_shipSetInfo.weapons.Length; i++)
        {
            if (BackendManager.GetModule(m_shipSetInfo.weapons[i]).name == "empty-weapon")
                continue;

            m_modules[i] = BackendManager.GetModule(m_shipSetInfo.weapons[i]);
        }

        // Example: 2 weapons and 3 subsystems give 5 entries. Subsystems fill i = 2 to 4, read
        // from index = i - 2, that is 0 to 2.
        for (int i = m_shipSetInfo.weapons.Length; i < m_modules.Length; i++)
        {
            int index = i - m_shipSetInfo.weapons.Length;

            if (BackendManager.GetModule(m_shipSetInfo.subsystems[index]).name == "empty-subsystem")
                continue;

            m_modules[i] = BackendManager.GetModule(m_shipSetInfo.subsystems[index]);
        }
        Debug.LogError(m_shipInfo.name);
        string shipName = Utilities.ItemNameToLocalizedName(m_shipInfo.name);
        string localizedDescription = Utilities.ItemNameToLocalizedDescription(m_shipInfo.name);
        // The faction is always the "federation" term, whatever the ship.
        string factionName = LocalizationManager.GetTermTranslation("federation");
        HttpRank rank = BackendManager.GetRank(m_shipInfo.rankId);

        Sprite sprite = UISpriteIconCollection.Instance.GetShopSprite(m_shipInfo.name);

        SetIcon(sprite);

        SetName(shipName);
        SetFaction(factionName);
        SetDescription(localizedDescription);
        SetBattleRating(GetBattleRating());
        SetGeneration(rank.name);
    }

    public void Reset()
    {
        SetIcon(UISpriteIconCollection.Instance.GetShopSprite("empty-ship"));

        SetName(LocalizationManager.GetTermTranslation("empty"));
        SetFaction(LocalizationManager.GetTermTranslation("empty"));
        SetDescription(LocalizationManager.GetTermTranslation("empty"));
        SetBattleRating(0);
        SetGeneration("0");
    }

    public void SetDescription(string inputDescription)
    {
        if (shipDescription != null)
        {
            shipDescription.text = inputDescription;
        }
    }

    public int GetBattleRating()
    {
        int result = 0;

        for (int i = 0; i < m_modules.Length; i++)
        {
            if (m_modules[i] == null)
                continue;
        }

        return result;
    }

    /// <summary>
    /// icon, shipModel, shipAlias and the three loaders are written without a null check, unlike
    /// shipDescription, so they must be assigned.
    /// </summary>
    public void SetIcon(Sprite inputIcon)
    {
        icon.sprite = inputIcon;
    } 

    /// <summary>
    /// Splits on spaces: "Alpha Beta Gamma" shows model "Alpha" and alias "GAMMA", and the middle
    /// words are dropped. A single word becomes the model, with an empty alias.
    /// </summary>
    public void SetName(string name)
    {
        string[] words = name.Split(' ');

        if (words.Length > 1)
        {
            shipModel.text = words[0];
            shipAlias.text =  words[words.Length - 1].ToUpper();
        }
        else
        {
            shipModel.text = name;
            shipAlias.text = string.Empty;
        }
    }

    public void SetFaction(string inputText)
    {
        faction.SetValue(inputText);
    }

    public void SetBattleRating(int rating)
    {
        battleRating.SetValue(rating.ToString());
    }

    /// <summary>
    /// inputText is used as a format string with no arguments, so it comes through unchanged as
    /// long as it contains no braces.
    /// </summary>
    public void SetGeneration(string inputText)
    {
        generation.SetValue(string.Format(inputText.ToString()));
    }
    #endregion

}
