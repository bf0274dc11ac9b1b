// Replacement for the socket plugin's JSONObject: a JSON value with the members the scripts call.
using System.Text.Json.Nodes;

public class JSONObject
{
    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

    internal JsonNode node;

    public JSONObject(Type type)
    {
        if (type == Type.OBJECT) node = new JsonObject();
        else if (type == Type.ARRAY) node = new JsonArray();
    }

    internal JSONObject(JsonNode node) { this.node = node; }

    public static JSONObject Parse(string json) => new JSONObject(JsonNode.Parse(json));

    /// <summary>
    /// Here a name already present is overwritten. The plugin's AddField appends a second field of
    /// that name, and only its SetField replaces one.
    /// </summary>
    public void AddField(string name, string value) => ((JsonObject)node)[name] = value;
    public void AddField(string name, int value) => ((JsonObject)node)[name] = value;
    public void SetField(string name, string value) => AddField(name, value);
    public void SetField(string name, int value) => AddField(name, value);

    public JSONObject this[string name] => node is JsonObject o && o.TryGetPropertyValue(name, out var v) ? new JSONObject(v) : null;

    /// <summary>The text of a string value.</summary>
    public string str => node is JsonValue v && v.TryGetValue(out string s) ? s : null;

    public override string ToString() => node?.ToJsonString() ?? "null";

    public static implicit operator bool(JSONObject o) => o != null;
}
