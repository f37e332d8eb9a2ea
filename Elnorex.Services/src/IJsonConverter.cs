/*
 * Deserializes JSON into a requested type and serializes objects, with optional indentation.
 */
namespace Elnorex.Services
{
    public interface IJsonConverter
    {
        T DeserializeJson<T>(string json);
        string SerializeObject(object o, bool indent = false);
    }
}
