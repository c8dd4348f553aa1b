/*
 * Shows a death screen on clients when the local player's ship is destroyed: it names the
 * attacker, lists the attacker's ship and weapon modules as icon items, and runs a seven-second
 * countdown. Awake subscribes the handlers, and a server instance subscribes none. OnKillShip
 * builds the attacker items and then starts ShowProcess. A local player destroy event or a client
 * disconnect fades the message out through Hide. The fields m_targetAlpha and seconMessage and the
 * method ShowMessageOnce come from HUDCombatMessage.
 */
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class HUDDeathScreenMessage : HUDCombatMessage
{
    [SerializeField] private RectTransform itemRect;
    [SerializeField] private HUDDeathScreenItem itemReference;
    List<HUDDeathScreenItem> itemList;

    public void Awake()
    {
        if (ApplicationManager.Instance.isServer)
            return;

        LevelManager.KillShipEvent += OnKillShip;
        SpaceShipNetworkBehaviour.DestroyLocalPlayerEvent += Hide;
        GameNetworking.DisconnectClientEvent += StopShowProcess;
    }

    public void OnDestroy()
    {
        LevelManager.KillShipEvent -= OnKillShip;
        SpaceShipNetworkBehaviour.DestroyLocalPlayerEvent -= Hide;
        GameNetworking.DisconnectClientEvent -= StopShowProcess;
    }

    public void OnKillShip(AttackArgs attackArgs, int exp, int cr)
    {
        // Only a kill whose receiver is the local player's ship shows the screen, and kills of
        // other ships are ignored.
        if (SpaceShipNetworkBehaviour.Local != null && SpaceShipNetworkBehaviour.Local.netId == attackArgs.receiver)
        {
            // If the attacker object can't be found locally, the message stays empty and no items
            // are built, but the countdown still runs.
            var message = string.Empty;
            var attackerObj = ClientScene.FindLocalObject(attackArgs.attacker);

            if (attackerObj != null)
            {
                // Client info is looked up by the asset id of the attacker's NetworkIdentity, not
                // by its netId.
                var attacker = LevelManager.Instance.GetClientInfo(attackerObj.GetComponent<NetworkIdentity>().assetId);
                message = LocalizationManager.GetTermTranslation("ship-destroyed-by") + " <color=white>" + Utilities.PlayerNameStringToPlayerName(attacker.userName) + "</color>";
                
                ShowAttackerItems(attacker);
            }
            StartCoroutine(ShowProcess(message));
        }
    }

    void ShowAttackerItems(ClientInfo attacker)
    {
        // The first call creates the list, and later calls destroy the item objects left from an
        // earlier death; entries already destroyed compare equal to null and are skipped.
        if (itemList == null)
        {
            itemList = new List<HUDDeathScreenItem>();
        }
        else
        {
            foreach(var item in itemList)
            {
                if(item != null)
                {
                    Destroy(item.gameObject);
                }
            }
        }

        // The ship item comes first, then one item per weapon in config order, and ids that
        // BackendManager can't resolve are skipped.
        var shipId = attacker.shipConfig.shipId;
        var ship = BackendManager.GetShip(shipId);
        if(ship != null)
        {
            CreateAttackerItem(ship.name);
        }

        var weapons = attacker.shipConfig.weapons;
        if (weapons == null)
            return;

        foreach (var weapon in weapons)
        {
            var weaponModule = BackendManager.GetModule(weapon);
            if(weaponModule != null)
            {
                CreateAttackerItem(weaponModule.name);
            }
        }
    }

    void CreateAttackerItem(string itemName)
    {
        if (itemReference == null || itemRect == null)
            return;

        // The clone copies the template's active state, so it is switched on explicitly below.
        var newItem = Instantiate(itemReference.gameObject, itemRect.transform);
        newItem.transform.SetParent(itemRect.transform);
        var item = newItem.GetComponent<HUDDeathScreenItem>();
        var sprite = UISpriteIconCollection.Instance.GetShopSprite(itemName);
        item.SetItem(sprite, itemName);
        newItem.gameObject.SetActive(true);
        itemList.Add(item);
    }

    public void StopShowProcess()
    {
        Hide();
    }

    public void Hide()
    {
        // Only the target alpha changes, and a running ShowProcess keeps rewriting the countdown
        // text.
        m_targetAlpha = 0;
    }

    public IEnumerator ShowProcess(string message)
    {
        // The message appears 3 seconds after the kill and then counts from 7.
        yield return new WaitForSeconds(3f);
        ShowMessageOnce(message, LocalizationManager.GetTermTranslation("to-battle-through") + " 7");
        float currentTimer = Time.time;
        while (currentTimer + 7f > Time.time)
        {
            // Rounding the seconds left up shows 7 down to 1 instead of ending at 0.
            // For example, 2.6 s into the loop 7 − 2.6 = 4.4 s are left, which shows as "5".
            seconMessage.text = LocalizationManager.GetTermTranslation("to-battle-through") + " " + Mathf.Ceil(7f - (Time.time - currentTimer)).ToString("F0");
            yield return null;
        }
    }
}
