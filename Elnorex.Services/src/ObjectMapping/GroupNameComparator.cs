/*
 * Orders I/O group names case-insensitively as analog inputs, digital inputs, digital outputs, any
 * other names, triac outputs, then analog outputs, with null or empty names last. Unknown names
 * compare equal to each other, so their relative order depends on the sort that uses this
 * comparer. For example, "Analog Outputs", "Relays" and "Analog Inputs" sort as "Analog Inputs",
 * "Relays", "Analog Outputs".
 */
using System.Collections.Generic;

namespace Elnorex.Services.ObjectMapping
{
    public class GroupNameComparator : IComparer<string>
    {
        public int Compare(string x, string y)
        {
            if (string.IsNullOrEmpty(x) && string.IsNullOrEmpty(y))
            {
                return 0;
            }

            // An empty x sorts after any named group.
            if (string.IsNullOrEmpty(x))
            {
                return 1;
            }

            if (string.IsNullOrEmpty(y))
            {
                return -1;
            }

            // The check for equal names comes before the switch, so a name compared with itself
            // gives 0 and not the fixed -1 or 1 below.
            if (x.ToLower() == y.ToLower())
            {
                return 0;
            }

            switch (x.ToLower())
            {
                case "analog inputs":
                    return -1;
                case "digital inputs":
                    if (y.ToLower() == "analog inputs")
                    {
                        return 1;
                    }

                    return -1;
                case "digital outputs":
                    if (y.ToLower() == "analog inputs" || y.ToLower() == "digital inputs")
                    {
                        return 1;
                    }

                    return -1;
                // Triac outputs come after every other name except analog outputs.
                case "triac outputs":
                    if (y.ToLower() == "analog outputs")
                    {
                        return -1;
                    }

                    return 1;
                case "analog outputs":
                    return 1;
                // When x is unknown, y's fixed position alone decides the result.
                default:
                    switch (y.ToLower())
                    {
                        case "analog inputs":
                        case "digital inputs":
                        case "digital outputs":
                            return 1;
                        case "triac outputs":
                        case "analog outputs":
                            return -1;
                        default:
                            return 0;
                    }
            }
        }
    }
}
