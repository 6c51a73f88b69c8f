/*
 * Redeem-code screen. RedeemCode posts a six-character code plus a random number to a server.
 * Update polls the in-flight request, and CompleteRequest checks the reply before granting the
 * item through the offer manager. m_request being non-null marks a request in flight and blocks
 * new ones. The request is cleared on completion or after a 20 s timeout. Every send also starts a
 * 30 s window during which further attempts show TRY LATER.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIRedeem : UIScreen
{
	private InputField m_input;

    const string m_serverUrl = "https://redeem-server.example/slingRedeem.php";
    WWW m_request;

	const string DATAFIELD_CODE = "code";
	const string DATAFIELD_PASSWORD = "password";
	const string DATAFIELD_TIME = "time";

	/// <summary>
	/// m_requestedCode holds the code the player typed. m_requestCode holds the random number sent
	/// with it, which the reply is checked against.
	/// </summary>
	private string m_requestedCode;
	private string m_requestCode;
    private float m_requestTime;

    const float MIN_REQUEST_INTERVAL = 30f;
    /// <summary>
    /// Starting at -30 lets the first attempt through as soon as the clock passes zero.
    /// </summary>
    float m_lastRequestFailTime = -30;

    public bool IsBusy()
    {
        return m_request != null;
    }

	void Awake()
	{
		m_input = GetComponentInChildren<InputField>();
	}

	public override void Show()
	{
		base.Show();

		Game.Level.ShowPassage(false);
		Game.Camera.SetupPassageOffset(GameCamera.OffsetType.NORMAL);
	}

    void OnEnable()
    {
        m_input.text = string.Empty;
    }

    public void RedeemCode()
    {
        if (!IsBusy())
        {
            // Not within time frame
            if (Time.realtimeSinceStartup - m_lastRequestFailTime > MIN_REQUEST_INTERVAL)
            {
                // Is 6 characters
                if (m_input.text.Length == 6)
                {
                    // The window is stamped at send time, so a successful request also blocks
                    // another attempt for 30 s.
                    m_lastRequestFailTime = Time.realtimeSinceStartup;
                    m_requestedCode = m_input.text;

                    WWWForm formData = new WWWForm();

					// Get a 15 digit long number
					int number = (int)Random.Range(111111111111111f, 999999999999999);
					m_requestCode = number.ToString();

                    formData.AddField(DATAFIELD_PASSWORD,  "REDEEM_PASSWORD_PLACEHOLDER");
                    formData.AddField(DATAFIELD_CODE,   m_requestedCode);
                    // The same number goes out in the time field and, as a string, feeds
                    // ValidateCode later.
                    formData.AddField(DATAFIELD_TIME,   number);
                    m_request = new WWW(m_serverUrl, formData);

                    // The input field doubles as the status display, so its text is overwritten
                    // with SENDING and later results.
                    m_input.text = "SENDING";
                    m_requestTime = Time.timeSinceLevelLoad;
                }
                else
                {
                    m_input.text = "FAILED";
                }
            }
            // Occurring too often
            else
            {
                m_input.text = "TRY LATER";
            }
        }
    }

    void Update()
    {
        if (m_request != null)
        {
            if (m_request.isDone)
            {
                CompleteRequest();
            }
            else if (Time.timeSinceLevelLoad - m_requestTime > 20)
            {
                m_input.text = "TIMEOUT";
                m_request = null;
            }
        }
    }

    void CompleteRequest()
    {
        bool success = false;

        // No error
        if (m_request.error.IsNullOrEmpty())
        {
            // The reply must parse to JSON with a field list. A missing validation field becomes
            // 0, which ValidateCode always rejects.
            JSONObject jsonObj = new JSONObject(m_request.text);
            // Okay json
            if (jsonObj != null && jsonObj.list != null)
			{
				// Get the variables
				int validation = jsonObj.HasField("validation") ? (int)jsonObj["validation"].n : 0;
				string item = jsonObj.HasField("item") ? jsonObj["item"].str : null;
				string code = jsonObj.HasField(DATAFIELD_CODE) ? jsonObj[DATAFIELD_CODE].str : null;

				// The same code key was sent back before we sign it
				if ((code == m_requestedCode) && ValidateCode(validation, m_requestCode, item, code) && item.NotNullOrEmpty())
				{
					// An empty result from the offer manager counts as failure, even though the
					// server reply passed every check.
					string result = Game.Offers.RedeemCodeOfferComplete(item);
                    if (result.NotNullOrEmpty())
                    {
                        m_input.text = result;

						// Exit
						Game.UI.SwitchScreen(Game.UI.Purchases, null, null, true);
                        success = true;
                    }
                    else
                    {
                        m_input.text = "FAILED";
                    }
                }
                else
                {
                    m_input.text = "FAILED";
                }
            }
            else
            {
                m_input.text = "FAILED";
            }

            Debug.Log("CompleteRequest: " + m_request.text);
        }
        // Was error
        else
        {
            m_input.text = "FAILED";
        }

        // Cleared on every path so IsBusy turns false and Update stops polling.
        m_request = null;

        // Not success so add to fail time
        if (!success)
        {
            m_lastRequestFailTime = Time.timeSinceLevelLoad;
        }
    }

	/// <summary>
	/// Builds the string item + request number + code. It sums (char - 48) over every character,
	/// then subtracts (char - 65) for characters at even indices. For "AB": 17 + 18 = 35, minus 0
	/// for index 0, giving 35. Non-positive codes or an empty number or item return false.
	/// </summary>
	bool ValidateCode(int validationCode, string m_requestedAt, string item, string code)
	{
		if ((validationCode > 0) && m_requestedAt.NotNullOrEmpty() && item.NotNullOrEmpty())
		{
			string compile = item + m_requestedAt + code;

			int thisValidation = 0;
			for (int i = 0; i < compile.Length; i++)
			{
				thisValidation += compile[i] - 48;
			}
			for (int i = 0; i < compile.Length; i += 2)
			{
				thisValidation -= compile[i] - 65;
			}

			return validationCode == thisValidation;
		}

		return false;
	}

	public void Back()
	{
		Game.UI.SwitchScreen(this, Game.UI.Purchases);
	}
}
