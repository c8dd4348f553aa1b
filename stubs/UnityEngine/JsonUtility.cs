// Stand-in for the Unity engine: JsonUtility. Maps the public fields (and [SerializeField] private ones) of
// classes and structs, base class first; enums as integers, arrays and List<T>, nested objects.
// Properties, dictionaries and engine object references are not serialised. Missing keys keep the defaults,
// unknown keys are ignored, malformed text throws.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
	public partial class JsonUtility
	{
		public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json))
				return null;
			using (JsonDocument doc = JsonDocument.Parse(json))
			{
				if (doc.RootElement.ValueKind != JsonValueKind.Object)
					throw new ArgumentException("JSON must represent an object type.");
				// A MonoBehaviour or ScriptableObject type is built here like any other class,
				// whereas Unity's FromJson throws for those types and leaves them to
				// FromJsonOverwrite.
				return ReadObject(doc.RootElement, type);
			}
		}

		public static string ToJson(object obj) { return ToJson(obj, false); }

		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null)
				return "";
			using (MemoryStream stream = new MemoryStream())
			{
				using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
					WriteObject(writer, obj);
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		static List<FieldInfo> Fields(Type type)
		{
			List<FieldInfo> fields = new List<FieldInfo>();
			if (type.BaseType != null && type.BaseType != typeof(object) && type.BaseType != typeof(ValueType))
				fields.AddRange(Fields(type.BaseType));
			foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), false);
				if (serialized && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && Supported(f.FieldType))
					fields.Add(f);
			}
			return fields;
		}

		static bool Supported(Type t)
		{
			if (t.IsArray)
				return t.GetArrayRank() == 1 && Supported(t.GetElementType());
			if (t.IsGenericType)
				return t.GetGenericTypeDefinition() == typeof(List<>) && Supported(t.GetGenericArguments()[0]);
			// A class or struct field type counts as supported here whether or not it carries
			// [Serializable]; Unity's JsonUtility skips fields whose own class or struct type
			// lacks that attribute.
			return !t.IsInterface && !t.IsAbstract && !t.IsPointer && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t);
		}

		static object ReadObject(JsonElement e, Type type)
		{
			object obj = type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
			foreach (FieldInfo f in Fields(type))
			{
				JsonElement value;
				if (e.TryGetProperty(f.Name, out value))
					f.SetValue(obj, ReadValue(value, f.FieldType));
			}
			return obj;
		}

		static object ReadValue(JsonElement e, Type t)
		{
			if (t == typeof(string))
				return e.ValueKind == JsonValueKind.String ? e.GetString() : e.ValueKind == JsonValueKind.Null ? "" : e.GetRawText();
			if (t == typeof(bool))
				return e.GetBoolean();
			if (t.IsEnum)
				return Enum.ToObject(t, e.GetInt64());
			if (t.IsPrimitive)
				return Convert.ChangeType(e.GetDouble(), t);
			if (t == typeof(decimal))
				return e.GetDecimal();
			if (t.IsArray || t.IsGenericType)
			{
				Type item = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(item));
				if (e.ValueKind == JsonValueKind.Array)
					foreach (JsonElement x in e.EnumerateArray())
						list.Add(ReadValue(x, item));
				if (!t.IsArray)
					return list;
				Array array = Array.CreateInstance(item, list.Count);
				list.CopyTo(array, 0);
				return array;
			}
			return e.ValueKind == JsonValueKind.Object ? ReadObject(e, t) : null;
		}

		static void WriteObject(Utf8JsonWriter w, object obj)
		{
			w.WriteStartObject();
			if (obj != null)
			{
				foreach (FieldInfo f in Fields(obj.GetType()))
				{
					w.WritePropertyName(f.Name);
					WriteValue(w, f.GetValue(obj), f.FieldType);
				}
			}
			w.WriteEndObject();
		}

		static void WriteValue(Utf8JsonWriter w, object v, Type t)
		{
			if (t == typeof(string))
				w.WriteStringValue((string)v ?? "");
			else if (t == typeof(bool))
				w.WriteBooleanValue((bool)v);
			else if (t.IsEnum)
				w.WriteNumberValue(Convert.ToInt64(v));
			else if (t == typeof(float))
				w.WriteNumberValue((float)v);
			else if (t == typeof(double))
				w.WriteNumberValue((double)v);
			else if (t == typeof(ulong))
				w.WriteNumberValue((ulong)v);
			else if (t == typeof(char))
				w.WriteNumberValue((char)v);
			else if (t.IsPrimitive || t == typeof(decimal))
				w.WriteNumberValue(Convert.ToDecimal(v));
			else if (t.IsArray || t.IsGenericType)
			{
				Type item = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				w.WriteStartArray();
				if (v != null)
					foreach (object x in (IEnumerable)v)
						WriteValue(w, x, item);
				w.WriteEndArray();
			}
			else
				WriteObject(w, v);
		}
	}
}
