/*
 * Builds a readable name for a rule. A rule's own DisplayName wins when it is set. Otherwise the
 * name is the matching dosing recipe's name, followed by the names of the controller devices the
 * rule targets, sorted alphabetically and joined with commas.
 */
using System.Collections.Generic;
using System.Linq;
using Elnorex.Mobile.Annotations;
using Elnorex.Models.Api;
using Elnorex.Services.CloudApi.Models;
using Container = Elnorex.Services.CloudApi.Models.Container;
using DeviceResponse = Elnorex.Services.CloudApi.Models.DeviceResponse;

namespace Elnorex.Mobile.Services
{
    internal static class RuleNameService
    {
        [NotNull]
        public static string GetRuleName([NotNull] IRuleResponse rule, [CanBeNull] Container controller, bool excludeDosingRecipe = false)
        {
            // Gathers devices from both modules and shared modules, and Union drops repeated
            // entries. If the controller or its Modules is null, the whole chain is null and
            // shared-module devices are left out too.
            var devices = controller?.Modules?.SelectMany(m => m.Devices).Union(controller?.SharedModules?.SelectMany(m => m.Devices) ?? new List<DeviceResponse>());
            var ruleDevices = devices?.Where(d => d.Guid == rule.DeviceId || rule.AdditionalDeviceIds?.Contains(d.Guid) == true);
            var dosingRecipe = controller?.DosingRecipes?.FirstOrDefault(r => r.Id == rule.DosingRecipeId);
            var parts = new List<string>();

            if (!string.IsNullOrWhiteSpace(rule.DisplayName))
            {
                return rule.DisplayName;
            }

            if (!excludeDosingRecipe && dosingRecipe != null)
            {
                parts.Add(dosingRecipe.Name);
            }

            if (ruleDevices != null)
            {
                parts.AddRange(ruleDevices.Select(d => d.Name).OrderBy(s => s));
            }

            // Example: recipe "Bloom" with devices "Pump B" and "Pump A" gives "Bloom, Pump A,
            // Pump B"; with no recipe or devices found, the result is an empty string.
            return string.Join(", ", parts);
        }
    }
}
