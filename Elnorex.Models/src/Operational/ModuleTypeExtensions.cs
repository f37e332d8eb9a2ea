/*
 * Display names of module types: the member's name split into words ("IrrigationModuleSdi12" is
 * "Irrigation Module Sdi12").
 */
using System.Text;

namespace Elnorex.Models.Operational
{
    public static class ModuleTypeExtensions
    {
        public static string ToDescription(this ModuleType moduleType)
        {
            // Works from the enum member's name, so a value with no named member yields its plain
            // number.
            var name = moduleType.ToString();
            var description = new StringBuilder(name.Length + 4);

            for (var i = 0; i < name.Length; i++)
            {
                var c = name[i];
                // A space goes before an upper-case letter that follows a non-upper one, before a
                // digit that follows a non-alphanumeric, and before the last capital of an acronym
                // when lower case follows. For example, "ABCModule" gives "ABC Module".
                var startsWord = i > 0 && (char.IsUpper(c) && !char.IsUpper(name[i - 1])
                                           || char.IsDigit(c) && !char.IsLetterOrDigit(name[i - 1])
                                           || char.IsUpper(c) && i + 1 < name.Length && char.IsLower(name[i + 1]) && char.IsUpper(name[i - 1]));
                if (startsWord)
                    description.Append(' ');

                description.Append(c);
            }

            return description.ToString();
        }
    }
}
