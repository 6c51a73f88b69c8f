using System;
using UnityEngine;

/// <summary>
/// The news the server sends in its title data: one item with a text (and links) per language, an
/// optional sticker and image. News is new until acknowledged; its id is saved when it is.
/// </summary>
[Serializable]
public class NewsClient
{
	[Serializable]
	public class NewsUpdate
	{
		[Serializable]
		public class LocalNews
		{
			public string lang;
			public string txt;
			public string url;
			public string url2;
		}

		public int id;
		public bool important;
		public string sticker;
		public string image;
		public LocalNews[] local;
	}

	[NonSerialized] private NewsUpdate m_news;
	[NonSerialized] private Texture2D m_newsImage;
	[NonSerialized] private WWW m_imageRequest;

	public Texture2D NewsImage { get { return m_newsImage; } }

	public void Init()
	{
		string saved = Game.Save.GetStringValue(GameSave.KeyString.NEWS);
		if (!string.IsNullOrEmpty(saved))
		{
			SetNews(saved);
		}
	}

	/// <summary>
	/// Finishes the news image download.
	/// </summary>
	public void Update()
	{
		if (m_imageRequest != null && m_imageRequest.isDone)
		{
			if (string.IsNullOrEmpty(m_imageRequest.error))
			{
				m_newsImage = m_imageRequest.texture;
			}
			m_imageRequest = null;
		}
	}

	public void ApplyNewsUpdate(string newsJson)
	{
		if (SetNews(newsJson))
		{
			Game.Save.SetStringValue(GameSave.KeyString.NEWS, newsJson);
		}
	}

	private bool SetNews(string newsJson)
	{
		NewsUpdate news;
		try
		{
			news = JsonUtility.FromJson<NewsUpdate>(newsJson);
		}
		catch (Exception)
		{
			return false;
		}

		if (news == null)
		{
			return false;
		}

		if (m_news == null || m_news.image != news.image)
		{
			m_newsImage = null;
			m_imageRequest = string.IsNullOrEmpty(news.image) ? null : new WWW(news.image);
		}
		m_news = news;
		return true;
	}

	/// <summary>
	/// The item in the current language, else the first; null when there is no news.
	/// </summary>
	public NewsUpdate.LocalNews GetNews()
	{
		if (m_news == null || m_news.local == null || m_news.local.Length == 0)
		{
			return null;
		}

		string language = StringTable.GetLanguageCode();
		for (int i = 0; i < m_news.local.Length; i++)
		{
			if (m_news.local[i].lang == language)
			{
				return m_news.local[i];
			}
		}
		return m_news.local[0];
	}

	public bool IsNewNews()
	{
		return GetNews() != null && m_news.id > Game.Save.GetIntValue(GameSave.KeyInt.NEWS_SEQ);
	}

	public bool IsImportantNewNews()
	{
		return IsNewNews() && m_news.important;
	}

	public void Acknowledge()
	{
		if (m_news != null)
		{
			Game.Save.SetIntValue(GameSave.KeyInt.NEWS_SEQ, m_news.id);
		}
	}

	/// <summary>
	/// The kong sticker shown with the news, or null for none.
	/// </summary>
	public string GetSticker()
	{
		if (m_news == null || string.IsNullOrEmpty(m_news.sticker))
		{
			return null;
		}
		return m_news.sticker;
	}
}
