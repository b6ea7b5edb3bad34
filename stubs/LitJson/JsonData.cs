// Stand-in for LitJson (outside library): JsonMapper.ToObject and JsonData as WebServer.cs reads them, handed on to System.Text.Json.
using System.Text.Json;

namespace LitJson
{
	public static class JsonMapper
	{
		public static JsonData ToObject(string json)
		{
			return new JsonData(JsonSerializer.Deserialize<JsonElement>(json));
		}
	}

	public class JsonData
	{
		JsonElement element;

		public JsonData(JsonElement element)
		{
			this.element = element;
		}

		public JsonData this[string key]
		{
			get { return new JsonData(element.GetProperty(key)); }
		}

		public JsonData this[int index]
		{
			get { return new JsonData(element[index]); }
		}

		public int Count
		{
			get
			{
				if (element.ValueKind == JsonValueKind.Array)
					return element.GetArrayLength();
				int n = 0;
				foreach (JsonProperty p in element.EnumerateObject())
					n++;
				return n;
			}
		}

		public static explicit operator int(JsonData data)
		{
			return data.element.GetInt32();
		}

		/// <summary>
		/// Objects, arrays and booleans give raw JSON here; LitJson gives "JsonData object",
		/// "JsonData array", "True" or "False".
		/// </summary>
		public override string ToString()
		{
			if (element.ValueKind == JsonValueKind.String)
				return element.GetString();
			return element.GetRawText();
		}
	}
}
