/*
 * Rebuilds the transaction list whenever the hangar raises its transactions event. It subscribes
 * in Start and unsubscribes in OnDestroy. Each transaction gets an instantiated row under the
 * first child. While the log is closed, any date newer than the one stored in PlayerPrefs moves
 * that mark forward and sets the static unread flag, and listeners then get the first transaction.
 * Show clears isOpen on any fade below full alpha, and only after a fade to 1 completes does it
 * set isOpen and clear unread.
 */
using System;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class UITransactionsLog : UIObject
{
    public UITransactionsLogButton template;

    /// <summary>
    /// Static, so the unread state is shared by every instance and persists between list rebuilds
    /// until a full-alpha Show clears it.
    /// </summary>
    public static bool unreaded;
    public static event Action<HttpTransaction> unreadedTransactionEvent;

    public bool isOpen { get; private set; }

    public void Start()
    {
        Hangar.onTransactionsDataEvent += CreateButtons;
    }

    public void OnDestroy()
    {
        Hangar.onTransactionsDataEvent -= CreateButtons;
    }

    public void CreateButtons(HttpTransactions transactions)
    {
        RemoveAllButtons();

        string key = "transactions-log";
        // The mark is saved with the default ToString and read with Parse, both in the current
        // culture. When no mark is stored, the default DateTime is used, so on first run every
        // readable date counts as newer.
        DateTime lastTime = DateTime.Parse(PlayerPrefs.GetString(key, new DateTime().ToString()));
        foreach (HttpTransaction transaction in transactions.transactions)
        {
            UITransactionsLogButton item = Instantiate(template);
            item.transform.SetParent(transform.GetChild(0));
            item.transform.localScale = new Vector3(1f, 1f, 1f);
            try
            {
                item.Init(transaction);
            }
            catch (Exception exc)
            {
                // Init parses the date too: an entry whose date cannot be read is logged and dropped
                // here, so the rest of the list and the unread marker still go on.
                Debug.LogWarningFormat("{0} {1} - {2}: {3}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, exc.Message);
                Destroy(item.gameObject);
                continue;
            }

            // While the log is open, new entries do not move the mark or set unread, because the
            // player is already looking at them.
            if (!isOpen)
                try
                {
                    // The date is parsed, printed and parsed again so it has the same precision as
                    // the stored string, whose default format drops fractions of a second. Without
                    // this, a stored time could compare older than the same transaction.
                    DateTime time = DateTime.Parse(DateTime.Parse(transaction.date).ToString());
                    if (DateTime.Compare(time, lastTime) > 0)
                    {
                        lastTime = time;
                        PlayerPrefs.SetString("transactions-log", time.ToString());
                        unreaded = true;
                    }
                }
                catch (Exception exc)
                {
                    Debug.LogWarningFormat("{0} {1} - {2}: {3}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, exc.Message);
                }
        }

        // Unread is static and cleared only by Show, so this can fire again on a later rebuild
        // even with no new entries. An empty list sends null.
        if (!isOpen && unreaded && unreadedTransactionEvent != null)
            unreadedTransactionEvent(transactions.transactions.Length > 0 ? transactions.transactions[0] : null);
    }

    public void RemoveAllButtons()
    {
        // Destroy takes effect at the end of the frame, so childCount does not shrink during this
        // loop and every old row is reached.
        for (int i = 0; i < transform.GetChild(0).childCount; i++)
            Destroy(transform.GetChild(0).GetChild(i).gameObject);
    }

    #region Из родительского класса UIObject

    public override void Show(float alpha, float time, Action callback)
    {
        if (alpha < 1f)
            isOpen = false;

        base.Show(alpha, time, () =>
        {
            if (alpha == 1f)
            {
                isOpen = true;
                unreaded = false;
            }
            if (callback != null)
                callback();
        });
    }

    #endregion
}
