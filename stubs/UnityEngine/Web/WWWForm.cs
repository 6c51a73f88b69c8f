// Stand-in for UnityEngine.WWWForm (form data for a WWW post): fields encoded as application/x-www-form-urlencoded.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public partial class WWWForm
	{
		private readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value)
		{
			m_fields.Add(new KeyValuePair<string, string>(fieldName, value));
		}

		public void AddField(string fieldName, int i)
		{
			AddField(fieldName, i.ToString());
		}

		/// <summary>The body a post sends: "name=value&amp;name=value", each part URL-escaped.</summary>
		public byte[] data
		{
			get
			{
				StringBuilder body = new StringBuilder();
				foreach (KeyValuePair<string, string> field in m_fields)
				{
					if (body.Length > 0)
					{
						body.Append('&');
					}
					body.Append(WWW.EscapeURL(field.Key)).Append('=').Append(WWW.EscapeURL(field.Value));
				}
				return Encoding.UTF8.GetBytes(body.ToString());
			}
		}
	}
}
