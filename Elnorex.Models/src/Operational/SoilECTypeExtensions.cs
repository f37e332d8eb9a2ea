/*
 * Turns SoilECType values into display text, a display order and an id-to-text dictionary.
 * ToDescription supplies fixed labels, and GetDescriptions applies it to every enum value.
 * GetSortId ranks values by a fixed list. GetDictionary takes its text from EnumDetails rather
 * than ToDescription, so its labels can differ from the other two methods.
 */
using Elnorex.Models.Api;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Elnorex.Models.Operational
{
    public static class SoilECTypeExtensions
    {
        public static string ToDescription(this SoilECType soilECType)
        {
            switch (soilECType)
            {
                case SoilECType.Raw:
                    return "Raw SDI-12";
                case SoilECType.Bulk:
                    return "Bulk";
                case SoilECType.BulkCorrected:
                    return "Bulk (Temperature Corrected)";
                case SoilECType.Pore:
                    return "Pore";
                case SoilECType.Dortadex:
                    return "Pore (Dortadex Custom)";
                // Any value without a case, including None, reads "None".
                default:
                    return "None";
            }
        }

        public static IList<string> GetDescriptions()
        {
            // The result follows Enum.GetValues order, which is sorted by underlying value, not by
            // GetSortId.
            var values = Enum.GetValues(typeof(SoilECType));

            var ret = new List<string>();

            foreach (var value in values)
            {
                ret.Add(((SoilECType) value).ToDescription());
            }

            return ret;
        }

        public static int GetSortId(this SoilECType soilECType)
        {
            // A value's position in this list is its sort id, e.g. None is 0, Pore is 3 and Raw is
            // 5.
            var order = new List<SoilECType>
            {
                SoilECType.None,
                SoilECType.Bulk,
                SoilECType.BulkCorrected,
                SoilECType.Pore,
                SoilECType.Dortadex,
                SoilECType.Raw,
            };

            var index = order.IndexOf(soilECType);
            if (index > -1)
            {
                return index;
            }

            // Values missing from the list sort after all listed ones.
            return int.MaxValue;
        }

        public static Dictionary<int, string> GetDictionary(bool includeUndefined = false)
        {
            var noneDict = new Dictionary<int, string>();
            var soilTypes = new Dictionary<int, string>();

            var values = Enum.GetValues(typeof(SoilECType));

            foreach (SoilECType value in values)
            {
                var details = new EnumDetails(value);
                soilTypes.Add(details.Id, details.Description);
            }

            // The other entries are ordered by description text and are added after the id 0
            // entry.
            var typesSorted = soilTypes.OrderBy(pair => pair.Value);

            // Key 0 is added first, labelled "(Undefined)" when requested or with None's
            // EnumDetails description otherwise. The loop below then skips key 0, because adding
            // it twice would throw a duplicate-key exception.
            noneDict.Add(0, includeUndefined ? "(Undefined)" : new EnumDetails(SoilECType.None).Description);

            foreach (var pair in typesSorted)
            {
                if (pair.Key == 0)
                {
                    continue;
                }

                noneDict.Add(pair.Key, pair.Value);
            }

            return noneDict;
        }
    }
}
