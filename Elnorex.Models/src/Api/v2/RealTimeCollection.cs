/*
 * Groups real-time items by string key and keeps the first entity given for each key. Later
 * appends reach that stored entity through its own AppendData. Items returns the dictionary's live
 * values rather than a snapshot.
 */
using System.Collections.Generic;

namespace Elnorex.Models.Api.v2
{
    public class RealTimeCollection<T> where T : IRealTimeData
    {
        private readonly Dictionary<string, T> _sensors;

        public RealTimeCollection()
        {
            _sensors = new Dictionary<string, T>();
        }

        public void AppendData(string key, T entity, decimal value)
        {
            if (!_sensors.ContainsKey(key))
            {
                _sensors.Add(key, entity);
            }
            // The value goes to the entity already held under the key, so a different entity
            // passed for an existing key is ignored. Example: two calls with key "a" and two
            // different entities both append to the first entity.
            _sensors[key].AppendData(value);
        }

        public void AppendData(string key, T entity)
        {
            if (!_sensors.ContainsKey(key))
            {
                _sensors.Add(key, entity);
            }
        }

        public IEnumerable<T> Items { get
            {
                return _sensors.Values;
            } }
    }
}
