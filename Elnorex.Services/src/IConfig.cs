/*
 * Settings dictionary keyed and valued by strings that can also return a value as a 32-bit
 * integer.
 */
using System.Collections.Generic;

namespace Elnorex.Services
{
    public interface IConfig : IDictionary<string, string>
    {
        int GetInt32(string key);
    }
}
