// Stand-in for UnityEngine.JsonUtility: JSON of the serialized fields (public or [SerializeField]), through Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public static partial class JsonUtility
	{
		sealed class FieldsResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				var list = new List<MemberInfo>();
				foreach (FieldInfo f in StubEngine.SerializedFields(objectType)) list.Add(f);
				return list;
			}
			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty p = base.CreateProperty(member, memberSerialization);
				p.Readable = p.Writable = true;
				return p;
			}
		}

		/// <summary>
		/// A reference loop is silently dropped here, whereas Unity's serializer stops at a fixed
		/// nesting depth and warns.
		/// </summary>
		static readonly JsonSerializerSettings s_settings = new JsonSerializerSettings
		{
			ContractResolver = new FieldsResolver(),
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
		};

		public static string ToJson(object obj) { return ToJson(obj, false); }
		public static string ToJson(object obj, bool prettyPrint)
		{
			return obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, s_settings);
		}
		public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) return null;
			// As Unity's serializer, a class without a parameterless constructor is made without calling one.
			object o = type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
			JsonConvert.PopulateObject(json, o, s_settings);
			StubEngine.SetSerializedDefaults(o);
			return o;
		}
	}
}
