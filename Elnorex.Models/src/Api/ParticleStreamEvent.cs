/*
 * Holds one event from the Particle stream with every field kept as a string, ts included, so
 * timestamp parsing is left to the consumer. The member names match the stream's JSON keys,
 * including the snake_case device_id, so a deserializer binds them without renaming attributes.
 */
namespace Elnorex.Models.Api
{
    /// <summary>
    /// Represents the message data that we receive from the Particle Stream.
    /// 
    /// {
    ///     "eventType":"message",
    ///     "id":"61314346926093087",
    ///     "device_id":"2c0029000647343334363138",
    ///     "messageType":"JSONValue",
    ///     "message":"{\"id\":\"2c0029000647343334363138\",\"d\":\"2C002900064734333436313820109,,,96,,,,,,,,,,1,,2,2,0,0,3,3,D,D,0,0,0,0,0,0,0,0,046601f000e803450192030201c301b6019601030319035e060602060003414503e90003414500,0,-1000:-1000,0,0,0,-1000:-1000,0,0,0,-1000:-1000,0,0,0,-1000:-1000,0,0,0,-1000:-1000,0,0,0,-1000:-1000,0,0,0,-1000:-1000,0,0,0,-1000:-1000,0,0,0,-1000:-1000,0,0,0,-1000:-1000,0,0,0,-1000:-1000,54,49,57,54,54,46,51,51,53,51,56,46,51,57,54,49,85,85,99,116,114,108,0,1,0,0,0,1,0,0,1,0,0,0,1,1,0,0,0,-1,1,11000101010110060000,0\"}",
    ///     "ts":"2018-08-16T17:53:25.113Z"
    /// }
    /// </summary>
    public class ParticleStreamEvent
    {
        public string eventType { get; set; }
        public string id { get; set; }
        public string device_id { get; set; }
        /// <summary>
        /// message is itself JSON text. Its id, d and ts keys match the members of
        /// ParticleModuleHeartbeats, so it needs a second deserialization step.
        /// </summary>
        public string message { get; set; }
        public string messageType { get; set; }
        public string ts { get; set; }
    }
}
