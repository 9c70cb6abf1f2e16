// Stands in for Chilkat.JsonArray: a parsed JSON array whose elements are read as objects, over System.Text.Json.
using System.Text.Json;

namespace Chilkat
{
  public class JsonArray
  {
    private JsonElement _array;

    internal JsonArray(JsonElement array) { _array = array; }

    public JsonArray() { }

    // Loads a JSON document; false (and Size 0) when the text is not a JSON array.
    public bool Load(string json)
    {
      _array = default;
      try
      {
        using (JsonDocument doc = JsonDocument.Parse(json ?? ""))
        {
          if (doc.RootElement.ValueKind != JsonValueKind.Array) return false;
          _array = doc.RootElement.Clone();
          return true;
        }
      }
      catch (JsonException)
      {
        return false;
      }
    }

    public int Size => _array.ValueKind == JsonValueKind.Array ? _array.GetArrayLength() : 0;

    // The object at the index, or null when the index is out of range or the element is not an object.
    public JsonObject ObjectAt(int index)
    {
      if (index < 0 || index >= Size) return null;
      JsonElement item = _array[index];
      return item.ValueKind == JsonValueKind.Object ? new JsonObject(item) : null;
    }
  }
}
