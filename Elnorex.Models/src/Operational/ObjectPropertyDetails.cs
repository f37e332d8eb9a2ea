/*
 * Plain data holder for one named property: its description, a current and an old string value, a
 * tag and a category.
 */
using Newtonsoft.Json;

namespace Elnorex.Models.Operational
{
    public class ObjectPropertyDetails
    {
        public string Description { get; set; }
        public string Value { get; set; }
        public string OldValue { get; set; }
        public string Name { get; set; }
        public string Tag { get; set; }
        public string Category { get; set; }
    }
}
