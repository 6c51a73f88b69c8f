/*
 * Keeps a cloud copy of character, theme and account data in one Play Games snapshot, through
 * static members. Init subscribes to the plugin's events, and the first successful sign-in without
 * a loaded save requests the snapshot. An accepted load, one newer than the last accepted
 * timestamp, replaces m_currentSave, publishes its accounts, runs the legacy inventory sync and
 * saves local data. SetNewDataToSave marks pending changes, which SaveIfNeccessary writes,
 * including at the end of every load callback.
 */
using UnityEngine;
using Prime31;
using PlayFab.Json;
using System.Text;
using System.Collections.Generic;
using System;

public class GoogleSaveManager : MonoBehaviour
{

	[Serializable]
	public class GoogleSaveDataJSON
	{
		public Dictionary<string, int> characters;
		public Dictionary<string, int> themes;
        public bool doneLegacySync;
		public CloudAccountRecords accounts;
    }
    /// <summary>
    /// Starts as an empty handler so it can be invoked without a null check.
    /// </summary>
    static public Action<CloudAccountRecords> OnCloudAccountsLoaded = ( a ) => { };

	public static GoogleSaveDataJSON CurrentSave
	{
		get { return m_currentSave; }
	}

	private const string GPGS_SNAPSHOT_NAME = "SlingKongCharacters";
    private const string ONE = "1";

    public const string JSON_KEY_CHARACTERS = "characters";
    public const string JSON_KEY_THEMES = "themes";

    //----------

    public static bool m_debugLogs = true;
	/// <summary>
	/// Timestamp of the last accepted snapshot. At 0, any snapshot with a positive timestamp is
	/// accepted first.
	/// </summary>
	private static double m_saveTimeStamp = 0;

	private static GoogleSaveManager m_instance = null;
	/// <summary>
	/// Cleared only when Save actually issues a write, so changes made while signed out stay
	/// pending.
	/// </summary>
	private static bool m_newDataToSave = false;

	public static void Init()
	{
		SetUpCallbacks();
	}

	private static void SetUpCallbacks()
	{
		GPGManager.authenticationSucceededEvent += OnAuthSuccess;

		//Saving
		GPGManager.loadSnapshotSucceededEvent += OnGameSaveLoadSuccess;
        GPGManager.loadSnapshotFailedEvent += OnGameSaveLoadFail;
		GPGManager.saveSnapshotSucceededEvent += GPGManager_saveSnapshotSucceededEvent;
		GPGManager.saveSnapshotFailedEvent += GPGManager_saveSnapshotFailedEvent;
	}

	static void GPGManager_saveSnapshotFailedEvent( string result )
	{
		if( m_debugLogs )
			Debug.Log( "GoogleSave: Failed Save" + result );
	}

	static void GPGManager_saveSnapshotSucceededEvent()
	{
		if( m_debugLogs )
			Debug.Log( "GoogleSave: Saved ok " );
	}

	static bool Save()
	{
		if ( PlayGameServices.isSignedIn() )
		{
			// The JSON is encoded as UTF-16, matching the decoding in the load handler. Conflicts
			// resolve with the last-known-good policy.
			byte[] bytes = Encoding.Unicode.GetBytes( JsonWrapper.SerializeObject( m_currentSave ) );
			PlayGameServices.saveSnapshot( GPGS_SNAPSHOT_NAME, true, bytes, string.Empty, GPGSnapshotConflictPolicy.LAST_KNOWN_GOOD );
			m_newDataToSave = false;

			return true;
		}
		return false;
	}

	static void OnAuthSuccess( string result )
	{
		if( m_debugLogs )
			Debug.Log( "GoogleSave: Connected " + result );

		// Loads only while no save is held, so later sign-ins keep the current data.
		if ( m_currentSave == null ) 
		{
			LoadSavedGames();
		}
	}
	
	void OnDestroy()
	{
	}

	public static void LoadSavedGames()
	{
		PlayGameServices.loadSnapshot( GPGS_SNAPSHOT_NAME );

		if( m_debugLogs )
			Debug.Log( "Loading saved game.. " );
	}

	static void OnGameSaveLoadSuccess( GPGSnapshot snapshot )
	{
		// The snapshot is accepted only with data, metadata, the expected name and a strictly
		// newer timestamp. Otherwise the handler falls through to the pending-save flush.
		if( snapshot.snapshotData.NotNull() && snapshot.metadata.NotNull() && snapshot.metadata.name == GPGS_SNAPSHOT_NAME && snapshot.metadata.lastModifiedTimestamp > m_saveTimeStamp )
		{
			string data = Encoding.Unicode.GetString( snapshot.snapshotData );

			if( data.NotNull() )
			{
				GoogleSaveDataJSON save = null;
				try
				{
					// A null result becomes an empty save. A parse exception leaves save null, so
					// the current data stays untouched.
					save = JsonWrapper.DeserializeObject<GoogleSaveDataJSON>( data ) ?? new GoogleSaveDataJSON();
				}
				catch
				{
				}

				if( save.NotNull() )
				{
					m_saveTimeStamp = snapshot.metadata.lastModifiedTimestamp;
					m_currentSave = save;

					OnCloudAccountsLoaded(m_currentSave.accounts );

                    // When the legacy sync reports work done, the flag is recorded and a save is
                    // marked pending. The flush at the end of this handler writes it.
                    if( Game.Inventory.LegacyCloudSyncGoogle( m_currentSave ))
                    {
                        m_currentSave.doneLegacySync = true;
                        SetNewDataToSave();
                    }

					Game.Instance.SaveData( true );                    
				}
			}
		}

		// Runs whether or not the snapshot was accepted.
		SaveIfNeccessary();
	}

	static void OnGameSaveLoadFail( string result )
	{
		if( m_debugLogs )
			Debug.Log( "GoogleSave: OnGameSaveLoadFail " + result );
	}

	internal static void DebugForceSave()
	{
		Save();
	}

	public static void SetNewDataToSave()
	{
		m_newDataToSave = true;
	}

	public static void SaveIfNeccessary()
	{
		if ( m_newDataToSave )
		{
			Save();
		}
	}

	[NonSerialized] private static GoogleSaveDataJSON m_currentSave = null;

	internal bool HasCurrentSave()
	{
		return m_currentSave.NotNull();
	}

	internal static void SetCloudAccounts( CloudAccountRecords m_cloudAccountRecords )
	{
		// Does nothing before a save is loaded. OnUploaded follows only when Save issued the
		// write, that is, while signed in.
		if ( m_currentSave.NotNull() )
		{
            m_currentSave.accounts = m_cloudAccountRecords;
            if( Save() )
            {
                m_cloudAccountRecords.OnUploaded();
            }
        }
	}

}
