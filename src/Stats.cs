/*
 * Keeps two float stat dictionaries: a persistent one loaded from saved JSON and written back by
 * GetSaveString, and a session one emptied by InitSession. Init must run before any other call.
 * SetStat and AdjustStat always update the session copy, and update the persistent one too unless
 * persistent is false, so AdjustStat builds run totals in one and lifetime totals in the other.
 * Only persistent values can be read here.
 */
using UnityEngine;
using System.Collections.Generic;

public class Stats
{
    private StatsSet m_session;
    private StatsSet m_persistent;

    public void Init(string savedInfo)
    {
        m_persistent = new StatsSet(savedInfo);
        m_session = new StatsSet(null);
    }

    public void InitSession()
    {
        m_session.Clear();
    }

    public string GetSaveString()
    {
        return m_persistent.GetString();
    }

    public void SetStat(string key, float val, bool persistent = true)
    {
        if(persistent)
        {
            m_persistent.SetStat(key, val);
        }
        m_session.SetStat(key, val);
    }

    public void AdjustStat(string key, float delta, bool persistent = true)
    {
        if(persistent)
        {
            m_persistent.AdjustStat(key, delta);
        }
        m_session.AdjustStat(key, delta);
    }

    public float GetStatPersistent(string key)
    {
        return m_persistent.GetStat(key);
    }

    public class StatsSet
    {
        private Dictionary<string, float> m_stats;

        public StatsSet(string savedInfo)
        {
            if(savedInfo.NotNullOrEmpty())
            {
                var json = JSONObject.Create(savedInfo, -2, false, false);
                m_stats = json.ToDictionaryNumeric();
            }
            else
            {
                m_stats = new Dictionary<string, float>();
            }
        }

        public void SetStat(string key, float val)
        {
            m_stats[key] = val;
        }

        public void AdjustStat(string key, float delta)
        {
            // A missing key counts as 0: adjusting an absent key by 3 stores 3, and then adjusting
            // by 2 stores 5.
            float val = 0;
            if(m_stats.TryGetValue(key, out val))
            {
                m_stats[key] = val + delta;
            }
            else
            {
                m_stats[key] = delta;
            }
        }

        internal void Clear()
        {
            m_stats.Clear();
        }

        internal string GetString()
        {
            var json = JSONObject.Create(m_stats);
            return json.ToString();
        }

        internal float GetStat(string key)
        {
            float val = 0;
            // A missing key returns 0, the same as a stored 0.
            m_stats.TryGetValue(key, out val);
            return val;
        }
    }
}
