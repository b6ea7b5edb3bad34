// Stand-in for MiniJSON (outside library, reached from namespace XUPorterJSON): jsonEncode/jsonDecode handed on to System.Text.Json.
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace XUPorterJSON
{
	public class MiniJSON
	{
		// Objects become Hashtable, arrays ArrayList, numbers double, then string, bool or null.
		public static object jsonDecode(string json)
		{
			// Null or malformed text throws here, as JsonDocument.Parse does. MiniJSON instead
			// returns null for null input and records a parse failure rather than throwing.
			using (JsonDocument doc = JsonDocument.Parse(json))
				return Decode(doc.RootElement);
		}

		static object Decode(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					Hashtable table = new Hashtable();
					foreach (JsonProperty p in e.EnumerateObject())
						table[p.Name] = Decode(p.Value);
					return table;
				case JsonValueKind.Array:
					ArrayList list = new ArrayList();
					foreach (JsonElement item in e.EnumerateArray())
						list.Add(Decode(item));
					return list;
				case JsonValueKind.Number:
					return e.GetDouble();
				case JsonValueKind.String:
					return e.GetString();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}

		// Dictionaries (Hashtable, Dictionary<string,string>) become objects, other collections arrays.
		public static string jsonEncode(object json)
		{
			MemoryStream stream = new MemoryStream();
			JsonWriterOptions options = new JsonWriterOptions();
			options.Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping;
			using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, options))
				Encode(writer, json);
			return Encoding.UTF8.GetString(stream.ToArray());
		}

		static void Encode(Utf8JsonWriter writer, object value)
		{
			if (value == null)
				writer.WriteNullValue();
			else if (value is string || value is char)
				writer.WriteStringValue(value.ToString());
			else if (value is bool)
				writer.WriteBooleanValue((bool)value);
			else if (value is IDictionary)
			{
				writer.WriteStartObject();
				foreach (DictionaryEntry entry in (IDictionary)value)
				{
					writer.WritePropertyName(entry.Key.ToString());
					Encode(writer, entry.Value);
				}
				writer.WriteEndObject();
			}
			else if (value is IEnumerable)
			{
				writer.WriteStartArray();
				foreach (object item in (IEnumerable)value)
					Encode(writer, item);
				writer.WriteEndArray();
			}
			else if (value is IConvertible)
				writer.WriteNumberValue(Convert.ToDouble(value));
			else
				writer.WriteStringValue(value.ToString());
		}
	}
}
