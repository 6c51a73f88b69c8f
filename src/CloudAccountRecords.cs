using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The PlayFab accounts this player has used, kept locally and in the cloud save so one can be
/// restored on another device.
/// </summary>
[Serializable]
public class CloudAccountRecords
{
	/// <summary>
	/// One account: its PlayFab and custom (guest) ids, a linked Facebook user, and the kongs and
	/// coins it held when last synced.
	/// </summary>
	[Serializable]
	public class AccountRecord
	{
		public string m_playfabId;
		public string m_customId;
		public string m_facebookId;
		public string m_name;
		public int m_kongs;
		public int m_coins;

		public AccountRecord()
		{
		}

		public AccountRecord(string playfabId, string customId)
		{
			m_playfabId = playfabId;
			m_customId = customId;
		}

		public AccountRecord(string playfabId, string customId, string facebookId, string name, int kongs, int coins)
		{
			m_playfabId = playfabId;
			m_customId = customId;
			m_facebookId = facebookId;
			m_name = name;
			m_kongs = kongs;
			m_coins = coins;
		}

		public AccountRecord Copy()
		{
			return (AccountRecord)MemberwiseClone();
		}

		public string GetPlayfabId() { return m_playfabId; }
		public string GetCustomId() { return m_customId; }
		public string GetFacebookId() { return m_facebookId; }
		public string GetName() { return m_name; }
		public int GetKongs() { return m_kongs; }
		public int GetCoins() { return m_coins; }
		public void SetKongs(int kongs) { m_kongs = kongs; }
		public void SetCoins(int coins) { m_coins = coins; }

		public bool IsLinkedToFacebook()
		{
			return !string.IsNullOrEmpty(m_facebookId);
		}

		public void LinkFacebook(string facebookId, string name)
		{
			m_facebookId = facebookId;
			m_name = name;
		}

		public void UnLinkFacebook()
		{
			m_facebookId = null;
			m_name = null;
		}

		/// <summary>
		/// An account from before PlayFab ids were recorded: only its guest or Facebook id is known.
		/// </summary>
		public bool IsLegacyAccount()
		{
			return string.IsNullOrEmpty(m_playfabId);
		}

		/// <summary>
		/// A restore logs in with the custom id, so both ids must be known.
		/// </summary>
		public bool IsValidForRestore()
		{
			return !IsLegacyAccount() && !string.IsNullOrEmpty(m_customId);
		}

		internal bool IsSameAs(AccountRecord other)
		{
			return m_playfabId == other.m_playfabId && m_customId == other.m_customId && m_facebookId == other.m_facebookId
				&& m_name == other.m_name && m_kongs == other.m_kongs && m_coins == other.m_coins;
		}
	}

	public List<AccountRecord> records = new List<AccountRecord>();

	[NonSerialized] private bool m_needsUpload;

	public bool HasAccounts()
	{
		return records.Count > 0;
	}

	/// <summary>
	/// Adds a copy of the account, or updates the record of the same PlayFab id. False when the
	/// records already held it unchanged.
	/// </summary>
	public bool AddAccount(AccountRecord account)
	{
		int index = IndexOf(account.GetPlayfabId());
		if (index >= 0)
		{
			if (records[index].IsSameAs(account))
			{
				return false;
			}
			records[index] = account.Copy();
		}
		else
		{
			records.Add(account.Copy());
		}

		m_needsUpload = true;
		return true;
	}

	/// <summary>
	/// Takes in the accounts of the cloud's records not held here. The current account's own record
	/// stays as it is here, being the newer. If the cloud lacks anything held here, the records need
	/// uploading.
	/// </summary>
	public void Merge(CloudAccountRecords cloud, AccountRecord current)
	{
		if (cloud == null)
		{
			m_needsUpload = HasAccounts();
			return;
		}

		for (int i = 0; i < cloud.records.Count; i++)
		{
			AccountRecord record = cloud.records[i];
			bool isCurrent = current != null && record.GetPlayfabId() == current.GetPlayfabId();
			if (!isCurrent && IndexOf(record.GetPlayfabId()) < 0)
			{
				records.Add(record);
			}
		}

		for (int i = 0; i < records.Count; i++)
		{
			int index = cloud.IndexOf(records[i].GetPlayfabId());
			if (index < 0 || !cloud.records[index].IsSameAs(records[i]))
			{
				m_needsUpload = true;
			}
		}
	}

	public bool NeedsUpload()
	{
		return m_needsUpload;
	}

	public void OnUploaded()
	{
		m_needsUpload = false;
	}

	private int IndexOf(string playfabId)
	{
		for (int i = 0; i < records.Count; i++)
		{
			if (records[i].GetPlayfabId() == playfabId)
			{
				return i;
			}
		}
		return -1;
	}
}
