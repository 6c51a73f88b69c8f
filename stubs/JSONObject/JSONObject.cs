// Stand-in for the JSONObject library (global namespace): a JSON tree of lists and keyed fields; parsing and printing are handed on to Newtonsoft.Json.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class JSONObject
{
	private enum Kind { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

	private Kind m_kind;
	private bool m_bool;

	public List<JSONObject> list;
	public List<string> keys;
	public string str;
	public float n;

	private JSONObject()
	{
	}

	/// Parses the text; text that is not JSON gives a null value, as the library does.
	public JSONObject(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return;
		}
		try
		{
			using (var reader = new JsonTextReader(new StringReader(text)))
			{
				reader.DateParseHandling = DateParseHandling.None;
				reader.FloatParseHandling = FloatParseHandling.Double;
				Read(JToken.ReadFrom(reader));
			}
		}
		catch (JsonException)
		{
			Clear();
		}
	}

	public static JSONObject Create()
	{
		return new JSONObject();
	}

	public static JSONObject Create(string text)
	{
		return new JSONObject(text);
	}

	public static JSONObject Create(string text, int maxDepth, bool storeExcessLevels, bool strict)
	{
		// maxDepth, storeExcessLevels and strict are ignored in this stub, which parses every
		// level of the text; the library itself stops parsing below maxDepth.
		return new JSONObject(text);
	}

	public static JSONObject Create(Dictionary<string, float> fields)
	{
		var obj = new JSONObject();
		obj.MakeObject();
		foreach (var field in fields)
		{
			obj.keys.Add(field.Key);
			obj.list.Add(Number(field.Value));
		}
		return obj;
	}

	public JSONObject this[int index]
	{
		get { return list != null && index < list.Count ? list[index] : null; }
	}

	public JSONObject this[string key]
	{
		get { return GetField(key); }
	}

	public void Add(string value)
	{
		MakeArray();
		list.Add(new JSONObject { m_kind = Kind.STRING, str = value });
	}

	public void AddField(string key, int value)
	{
		MakeObject();
		keys.Add(key);
		list.Add(Number(value));
	}

	public void SetField(string key, string value)
	{
		MakeObject();
		var field = new JSONObject { m_kind = Kind.STRING, str = value };
		int index = keys.IndexOf(key);
		if (index >= 0)
		{
			list[index] = field;
		}
		else
		{
			keys.Add(key);
			list.Add(field);
		}
	}

	public void RemoveField(string key)
	{
		int index = keys != null ? keys.IndexOf(key) : -1;
		if (index >= 0)
		{
			keys.RemoveAt(index);
			list.RemoveAt(index);
		}
	}

	public bool HasField(string key)
	{
		return m_kind == Kind.OBJECT && keys.Contains(key);
	}

	public JSONObject GetField(string key)
	{
		return HasField(key) ? list[keys.IndexOf(key)] : null;
	}

	public bool GetField(ref int value, string key)
	{
		var field = GetField(key);
		if (field != null && field.m_kind == Kind.NUMBER)
		{
			value = (int)field.n;
			return true;
		}
		return false;
	}

	public bool GetField(ref string value, string key)
	{
		var field = GetField(key);
		if (field != null && field.m_kind == Kind.STRING)
		{
			value = field.str;
			return true;
		}
		return false;
	}

	public void Clear()
	{
		m_kind = Kind.NULL;
		list = null;
		keys = null;
		str = null;
		n = 0;
		m_bool = false;
	}

	/// The numeric fields of an object, by key.
	public Dictionary<string, float> ToDictionaryNumeric()
	{
		var result = new Dictionary<string, float>();
		if (m_kind == Kind.OBJECT)
		{
			for (int i = 0; i < keys.Count; i++)
			{
				if (list[i].m_kind == Kind.NUMBER)
				{
					result[keys[i]] = list[i].n;
				}
			}
		}
		return result;
	}

	public string Print(bool pretty)
	{
		return Write().ToString(pretty ? Formatting.Indented : Formatting.None);
	}

	public override string ToString()
	{
		return Print(false);
	}

	private static JSONObject Number(float value)
	{
		return new JSONObject { m_kind = Kind.NUMBER, n = value };
	}

	private void MakeObject()
	{
		if (m_kind != Kind.OBJECT)
		{
			Clear();
			m_kind = Kind.OBJECT;
			list = new List<JSONObject>();
			keys = new List<string>();
		}
	}

	private void MakeArray()
	{
		if (m_kind != Kind.ARRAY)
		{
			Clear();
			m_kind = Kind.ARRAY;
			list = new List<JSONObject>();
		}
	}

	private void Read(JToken token)
	{
		switch (token.Type)
		{
			case JTokenType.Object:
				MakeObject();
				foreach (var property in ((JObject)token).Properties())
				{
					var field = new JSONObject();
					field.Read(property.Value);
					keys.Add(property.Name);
					list.Add(field);
				}
				break;
			case JTokenType.Array:
				MakeArray();
				foreach (var item in (JArray)token)
				{
					var element = new JSONObject();
					element.Read(item);
					list.Add(element);
				}
				break;
			case JTokenType.Integer:
			case JTokenType.Float:
				m_kind = Kind.NUMBER;
				n = token.Value<float>();
				break;
			case JTokenType.Boolean:
				m_kind = Kind.BOOL;
				m_bool = token.Value<bool>();
				break;
			case JTokenType.Null:
				Clear();
				break;
			default:
				m_kind = Kind.STRING;
				str = token.Value<string>();
				break;
		}
	}

	private JToken Write()
	{
		switch (m_kind)
		{
			case Kind.OBJECT:
				var obj = new JObject();
				for (int i = 0; i < keys.Count; i++)
				{
					obj[keys[i]] = list[i].Write();
				}
				return obj;
			case Kind.ARRAY:
				var array = new JArray();
				foreach (var element in list)
				{
					array.Add(element.Write());
				}
				return array;
			case Kind.NUMBER:
				if (n == (long)n)
				{
					return new JValue((long)n);
				}
				return new JValue(double.Parse(n.ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture));
			case Kind.BOOL:
				return new JValue(m_bool);
			case Kind.STRING:
				return new JValue(str);
			default:
				return JValue.CreateNull();
		}
	}
}
