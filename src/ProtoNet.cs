/*
 * Implements the game-services layer against a simple HTTP score server. ProtoNet posts score
 * submissions and leaderboard queries as WWW form requests, polls them from UpdateService and
 * removes each once done. Finished queries are parsed as JSON and handed to the
 * ProtoNetLeaderboard currently requesting, which serves rows, counts and the player's position
 * from that array. The player is identified only by a locally saved username, and
 * Init(ProtoNetSettings) must run before anything reads m_settings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class ProtoNetLeaderboard : GameServices.LeaderboardInternal
{
    /// <summary>
    /// Column positions within each row array of the server's score list.
    /// </summary>
    private enum LBRowIndicies
    {
        NAME,
        SCORE,
    }

    /// <summary>
    /// Latest score list, where each element is a row array indexed by LBRowIndicies; it is null
    /// before the first load and after SetFailed.
    /// </summary>
    private JSONObject m_lastScoresGot;

    public ProtoNetLeaderboard(GameServices parent) : base(parent) { }

    protected override GameServices.LeaderboardBase.GameServicesLeaderboardRow GetRowInternal(int index)
    {
        if (m_lastScoresGot != null && m_lastScoresGot.list != null && m_lastScoresGot.list.Count > 0)
        {
            // Out-of-range indices are clamped, so with 5 rows index 9 returns row 4 with rank 5;
            // the rank is the index plus one.
            index = index.Clamp(0, GetNumRowsInternal() - 1);
            var row = m_lastScoresGot.list[index];
            // The name column supplies both of the first two string arguments, and the score
            // number is truncated to int.
            var gsrow = new GameServices.LeaderboardBase.GameServicesLeaderboardRow(index+1, row[(int)LBRowIndicies.NAME].str,row[(int)LBRowIndicies.NAME].str,(int)row[(int)LBRowIndicies.SCORE].n,null);
            return gsrow;

        }
        // Placeholder row used when nothing is loaded; it carries the requested index as given
        // rather than a rank.
        return new GameServices.LeaderboardBase.GameServicesLeaderboardRow(index,"error","error",0,null);
    }

    public void SetLoadedData(JSONObject data,bool cached)
    {
        m_lastScoresGot = data;
        // The data is stored before BaseSetLoaded so anything reacting to the load state already
        // sees the new rows.
        BaseSetLoaded(cached);
    }

    public void SetFailed()
    {
        m_lastScoresGot = null;
        // The data is cleared first so that, after a failure, row queries return the placeholder
        // and the count is zero.
        SetLoadState(GameServices.LeaderboardBase.LoadResult.FAILED, false);
    }

    protected override int GetNumRowsInternal()
    {
        if (m_lastScoresGot != null && m_lastScoresGot.list != null)
        {
            return m_lastScoresGot.list.Count;
        }
        return 0;
    }

    protected override int GetPlayerIndexInternal()
    {
        if (m_lastScoresGot != null && m_lastScoresGot.list != null)
        {
            for (int i = 0; i < m_lastScoresGot.list.Count; i++)
            {
                // The player's position is the first row whose name equals the local username
                // exactly; the result is -1 when there is no match or nothing is loaded.
                if(m_lastScoresGot.list[i][(int)LBRowIndicies.NAME].str == m_parentService.Username)
                {
                    return i;
                }
            }
        }
        return -1;
    }
}

public class ProtoNet : GameServices
{
    /// <summary>
    /// Values sent in the timeSpan field for each TimeScope.
    /// </summary>
    private const string TIME_ALL_TIME = "alltime";
    private const string TIME_24H = "day";
    private const string TIME_WEEKLY = "week";
    private const string TIME_5MIN = "5min";
    /// <summary>
    /// One in-flight leaderboard query; its POST starts as soon as the object is constructed.
    /// </summary>
    class ScoreRequest
    {
        private WWW m_scoreRetrieve;
        private GameServicesDefines.Leaderboards m_id;
        private ProtoNetSettings m_settings;
        private TimeScope m_timeSpan = TimeScope.AllTime;

        public ScoreRequest(GameServicesDefines.Leaderboards id, TimeScope timeSpan,ProtoNetSettings settings)
        {
            m_id = id;
            m_settings = settings;
            m_timeSpan = timeSpan;
            var form = new WWWForm();
            form.AddField(DATAFIELD_CHALLENGEID, GameServicesDefines.GetPlatformLeaderboardId(id, GameServicesProvider.PROTONET));
            form.AddField(DATAFIELD_VERSION, Game.Instance.Version);

            // A TimeScope not listed here adds no timeSpan field. Today sends the five-minute
            // window instead of a day when the debug setting is on.
            switch(timeSpan)
            {
                case TimeScope.AllTime:
                    form.AddField(DATAFIELD_TIMESPAN, TIME_ALL_TIME);
                    break;
                case TimeScope.Week:
                    form.AddField(DATAFIELD_TIMESPAN, TIME_WEEKLY);
                    break;
                case TimeScope.Today:
                {
                    if (m_settings.m_debug5MinDays)
                    {
                        form.AddField(DATAFIELD_TIMESPAN, TIME_5MIN);
                    }
                    else
                    {
                        form.AddField(DATAFIELD_TIMESPAN, TIME_24H);
                    }
                    break;
                }
            }

            m_scoreRetrieve = new WWW(m_settings.m_scoreListURL,form);
        }

        public GameServicesDefines.Leaderboards Id { get { return m_id; } }

        internal bool IsComplete()
        {
            // True once the request has finished, whether it succeeded or failed; GetErrors then
            // tells which.
            return m_scoreRetrieve != null && m_scoreRetrieve.isDone;
        }

        internal string GetData()
        {
            return m_scoreRetrieve.text;
        }

        internal object GetErrors()
        {
            return m_scoreRetrieve.error;
        }
    }

    const string PASS = "pass";
    const string FAIL = "fail";

    const string DATAFIELD_VERSION = "version";
    const string DATAFIELD_PASSWORD = "password";
    const string DATAFIELD_CHALLENGEID = "challengeId";
    const string DATAFIELD_PLAYTIME = "playtime";
    const string DATAFIELD_SCORE = "score";
    const string DATAFIELD_SUCCESS = "success";
    const string DATAFIELD_NAME = "name";
    const string DATAFIELD_TIMESPAN = "timeSpan";

    const string PLAYERNAME_DEFAULT = "unnamed";

    private ProtoNetSettings m_settings;
    private List<ScoreRequest> m_requests = new List<ScoreRequest>();
    /// <summary>
    /// Submissions in flight, kept only until done; responses are logged in debug mode and
    /// otherwise dropped.
    /// </summary>
    private List<WWW> m_scoreSubmit = new List<WWW>();

    /// <summary>
    /// Latest parsed response per board id, overwritten by each completed query.
    /// </summary>
    private Dictionary<GameServicesDefines.Leaderboards, JSONObject> m_leaderboards = new Dictionary<GameServicesDefines.Leaderboards, JSONObject>();
    private string m_username = string.Empty;

    public ProtoNet() : base()
    {
        m_provider = GameServicesProvider.PROTONET;
    }

    public override void Init()
    {
        base.Init();
        // The username comes from the save, so a name set earlier through UISetUsername carries
        // over to later sessions.
        m_username = Game.Save.GetStringValue(GameSave.KeyString.USERNAME);
    }

    public override void LogIn()
    {

    }

    public override void LogOut()
    {

    }

    public override Texture2D GetCurrentPlayerAvatar()
    {
        return null;
    }

    public override string Username
    {
        get
        {
            return m_username;
        }
    }
    public override string PlayerDisplayName
    {
        get
        {
            return Username;
        }
    }
    public override string PlayerId
    {
        get { return Username; }
    }

    public void UISetUsername(string name)
    {
        m_username = name;
        // Saved immediately so that Init restores it next session.
        Game.Save.SetStringValue(GameSave.KeyString.USERNAME,name);
    }

    public override bool IsLoggedIn()
    {
        // Being logged in means having a non-empty username; LogIn and LogOut do nothing, so only
        // UISetUsername changes this state.
        return Username != null && Username.Length != 0;
    }


    protected override void PlatformLoadScores(LeaderboardBase leaderboard)
    {
        string id = leaderboard.PlatformLeaderboardId;
        RetrieveScores(leaderboard.LeaderboardId, leaderboard.TimeScope);
    }

    public void Init(ProtoNetSettings settings)
    {
        // Base setup and the username load run first, then the settings that request building and
        // polling read are stored.
        Init();
        m_settings = settings;
    }

    public override void UpdateService(bool inGame)
    {
        base.UpdateService(inGame);

        // Both loops run backwards so that RemoveAt(i) does not shift an unvisited entry into the
        // slot just checked.
        for (int i = m_scoreSubmit.Count - 1; i >= 0; i--)
        {
            var request = m_scoreSubmit[i];

            if (request.isDone)
            {
                if (m_settings.m_debugMode)
                {
                    UnityEngine.Debug.Log("ProtoNet: submission Complete");
                    UnityEngine.Debug.Log(request.responseHeaders);
                    UnityEngine.Debug.Log(request.text);  
                }
                m_scoreSubmit.RemoveAt(i);
            }
        }

        for (int i = m_requests.Count - 1; i >= 0; i--)
        {
            var request = m_requests[i];

            if (request.IsComplete())
            {
                // Every finished request reports to the one currently requesting board, if any; its
                // data is stored per id, and a result or failure is applied only when the ids match.
                var leaderboard = (ProtoNetLeaderboard)GetRequestingLeaderboard();

                if (request.GetErrors() != null)
                {
                    if (m_settings.m_debugMode)
                    {
                        UnityEngine.Debug.Log("ProtoNet: Got Errors:" + request.GetErrors());
                    }
                    if (leaderboard.NotNull() && leaderboard.LeaderboardId == request.Id)
                    {
                        leaderboard.SetLoadState(GameServices.LeaderboardBase.LoadResult.FAILED, false);
                    }
                }
                else
                {
                    var data = new JSONObject(request.GetData());
                    if (m_settings.m_debugMode)
                    {
                        UnityEngine.Debug.Log("ProtoNet: Got Data: \n" + request.GetData());
                    }
                    m_leaderboards[request.Id] = data;

                    if (leaderboard.NotNull() && leaderboard.LeaderboardId == request.Id)
                    {
                        leaderboard.SetLoadedData(data,false);
                    }
                }
                // Called for every finished request, whether it failed or matched the requesting
                // board.
                LoadScoresComplete();
                m_requests.RemoveAt(i);
            }
        }
    }

    public override LeaderboardBase CreateLeaderboard()
    {
        return AllocateLeaderboard(new ProtoNetLeaderboard(this));
    }

    protected override bool SubmitScoreInternal(long score, string boardId, ulong playerData = 0)
    {
        // With submission disabled, nothing is sent but true is still returned, so callers see the
        // same outcome.
        if (m_settings.m_disableScoreSubmit)
        {
            return true;
        }

        var form = new WWWForm();
        form.AddField(DATAFIELD_PASSWORD, m_settings.m_password);
        form.AddField(DATAFIELD_CHALLENGEID, boardId);
        form.AddField(DATAFIELD_NAME,Username);
        // Playtime is sent as whole seconds since the level loaded, and the long score is cast to
        // int before sending.
        form.AddField(DATAFIELD_PLAYTIME, (int)UnityEngine.Time.timeSinceLevelLoad);
        form.AddField(DATAFIELD_SCORE, (int)score);
        form.AddField(DATAFIELD_SUCCESS, 1);
        form.AddField(DATAFIELD_VERSION, Game.Instance.Version);

        m_scoreSubmit.Add(new WWW(m_settings.m_highScoreURL, form));

        if (m_settings.m_debugMode)
        {
            UnityEngine.Debug.Log("ProtoNet: Submitted " + score + " to " + boardId);
        }

        return true;
    }

    private bool RetrieveScores(GameServicesDefines.Leaderboards id, TimeScope timeSpan)
    {
        // A pending request for the same board id, whatever its time scope, makes this return
        // without queuing; the result goes to whichever board is requesting when it completes.
        for (int i = 0; i < m_requests.Count; i++)
        {
            if(m_requests[i].Id == id)
            {
                return true;
            }
        }
        m_requests.Add(new ScoreRequest(id, timeSpan, m_settings));

        if (m_settings.m_debugMode)
        {
            UnityEngine.Debug.Log("ProtoNet: Retrieving " + id);
        }

        return true;
    }

    public override void ShowNativeLeaderboardUI(string boardId)
    {
		Debug.Log("ShowNativeLeaderboardUI Not Implemented");
		// The configured leaderboard page opens in the browser in place of a native UI.
		Application.OpenURL(m_settings.m_viewLeaderboardsUrl);
    }
}
