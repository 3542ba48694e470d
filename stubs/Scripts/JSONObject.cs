// Stand-in for the outside JSONObject script: only the members that src/ calls, with the parsing
// handed to System.Text.Json.
using System.Collections.Generic;
using System.Text.Json;

public class JSONObject
{
    private readonly JsonElement m_Element;

    public JSONObject(string text)
    {
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(text))
            {
                m_Element = doc.RootElement.Clone();
            }
        }
        catch (JsonException)
        {
        }
    }

    private JSONObject(JsonElement element)
    {
        m_Element = element;
    }

    public bool HasField(string name)
    {
        return m_Element.ValueKind == JsonValueKind.Object && m_Element.TryGetProperty(name, out _);
    }

    /// <summary>The field's value, or null when the field is absent.</summary>
    public JSONObject GetField(string name)
    {
        if (m_Element.ValueKind == JsonValueKind.Object && m_Element.TryGetProperty(name, out JsonElement value))
            return new JSONObject(value);
        return null;
    }

    public string str
    {
        get { return m_Element.ValueKind == JsonValueKind.String ? m_Element.GetString() : null; }
    }

    public float n
    {
        get { return m_Element.ValueKind == JsonValueKind.Number ? m_Element.GetSingle() : 0; }
    }

    public bool b
    {
        get { return m_Element.ValueKind == JsonValueKind.True; }
    }

    /// <summary>
    /// Each read builds a new list in this stub, so adding to it changes nothing stored; in
    /// JSONObject, list is a field that holds the parsed children.
    /// </summary>
    public List<JSONObject> list
    {
        get
        {
            List<JSONObject> items = new List<JSONObject>();
            if (m_Element.ValueKind == JsonValueKind.Array)
            {
                foreach (JsonElement item in m_Element.EnumerateArray())
                    items.Add(new JSONObject(item));
            }
            return items;
        }
    }
}
