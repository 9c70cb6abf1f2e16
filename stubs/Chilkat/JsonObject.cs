// Stands in for Chilkat.JsonObject: a parsed JSON object read by dotted paths, over System.Text.Json.
using System.Text.Json;

namespace Chilkat
{
  public class JsonObject
  {
    private JsonElement _root;

    internal JsonObject(JsonElement root) { _root = root; }

    public JsonObject() { }

    // Loads a JSON document; false (and an empty object) when the text is not a JSON object.
    public bool Load(string json)
    {
      _root = default;
      try
      {
        using (JsonDocument doc = JsonDocument.Parse(json ?? ""))
        {
          if (doc.RootElement.ValueKind != JsonValueKind.Object) return false;
          _root = doc.RootElement.Clone();
          return true;
        }
      }
      catch (JsonException)
      {
        return false;
      }
    }

    // The value at a dotted path ("a.b.c"): strings as their text, numbers and bools as their JSON text;
    // null when the path is absent, or its value is null, an object or an array.
    public string StringOf(string jsonPath)
    {
      if (!find(jsonPath, out JsonElement value)) return null;
      switch (value.ValueKind)
      {
        case JsonValueKind.String: return value.GetString();
        case JsonValueKind.Number:
        case JsonValueKind.True:
        case JsonValueKind.False: return value.GetRawText();
        default: return null;
      }
    }

    // The array at a dotted path, or null when the path is absent or not an array.
    public JsonArray ArrayOf(string jsonPath)
    {
      if (!find(jsonPath, out JsonElement value) || value.ValueKind != JsonValueKind.Array) return null;
      return new JsonArray(value);
    }

    private bool find(string jsonPath, out JsonElement value)
    {
      value = _root;
      if (jsonPath == null) return false;
      foreach (string name in jsonPath.Split('.'))
      {
        if (value.ValueKind != JsonValueKind.Object || !value.TryGetProperty(name, out value)) return false;
      }
      return true;
    }
  }
}
