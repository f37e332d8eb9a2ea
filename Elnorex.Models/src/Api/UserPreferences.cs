/*
 * Keeps a user's preferences in a string-keyed dictionary that starts from fixed defaults and is
 * saved as JSON. Deserialize reads the JSON back by laying its keys over the defaults. Append
 * changes one key and stamps latestdatetime with the current UTC time. GeneratePath builds a
 * per-user path that carries the same version as the version entry.
 */
using Elnorex.Models.Operational;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Elnorex.Models.Api
{
    public class UserPreferences
    {
        private const String VERSION = "v1";
        private const String DateTimeKey = "latestdatetime";
        private Dictionary<String, Object> _userPreferences;
        public UserPreferences()
        {
            _userPreferences = DefaultSettings();
        }
        public String Serialize()
        {
            return JsonConvert.SerializeObject(_userPreferences);
        }
        public void Deserialize(String content)
        {
            // Each JSON key adds or replaces an entry, so defaults missing from the JSON survive;
            // values come back as Json.NET types, not the enums the defaults start with.
            var deserializedContent = JsonConvert.DeserializeObject<Dictionary<String, Object>>(content);
            foreach(var key in deserializedContent.Keys)
            {
                if (!_userPreferences.ContainsKey(key))
                    _userPreferences.Add(key, deserializedContent[key]);
                else
                    _userPreferences[key] = deserializedContent[key];
            }
        }
        public Dictionary<String, Object> Content { get { return _userPreferences; } }
        public static String[] RESTRICTEDKEYWORDS = new String[] {
            "latestdatetime",
            "version"
        };
        public void Append(String key, Object value)
        {
            // For example, Append("tempUom", x) matches a default key exactly and keeps its case,
            // while Append("TempUom", x) misses and writes a separate "tempuom" entry.
            var keyToUse = key.ToLower();
            if (DefaultSettings().ContainsKey(key))
                keyToUse = key;
            // Restricted keys match case-insensitively and return before anything changes,
            // including the timestamp.
            if(RESTRICTEDKEYWORDS.Contains(key.ToLower()))
                return;
            if (!_userPreferences.ContainsKey(keyToUse))
                _userPreferences.Add(keyToUse, value);
            else
                _userPreferences[keyToUse] = value;
            // The timestamp text comes from DateTime.ToString with the current culture, so its
            // format depends on machine settings.
            _userPreferences[DateTimeKey] = DateTime.UtcNow.ToString();
        }
        /// <summary>
        /// These are the source of the keys that are checked for
        /// </summary>
        /// <returns></returns>
        private Dictionary<String, Object> DefaultSettings()
        {
            var defaults = new Dictionary<String, Object>();
            defaults.Add("version", VERSION);
            defaults.Add(DateTimeKey, DateTime.UtcNow.ToString());
            defaults.Add("tempUom", UnitOfMeasure.Fahrenheit);
            defaults.Add("tdsUom", UnitOfMeasure.PartsPerMillion);
            defaults.Add("lightUom", UnitOfMeasure.Lux);
            defaults.Add("vpdUom", UnitOfMeasure.kPa);
            defaults.Add("timeUom", 24);
            defaults.Add("avatar", "assets/images/avatars/profile-default.jpg");


            return defaults;
        }
        public static String GeneratePath(Guid userId)
        {
            return $"{userId}/settings-{VERSION}.json";
        }
    }
}
