/*
 * Pairs a country name with its code; ToString returns the name for display.
 */
namespace Elnorex.Models.Api
{
    public class Country
    {
        public string Name { get; }
        public string Code { get; }

        public Country(string name, string code)
        {
            Name = name;
            Code = code;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
