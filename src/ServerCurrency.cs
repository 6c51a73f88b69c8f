/*
 * Keeps one currency's balance in three parts: the last server balance, local changes not yet
 * sent, and changes made while a sync is in flight. ModifyBalance picks the part using the static
 * IsSyncing flag, which all currencies share. OnBalanceSync removes the server-confirmed change
 * from the local part, takes the server balance, folds the in-flight changes back into the local
 * part, and saves. Load restores the object from JSON stored under its code, or starts a new one
 * at the initial amount.
 */
using UnityEngine;

using System.Collections.Generic;

[System.Serializable]
public class ServerCurrency
{
    public const string TRANSACTION_SOURCE_SESSION = "session";
    public const string TRANSACTION_SOURCE_PACHINKO = "pachinko";
    public const string TRANSACTION_SOURCE_PACHINKO_FEE = "pachinkoFee";
    public const string TRANSACTION_SOURCE_LUCKY_SLING = "luckySling";
    public const string TRANSACTION_SOURCE_GIFT = "gift";
    public const string TRANSACTION_SOURCE_PURCHASE = "purchase";
    public const string TRANSACTION_SOURCE_DAILY_STAR = "dailyStar";
    public const string TRANSACTION_SOURCE_DAILY_BONUS = "bonus";
    public const string TRANSACTION_SOURCE_MIGRATED = "migrated";

    public class Transaction
    {
        string type; //See TRANSACTION_SOURCE
        string delta;
    }

    static private bool s_isSyncing;
    public static bool IsSyncing { get { return s_isSyncing; } set { s_isSyncing = value; } }

    string m_code;
    public string Code { get { return m_code; } }

    [SerializeField]
    int serverBal;
    [SerializeField]
    int localBal;

    [SerializeField]
    List<Transaction> m_transactions = new List<Transaction>();


    [System.NonSerialized]
    System.Int32 m_syncPendingBalance;


    private ServerCurrency(string code)
    {
        m_code = code;
    }

    internal static ServerCurrency Load(string code, int initialAmount)
    {
        string saved = Game.Save.GetStringValue(code);
        if(saved.NotNullOrEmpty())
        {

            try
            {
                var ret = JsonUtility.FromJson<ServerCurrency>(saved);
                // m_code is neither public nor marked SerializeField, so the JSON does not hold it
                // and it is set here; m_syncPendingBalance is NonSerialized and starts at 0.
                ret.m_code = code;

                return ret;
            }
            catch
            {
                //If it fails to load, we'll just make  new one.
            }
            
        }

        var currency = new ServerCurrency(code);
        currency.OnInitialSync(initialAmount, false);

        return currency;
    }

    internal int GetBalance()
    {
        // The sum is floored at 0 only in the reported value: a server balance of 50 and local -70
        // report 0, while the parts still add up to -20.
        return (serverBal + localBal + m_syncPendingBalance).ClampToFloor(0);
    }

    internal void ModifyBalance(int delta, string source)
    {
        if(IsSyncing == false)
        {
            localBal += delta;
        }
        else
        {
            m_syncPendingBalance += delta;
        }
    }

    internal void Save()
    {
        Game.Save.SetStringValue(m_code, JsonUtility.ToJson(this));
    }

    internal bool HasUnsynced()
    {
        return (localBal != 0);
    }

    internal int GetUnsynced()
    {
        return localBal;
    }

    internal void OnInitialSync(int balance, bool clearUnsynced)
    {
        serverBal = balance;
        if(clearUnsynced)
        {
            localBal = 0;
            m_syncPendingBalance = 0;
        }
    }

    internal void OnBalanceSync(BackendManager.TransactionResult res)
    {
        // Example: local 30, a sync confirming +20 with balance 120, and 5 pending give local 15
        // and server 120, for a balance of 135.
        localBal -= res.BalanceChange;
        serverBal = res.Balance;

        localBal += m_syncPendingBalance;
        m_syncPendingBalance = 0;

        Save();

    }
}
