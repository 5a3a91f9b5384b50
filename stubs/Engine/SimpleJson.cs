// Stand-in for the SimpleJson library, which is not served: SerializeObject, which
// src/SimpleJson/JsonArray.cs calls, hands on to System.Text.Json.
namespace SimpleJson
{
    public static class SimpleJson
    {
        public static string SerializeObject(object json) => System.Text.Json.JsonSerializer.Serialize(json);
    }
}
