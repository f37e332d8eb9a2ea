/*
 * Works as a string-keyed settings dictionary that can be seeded with three Azure IoT Hub values
 * and can read integer settings, falling back to zero.
 */
using System.Collections.Generic;

namespace Elnorex.Services
{
    public class Config : Dictionary<string, string>, IConfig
    {
        public Config()
        {
        }

        public Config(
                string azureIotHubUri,
                string azureIotHubToken,
                string zureIotHubPolicy)
        {
            // Add throws on a duplicate key, but the three keys used here are fixed and distinct.
            Add("AzureIotHubUri", azureIotHubUri);
            Add("AzureIotHubToken", azureIotHubToken);
            Add("AzureIotHubPolicy", zureIotHubPolicy);
        }

        public int GetInt32(string key)
        {
            int value;

            // A missing key and non-numeric text both give 0, so a result of 0 cannot tell an
            // absent setting from a stored "0".
            return ContainsKey(key) && int.TryParse(this[key], out value) ? value : 0;
        }
    }
}
