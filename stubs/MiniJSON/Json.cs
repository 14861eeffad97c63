// Stand-in for MiniJSON (MiniJSON.Json): JSON text to and from Dictionary<string, object>, List<object>,
// long, double, bool, string and null, the shapes MiniJSON gives. Reading and writing are handed on to Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace MiniJSON
{
	public static class Json
	{
		// Returns null when the text is not valid JSON, as MiniJSON does.
		public static object Deserialize(string json)
		{
			if (json == null)
			{
				return null;
			}
			try
			{
				using (JsonTextReader reader = new JsonTextReader(new StringReader(json)))
				{
					reader.DateParseHandling = DateParseHandling.None;
					reader.FloatParseHandling = FloatParseHandling.Double;
					if (!reader.Read())
					{
						return null;
					}
					object result = ReadValue(reader);
					if (reader.Read())
					{
						return null;
					}
					return result;
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		static object ReadValue(JsonTextReader reader)
		{
			switch (reader.TokenType)
			{
			case JsonToken.StartObject:
				Dictionary<string, object> dict = new Dictionary<string, object>();
				while (reader.Read() && reader.TokenType != JsonToken.EndObject)
				{
					string key = (string)reader.Value;
					reader.Read();
					dict[key] = ReadValue(reader);
				}
				return dict;
			case JsonToken.StartArray:
				List<object> list = new List<object>();
				while (reader.Read() && reader.TokenType != JsonToken.EndArray)
				{
					list.Add(ReadValue(reader));
				}
				return list;
			case JsonToken.Integer:
				if (reader.Value is long)
				{
					return reader.Value;
				}
				return Convert.ToDouble(reader.Value, CultureInfo.InvariantCulture);
			case JsonToken.Float:
				return Convert.ToDouble(reader.Value, CultureInfo.InvariantCulture);
			case JsonToken.String:
			case JsonToken.Boolean:
				return reader.Value;
			case JsonToken.Null:
			case JsonToken.Undefined:
				return null;
			default:
				throw new JsonReaderException("Unexpected token " + reader.TokenType);
			}
		}

		public static string Serialize(object obj)
		{
			StringWriter text = new StringWriter(CultureInfo.InvariantCulture);
			using (JsonTextWriter writer = new JsonTextWriter(text))
			{
				writer.Formatting = Formatting.None;
				WriteValue(writer, obj);
			}
			return text.ToString();
		}

		static void WriteValue(JsonTextWriter writer, object value)
		{
			if (value == null)
			{
				writer.WriteNull();
			}
			else if (value is string || value is char)
			{
				writer.WriteValue(value.ToString());
			}
			else if (value is bool)
			{
				writer.WriteValue((bool)value);
			}
			else if (value is IDictionary)
			{
				writer.WriteStartObject();
				foreach (DictionaryEntry entry in (IDictionary)value)
				{
					writer.WritePropertyName(entry.Key.ToString());
					WriteValue(writer, entry.Value);
				}
				writer.WriteEndObject();
			}
			else if (value is IList)
			{
				writer.WriteStartArray();
				foreach (object item in (IList)value)
				{
					WriteValue(writer, item);
				}
				writer.WriteEndArray();
			}
			else if (value is float)
			{
				writer.WriteRawValue(((float)value).ToString("R", CultureInfo.InvariantCulture));
			}
			else if (value is int || value is uint || value is long || value is sbyte || value is byte || value is short || value is ushort || value is ulong)
			{
				writer.WriteRawValue(Convert.ToString(value, CultureInfo.InvariantCulture));
			}
			else if (value is double || value is decimal)
			{
				writer.WriteRawValue(Convert.ToDouble(value).ToString("R", CultureInfo.InvariantCulture));
			}
			else
			{
				writer.WriteValue(value.ToString());
			}
		}
	}
}
