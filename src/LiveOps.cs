using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Linq;
using I2.Loc;

/// <summary>
/// Wraps the remotely delivered promotion data, kept in the save so the last values survive a
/// restart without a fresh fetch.
/// </summary>
public class LiveOps {
    private JSONObject m_data; // Current Data received from leanplum

    private const string KEY_COIN_PROMO = "promo.coins";     // Key for LP for coin promo - only valid value if coinDouble
    private const string VAL_COIN_DOUBLE = "coinDouble";     // Value for LP for coin promo
    private const string KEY_SEASONAL_THEME = "promo.seasonalTheme"; //  Key for LP for seasonal theme

    public Action OnLiveOpsUpdated = delegate () { }; // When live Ops data has been updated

    /// <summary>
    /// Restores the last saved data; with nothing saved, m_data stays null and every query reports
    /// its default.
    /// </summary>
    public void Init() {
        var data = Game.Save.GetStringValue(GameSave.KeyString.LIVEOPS_DATA);
        if ( data.NotNullOrEmpty() ) {
            m_data = JSONObject.Create(data);
        }
    }

    // Update the LiveOps values with the ones stored in LeanPlum, save as string
    public void UpdateData(JSONObject data) {
        // A null payload clears the data, so both queries fall back to false and null.
        m_data = data;

        string newData = null;
        if ( data != null ) {
            newData = data.ToString();
        }

        var oldData = Game.Save.GetStringValue(GameSave.KeyString.LIVEOPS_DATA);
        // The save is written before the comparison result is used, so listeners only fire when
        // the stored text actually changes.
        Game.Save.SetStringValue(GameSave.KeyString.LIVEOPS_DATA, newData);

        if (oldData != newData) {
            OnLiveOpsUpdated();
        }
    }

    void Update() {

    }

    // Get the state of the coin sale promo
    internal bool IsCoinSaleActive() {
        if (m_data != null) {
            string val = null;
            // Only the exact value coinDouble turns the sale on; a missing key or any other value
            // means no sale.
            if (m_data.GetField(ref val, KEY_COIN_PROMO)) {
                if (val == VAL_COIN_DOUBLE) {
                    return true;
                }
            }
        }
        return false;
    }

    // Get what seasonal theme should override the local/monketh defaults
    internal string GetSeasonalTheme() {
        if (m_data != null) {
            string seasonalTheme = null;
            // Returns whatever string is stored, empty included; null only when there is no data
            // or no key.
            if (m_data.GetField(ref seasonalTheme,KEY_SEASONAL_THEME)) {
                return seasonalTheme;
            }
        }
        return null;
    }
}
