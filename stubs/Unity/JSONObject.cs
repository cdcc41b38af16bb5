// Stand-in for the JSONObject class the ad sources read, written for this project; the parsing
// is handed to System.Text.Json.
using System.Collections.Generic;
using System.Text.Json;

public class JSONObject
{
    public enum Type
    {
        NULL,
        STRING,
        NUMBER,
        OBJECT,
        ARRAY,
        BOOL
    }

    public Type type = Type.NULL;
    public string str;
    public long i;
    public float n;
    public bool b;
    public List<JSONObject> list = new List<JSONObject>();
    public List<string> keys = new List<string>();

    // Text that is not JSON gives a NULL object.
    public JSONObject(string text)
    {
        try
        {
            using (JsonDocument document = JsonDocument.Parse(text))
            {
                Read(document.RootElement);
            }
        }
        catch (JsonException)
        {
            type = Type.NULL;
        }
    }

    JSONObject(JsonElement element)
    {
        Read(element);
    }

    void Read(JsonElement element)
    {
        switch (element.ValueKind)
        {
            case JsonValueKind.Object:
                type = Type.OBJECT;
                foreach (JsonProperty property in element.EnumerateObject())
                {
                    keys.Add(property.Name);
                    list.Add(new JSONObject(property.Value));
                }
                break;
            case JsonValueKind.Array:
                type = Type.ARRAY;
                foreach (JsonElement item in element.EnumerateArray())
                {
                    list.Add(new JSONObject(item));
                }
                break;
            case JsonValueKind.String:
                type = Type.STRING;
                str = element.GetString();
                break;
            case JsonValueKind.Number:
                type = Type.NUMBER;
                double value = element.GetDouble();
                n = (float)value;
                i = (long)value;
                break;
            case JsonValueKind.True:
            case JsonValueKind.False:
                type = Type.BOOL;
                b = element.GetBoolean();
                break;
        }
    }

    public int Count
    {
        get { return list.Count; }
    }

    public JSONObject this[int index]
    {
        get { return index < list.Count ? list[index] : null; }
    }

    public JSONObject GetField(string name)
    {
        int index = type == Type.OBJECT ? keys.IndexOf(name) : -1;
        return index >= 0 ? list[index] : null;
    }

    public bool HasField(string name)
    {
        return GetField(name) != null;
    }
}
