/*
 * Stand-in for the cloud service: the state it keeps in memory, loaded from seed.json beside the
 * program. Containers (controllers) hold their modules, sensors, devices and rules as the app reads
 * them; the controllers' side (sensor values, device states, running manual tasks) is worked out here
 * from that state, so what the app posts, puts or calls shows in later reads.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace Elnorex.CloudServer
{
    /// <summary>
    /// A kind of record the app creates, changes and deletes: its route, the list that holds it, the
    /// body field naming its owner (a rule group, a container or a sensor) and the fields it requires.
    /// </summary>
    public record Family(string Route, string List, string Parent, params string[] Required);

    public class Store
    {
        public static readonly JsonNodeOptions Options = new JsonNodeOptions { PropertyNameCaseInsensitive = true };

        public static readonly Family[] Families =
        {
            new Family("DeviceSchedules", "Schedules", "RuleGroupId"),
            new Family("DeviceTimers", "Timers", "RuleGroupId"),
            new Family("DeviceSensorTriggers", "SensorTriggers", "RuleGroupId", "SensorId"),
            new Family("ManualTasks", "ManualTasks", "RuleGroupId"),
            new Family("SensorAlerts", "Alerts", "SensorId", "RuleGroupId"),
            new Family("RuleGroups", "RuleGroups", "ContainerId", "Name"),
            new Family("DosingRecipes", "DosingRecipes", "ControllerId", "Name"),
            new Family("NestCameraSchedules", "NestCameraSchedules", "ControllerId", "NestDeviceId"),
            new Family("CropSteering", "CropSteeringPrograms", "RuleGroupId"),
            new Family("JournalNotes", "JournalNotes", "ContainerId", "Body"),
            new Family("JournalImages", "JournalImages", "ContainerId", "Data"),
        };

        /// <summary>
        /// Lists of a container that only the stand-in reads; GET /api/Containers leaves them out.
        /// </summary>
        private static readonly string[] _hidden = { "JournalNotes", "JournalImages", "CropSteeringPrograms", "NewModules" };

        public static readonly string[] ContainerLists =
        {
            "Modules", "SharedModules", "Schedules", "SensorTriggers", "Timers", "ManualTasks", "NestCameraSchedules", "RuleGroups",
            "RuleGroupFolders", "DosingRecipes", "SharedDosingRecipes", "ControllerMetadata", "JournalNotes", "JournalImages",
            "CropSteeringPrograms", "NewModules"
        };

        private static readonly string[] _ruleLists = { "Schedules", "Timers", "SensorTriggers", "ManualTasks", "Alerts" };

        /// <summary>
        /// The short reading names of the controllers' readings JSON, by ParticleSensor number.
        /// </summary>
        private static readonly Dictionary<int, string> _readingKeys = buildKeys(
            "1 at,2 ah,3 c,4 st,5 p,6 t,7 f,8 ll,9 bl,13 sw1,14 sw2,15 sw3,16 vpd,30 v,31 a,40 do,41 fr,42 ot,43 oh,44 ov,45 oa,46 wd,47 ws," +
            "48 pr,49 pc,58 b1,63 b2,64 b3,65 b4,66 at2,67 p2,68 cl5,69 b5,70 b6,71 b7,72 b8,73 sms,74 sts,75 ses",
            (17, "sm", 5), (22, "st", 4), (26, "se", 4), (32, "gp", 8), (50, "a", 8), (59, "cl", 4), (76, "a9", 16));

        /// <summary>
        /// The short state names of the controllers' devices JSON, by ParticleDevice number.
        /// </summary>
        private static readonly Dictionary<int, string> _stateKeys = buildKeys(
            "1 ch,2 p,3 a,4 b,5 c,6 d,7 pa,8 pb,9 pc,10 e,11 f,28 g,29 h", (12, "d", 16), (30, "d17", 8));

        /// <summary>
        /// Readings that are states, not measures, and so do not drift.
        /// </summary>
        private static readonly int[] _steadySensors = { 7, 13, 14, 15 };

        /// <summary>
        /// The unit each reading is kept in here (the app's UnitOfMeasure names: temperatures in Fahrenheit, TDS
        /// in ppm, VPD in kPa, light in lux), the suffix the app shows with it and the sensor type it is grouped
        /// under, by ParticleSensor number.
        /// </summary>
        private static readonly Dictionary<int, (string Unit, string Suffix, string Type)> _units = new Dictionary<int, (string, string, string)>
        {
            [1] = ("Fahrenheit", " °F", "Air Temperature"), [66] = ("Fahrenheit", " °F", "Air Temperature"), [2] = ("Percentage", "%", "Humidity"),
            [3] = ("PartsPerMillion", " ppm", "CO2"), [4] = ("Fahrenheit", " °F", "Water Temperature"), [5] = ("pH", null, "pH"),
            [6] = ("PartsPerMillion", " ppm", "TDS"), [7] = ("HighLow", null, "Float"), [8] = ("Lux", " lux", "Light"), [16] = ("kPa", " kPa", "VPD"),
            [30] = ("Volts", " V", "Voltage")
        };

        public readonly object Gate = new object();
        public readonly JsonArray Users;
        public readonly JsonArray Organizations;
        public readonly JsonArray Containers;
        public readonly JsonArray Inventories;
        public readonly JsonArray NestCameras;
        public readonly JsonArray AccountDeleteRequests = new JsonArray();

        /// <summary>
        /// The controllers connected to the cloud: the seed's registered ones, then each as it reports joining or
        /// leaving a Wi-Fi network.
        /// </summary>
        public readonly HashSet<string> Online;

        /// <summary>
        /// The codes sent to the users (NewCode), as their mailboxes would receive them.
        /// </summary>
        public readonly JsonArray Mail = new JsonArray();
        public bool NestLinked;

        private readonly Dictionary<string, string> _tokens = new Dictionary<string, string>();
        private readonly Dictionary<string, string> _codes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, (int State, int? Throttle)> _overrides = new Dictionary<string, (int, int?)>();
        private readonly Dictionary<string, DateTime> _runningTasks = new Dictionary<string, DateTime>();
        private readonly Dictionary<string, int> _calibrationStamps = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        private int _nextDatabaseId;

        public Store(string seedPath)
        {
            var seed = JsonNode.Parse(File.ReadAllText(seedPath), Options).AsObject();
            Users = seed["Users"].AsArray();
            Organizations = seed["Organizations"].AsArray();
            Containers = seed["Containers"].AsArray();
            Inventories = seed["ProductInventories"].AsArray();
            NestCameras = seed["NestCameras"].AsArray();
            NestLinked = (bool?)seed["NestLinked"] == true;
            foreach (var container in Containers.Select(c => c.AsObject()))
            {
                normalizeContainer(container);
                // a module the controller calibrated before reports that calibration's stamp with its readings
                foreach (var module in Modules(container).Where(m => m["CalibrationTimestamp"] != null))
                {
                    _calibrationStamps[Str(module, "SerialNumber")] = (int)module["CalibrationTimestamp"];
                }
            }

            Online = new HashSet<string>(Containers.SelectMany(c => DeviceIds(c.AsObject())), StringComparer.OrdinalIgnoreCase);
            _nextDatabaseId = Containers.SelectMany(c => c["ManualTasks"].AsArray().Concat(c["DosingRecipes"].AsArray()))
                .Select(r => (int?)r["DatabaseId"] ?? 0).DefaultIfEmpty(0).Max() + 1;
        }

        #region Users and tokens

        public JsonObject User(string userName)
        {
            return Users.Select(u => u.AsObject()).FirstOrDefault(u => string.Equals(Str(u, "UserName"), userName?.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        public string Login(string userName, string password)
        {
            var user = User(userName);
            if (user == null || Str(user, "Password") != password)
            {
                return null;
            }

            var token = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32)).Replace('+', '-').Replace('/', '_').TrimEnd('=');
            _tokens[token] = Str(user, "UserName");
            return token;
        }

        public JsonObject UserOfToken(string token)
        {
            return token != null && _tokens.TryGetValue(token, out var userName) ? User(userName) : null;
        }

        /// <summary>
        /// Makes a one-time code for a user and purpose (password reset, sign-in check) and writes it
        /// to the console, where the user's e-mail or phone would receive it.
        /// </summary>
        public string NewCode(string userName, string purpose)
        {
            var code = RandomNumberGenerator.GetInt32(100000, 1000000).ToString(CultureInfo.InvariantCulture);
            _codes[purpose + "/" + userName] = code;
            Console.WriteLine($"cloud stand-in: {purpose} code for {userName}: {code}");
            Mail.Add(new JsonObject { ["To"] = userName, ["Subject"] = purpose, ["Code"] = code });
            return code;
        }

        public bool UseCode(string userName, string purpose, string code)
        {
            var key = purpose + "/" + userName;
            if (code == null || !_codes.TryGetValue(key, out var expected) || expected != code.Trim())
            {
                return false;
            }

            _codes.Remove(key);
            return true;
        }

        #endregion

        #region Lookups

        public IEnumerable<JsonObject> ContainersOf(JsonObject user)
        {
            var organizationId = IdOf(user?["Customer"], "OrganizationId");
            var all = (bool?)user?["Customer"]?["IsDomainAdmin"] == true;
            return Containers.Select(c => c.AsObject()).Where(c => all || IdOf(c, "OrganizationId") == organizationId);
        }

        public JsonObject Container(Guid id)
        {
            return Containers.Select(c => c.AsObject()).FirstOrDefault(c => IdOf(c, "Guid") == id ||
                c["ControllerMetadata"].AsArray().Any(m => IdOf(m, "ControllerId") == id));
        }

        public JsonObject ContainerOfDevice(string deviceId)
        {
            return Containers.Select(c => c.AsObject()).FirstOrDefault(c => DeviceIds(c).Contains(deviceId ?? "", StringComparer.OrdinalIgnoreCase));
        }

        public static IEnumerable<string> DeviceIds(JsonObject container)
        {
            return new[] { Str(container, "DeviceId") }.Concat(container["ControllerMetadata"].AsArray().Select(m => Str(m, "ControllerDeviceId")))
                .Where(d => !string.IsNullOrEmpty(d)).Distinct(StringComparer.OrdinalIgnoreCase);
        }

        public static IEnumerable<JsonObject> Modules(JsonObject container)
        {
            return container["Modules"].AsArray().Select(m => m.AsObject());
        }

        public IEnumerable<(JsonObject Container, JsonObject Module, JsonObject Item)> Parts(string kind)
        {
            return Containers.Select(c => c.AsObject()).SelectMany(c => Modules(c)
                .SelectMany(m => m[kind].AsArray().Select(i => (c, m, i.AsObject()))));
        }

        public JsonObject Module(Guid id, out JsonObject container)
        {
            container = Containers.Select(c => c.AsObject()).FirstOrDefault(c => Modules(c).Any(m => IdOf(m, "Guid") == id));
            return container == null ? null : Modules(container).First(m => IdOf(m, "Guid") == id);
        }

        public JsonObject Part(string kind, Guid id)
        {
            return Parts(kind).Select(p => p.Item).FirstOrDefault(i => IdOf(i, "Guid") == id);
        }

        public JsonObject ContainerOfRuleGroup(Guid ruleGroupId)
        {
            return Containers.Select(c => c.AsObject()).FirstOrDefault(c => c["RuleGroups"].AsArray().Any(g => IdOf(g, "Id") == ruleGroupId));
        }

        /// <summary>
        /// Every list of the given name: each container's own, or for alerts each sensor's.
        /// </summary>
        public IEnumerable<JsonArray> Lists(string list)
        {
            return list == "Alerts" ? Parts("Sensors").Select(p => p.Item["Alerts"].AsArray()) : Containers.Select(c => c[list].AsArray());
        }

        public JsonObject Find(string list, Guid id, out JsonArray owner)
        {
            owner = Lists(list).FirstOrDefault(l => l.Any(i => IdOf(i, "Id") == id));
            return owner?.First(i => IdOf(i, "Id") == id).AsObject();
        }

        /// <summary>
        /// The container as GET /api/Containers/{id} answers it: without the stand-in's own lists.
        /// </summary>
        public static JsonObject Out(JsonObject container)
        {
            var result = container.DeepClone().AsObject();
            foreach (var key in _hidden)
            {
                result.Remove(key);
            }

            return result;
        }

        /// <summary>
        /// The container as GET /api/Controllers lists it to a user: its plain fields and its
        /// controllers, read-only to all but its owner.
        /// </summary>
        public static JsonObject ControllerOf(JsonObject container, JsonObject user)
        {
            var result = new JsonObject(Options) { ["Id"] = Str(container, "Guid") };
            foreach (var property in container.Where(p => p.Value is not JsonArray && p.Value is not JsonObject))
            {
                result[property.Key] = property.Value?.DeepClone();
            }

            result["IsReadOnly"] = !string.Equals(Str(container, "UserName"), Str(user, "UserName"), StringComparison.OrdinalIgnoreCase);

            result["ControllerMetadata"] = container["ControllerMetadata"].DeepClone();
            return result;
        }

        #endregion

        #region Records the app creates and changes

        /// <summary>
        /// Checks a posted or put body; answers the ModelState key and message of the first fault.
        /// </summary>
        public (string Key, string Message)? Validate(Family family, JsonObject body, bool isNew)
        {
            foreach (var field in family.Required)
            {
                var value = body[field];
                var missing = value == null || (value is JsonValue v && v.TryGetValue<string>(out var s) && (string.IsNullOrWhiteSpace(s) || s == Guid.Empty.ToString()));
                if (missing && (isNew || body.ContainsKey(field)))
                {
                    return (field, $"The {field} field is required.");
                }
            }

            if (family.Route == "CropSteering" && ValidateCropSteering(body) is { } cropSteeringError)
            {
                return cropSteeringError;
            }

            if (family.List == "SensorTriggers" || family.List == "Alerts")
            {
                var sensorId = IdOf(body, "SensorId");
                if (body.ContainsKey("SensorId") && Part("Sensors", sensorId) == null)
                {
                    return ("SensorId", "The sensor was not found.");
                }
            }

            if (isNew && owner(family, body, out _) == null)
            {
                return (family.Parent, $"The {family.Parent} does not name a record of yours.");
            }

            return null;
        }

        /// <summary>
        /// The crop steering rules the app shows beside its fields: the keys are the camel-case names
        /// the app reads, and int.MaxValue or decimal.MaxValue is what it sends for an empty field.
        /// </summary>
        public static (string Key, string Message)? ValidateCropSteering(JsonObject body)
        {
            if (string.IsNullOrWhiteSpace(Str(body, "Name")))
            {
                return ("name", "A name is required.");
            }

            if (body["Devices"] is not JsonArray devices || devices.Count == 0)
            {
                return ("devices", "Select at least one device.");
            }

            foreach (var field in new[] { "RampUpTarget", "DryBackTarget", "AdditionalDryBack", "MaintenanceDryBack", "OnePercentShotSize", "RampUpShotSize", "RampUpShotInterval" })
            {
                var value = Dec(body, field);
                if (value <= 0 || value >= int.MaxValue)
                {
                    return (char.ToLowerInvariant(field[0]) + field.Substring(1), "Enter a value greater than zero.");
                }
            }

            if (TimeOf(body, "IrrigationEndTime") <= TimeOf(body, "LightsOnTime"))
            {
                return ("irrigationEndTime", "Irrigation must end after the lights come on.");
            }

            return null;
        }

        public JsonObject Create(Family family, JsonObject body)
        {
            var list = owner(family, body, out var container);
            var item = body.DeepClone().AsObject();
            item["Id"] = Guid.NewGuid().ToString();
            item["UpdateTimestamp"] = DateTime.UtcNow;
            item["CreateTimestamp"] = DateTime.UtcNow;
            fill(family.List, item, container);
            list.Add(item);
            return item;
        }

        public JsonObject Update(Family family, Guid id, JsonObject body)
        {
            var item = Find(family.List, id, out var list);
            if (item == null)
            {
                return null;
            }

            Merge(item, body);
            item["UpdateTimestamp"] = DateTime.UtcNow;
            if (family.List == "RuleGroups" && (bool?)body["IsActive"] == true)
            {
                // a controller runs one rule group: activating one deactivates its others
                foreach (var other in list.Where(g => g != item))
                {
                    other["IsActive"] = false;
                }
            }

            var sensorAlerts = family.List == "Alerts" ? Part("Sensors", IdOf(item, "SensorId"))?["Alerts"].AsArray() : null;
            if (sensorAlerts != null && sensorAlerts != list)
            {
                // an alert moved to another sensor goes into that sensor's list
                list.Remove(item);
                sensorAlerts.Add(item);
            }

            fill(family.List, item, Containers.Select(c => c.AsObject()).FirstOrDefault(c => c[family.List] == list) ?? ContainerOfRuleGroup(IdOf(item, "RuleGroupId")));
            return item;
        }

        public bool Delete(Family family, Guid id)
        {
            var item = Find(family.List, id, out var list);
            if (item == null)
            {
                return false;
            }

            list.Remove(item);
            if (family.List == "RuleGroups")
            {
                foreach (var rules in _ruleLists.Concat(new[] { "CropSteeringPrograms" }).SelectMany(Lists))
                {
                    foreach (var rule in rules.Where(r => IdOf(r, "RuleGroupId") == id).ToArray())
                    {
                        rules.Remove(rule);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Copies a rule group with its rules and alerts under new ids; the copy is inactive (a controller runs one group).
        /// </summary>
        public JsonObject DuplicateRuleGroup(Guid sourceId)
        {
            var source = Find("RuleGroups", sourceId, out var groups);
            if (source == null)
            {
                return null;
            }

            var copy = source.DeepClone().AsObject();
            var copyId = Guid.NewGuid();
            copy["Id"] = copyId.ToString();
            copy["Name"] = "Copy of " + Str(source, "Name");
            copy["IsActive"] = false;
            groups.Add(copy);
            var container = ContainerOfRuleGroup(copyId);
            foreach (var list in _ruleLists)
            {
                foreach (var rules in Lists(list))
                {
                    foreach (var rule in rules.Where(r => IdOf(r, "RuleGroupId") == sourceId).ToArray())
                    {
                        var ruleCopy = rule.DeepClone().AsObject();
                        ruleCopy["Id"] = Guid.NewGuid().ToString();
                        ruleCopy["RuleGroupId"] = copyId.ToString();
                        ruleCopy.Remove("DatabaseId");
                        fill(list, ruleCopy, container);
                        rules.Add(ruleCopy);
                    }
                }
            }

            return copy;
        }

        /// <summary>
        /// Copies the body's fields onto the record. Ids stay, and no field about subscriptions is
        /// taken: whether a controller is paid for is not the app's to set.
        /// </summary>
        public static void Merge(JsonObject target, JsonObject body)
        {
            foreach (var property in body.ToArray())
            {
                if (property.Key.Equals("Id", StringComparison.OrdinalIgnoreCase) || property.Key.Equals("Guid", StringComparison.OrdinalIgnoreCase) ||
                    property.Key.Equals("DatabaseId", StringComparison.OrdinalIgnoreCase) || property.Key.Contains("Subscription", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                target[property.Key] = property.Value?.DeepClone();
            }
        }

        private JsonArray owner(Family family, JsonObject body, out JsonObject container)
        {
            var parentId = IdOf(body, family.Parent);
            container = null;
            if (family.Parent == "SensorId")
            {
                return Part("Sensors", parentId)?["Alerts"].AsArray();
            }

            container = family.Parent == "RuleGroupId" ? ContainerOfRuleGroup(parentId) : Container(parentId);
            return container?[family.List].AsArray();
        }

        /// <summary>
        /// Fields the service adds to a stored record: ids the controllers use, and values drawn from
        /// what the record names.
        /// </summary>
        private void fill(string list, JsonObject item, JsonObject container)
        {
            // what the app may leave null in a request is never null in the record it reads back
            item["IsActive"] ??= true;
            if (_ruleLists.Contains(list))
            {
                foreach (var key in new[] { "AdditionalDeviceIds", "AdditionalThrottles", "AdditionalBacnetValues", "ModuleGroupRuleThrottles" })
                {
                    item[key] ??= new JsonArray();
                }
            }

            switch (list)
            {
                case "SensorTriggers":
                    item["ParticleSensorId"] = (int?)Part("Sensors", IdOf(item, "SensorId"))?["ParticleSensor"] ?? 0;
                    break;
                case "ManualTasks":
                    item["DatabaseId"] ??= _nextDatabaseId++;
                    item["IsDeviceOverride"] = (bool?)item["IsDeviceOverride"] ?? false;
                    item["ControllerMetadata"] = new JsonArray(new JsonObject(Options)
                    {
                        ["ControllerId"] = Str(container, "Guid"), ["ControllerName"] = Str(container, "Name"),
                        ["ControllerDeviceId"] = Str(container, "DeviceId"), ["DatabaseRuleId"] = (int)item["DatabaseId"]
                    });
                    break;
                case "RuleGroups":
                    item["IsReadOnly"] = false;
                    break;
                case "DosingRecipes":
                    item["DatabaseId"] ??= _nextDatabaseId++;
                    item["ControllerDeviceId"] = Str(container, "DeviceId");
                    item["ScaleFactor"] ??= 1;
                    foreach (var part in (item["Parts"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
                    {
                        part["ExcludeFromScale"] ??= false;
                    }

                    break;
                case "JournalNotes":
                case "JournalImages":
                    item["Date"] ??= DateTime.Today.ToString("yyyy-MM-dd'T'00:00:00", CultureInfo.InvariantCulture);
                    break;
            }
        }

        /// <summary>
        /// Registers a product by serial number: a module the controller has found (or any named
        /// module) into the given container, or a controller of the inventory as a new container of
        /// the user's organisation (the new room, when one is named), unpaid like every controller here.
        /// </summary>
        public (string Key, string Message)? Register(JsonObject body, JsonObject user)
        {
            var serialNumber = Str(body, "SerialNumber");
            var container = Container(IdOf(body, "ContainerId")) ?? Container(IdOf(body, "RoomId"));
            var inventory = Inventories.FirstOrDefault(i => string.Equals(Str(i, "SerialNumber"), serialNumber, StringComparison.OrdinalIgnoreCase))?.AsObject();
            if (!string.IsNullOrEmpty(serialNumber) && (IsRegistered(serialNumber) || ContainerOfDevice(serialNumber) != null))
            {
                return ("SerialNumber", "The product is already registered.");
            }

            var isController = inventory != null && (bool?)inventory["IsController"] == true;
            if (container != null && !isController)
            {
                var found = container["NewModules"].AsArray().FirstOrDefault(m => string.Equals(Str(m, "sn"), serialNumber, StringComparison.OrdinalIgnoreCase))?.AsObject()
                    ?? inventory?["Module"]?.AsObject();
                if (found == null && (bool?)body["IsAggregate"] != true)
                {
                    return ("SerialNumber", "No module with this serial number was found by the controller.");
                }

                // an aggregate has its source module's sensors and a serial number its controller reports it by; it is
                // offered as their aggregate to the modules of its source's kind, and averages those that join it
                var source = found == null ? Module(IdOf(body, "SourceModuleId"), out _) : null;
                var module = newModule(body, found ?? new JsonObject { ["Sensors"] = source?["Sensors"].DeepClone() }, container);
                module["ProductType"] = (int?)found?["t"] ?? (int?)found?["ProductType"] ?? (int?)body["ProductType"] ?? 0;
                module["SerialNumber"] ??= "AG" + Str(module, "Guid")[..8].ToUpperInvariant();
                foreach (var member in Modules(container).Where(m => source != null && (bool?)m["IsAggregate"] != true && (int?)m["ProductType"] == (int?)source["ProductType"]))
                {
                    member["AvailableAggregateParentModules"].AsArray().Add(Str(module, "Guid"));
                }

                container["Modules"].AsArray().Add(module);
                return null;
            }

            if (!isController)
            {
                return ("SerialNumber", "The serial number was not found.");
            }

            var template = inventory["Module"].AsObject();
            var newContainer = JsonNode.Parse("{}", Options).AsObject();
            newContainer["Guid"] = Guid.NewGuid().ToString();
            newContainer["Name"] = Str(body, "NewRoomName") ?? Str(body, "Name");
            newContainer["IsRoom"] = Str(body, "NewRoomName") != null;
            newContainer["DeviceId"] = serialNumber;
            newContainer["OrganizationId"] = Str(user["Customer"], "OrganizationId");
            newContainer["UserName"] = Str(user, "UserName");
            newContainer["ProductType"] = (int?)template["ProductType"] ?? 0;
            newContainer["FirmwareVersion"] = (int?)inventory["FirmwareVersion"];
            newContainer["HasPaidSubscription"] = false;
            newContainer["DayStartTime"] = "06:00:00";
            newContainer["DayEndTime"] = "18:00:00";
            newContainer["TimeZoneId"] = Str(container, "TimeZoneId") ?? "UTC";
            normalizeContainer(newContainer);
            var controllerModule = newModule(new JsonObject(Options) { ["Name"] = Str(body, "Name"), ["SerialNumber"] = serialNumber }, template, newContainer);
            controllerModule["ProductType"] = (int?)template["ProductType"] ?? 0;
            newContainer["Modules"].AsArray().Add(controllerModule);
            Containers.Add(newContainer);
            return null;
        }

        private static JsonObject newModule(JsonObject body, JsonObject template, JsonObject container)
        {
            var module = new JsonObject(Options)
            {
                ["Guid"] = Guid.NewGuid().ToString(), ["Name"] = Str(body, "Name"), ["SerialNumber"] = Str(body, "SerialNumber"),
                ["IsAggregate"] = (bool?)body["IsAggregate"] ?? false,
                ["Sensors"] = template?["Sensors"]?.DeepClone() ?? new JsonArray(), ["Devices"] = template?["Devices"]?.DeepClone() ?? new JsonArray()
            };
            foreach (var part in module["Sensors"].AsArray().Concat(module["Devices"].AsArray()))
            {
                part["Guid"] = Guid.NewGuid().ToString();
                part.AsObject().Remove("Alerts");
            }

            normalizeModule(module, container);
            return module;
        }

        private static void normalizeContainer(JsonObject container)
        {
            foreach (var list in ContainerLists)
            {
                container[list] ??= new JsonArray();
            }

            if (container["ControllerMetadata"].AsArray().Count == 0)
            {
                container["ControllerMetadata"].AsArray().Add(new JsonObject(Options)
                {
                    ["ControllerId"] = Str(container, "Guid"), ["ControllerName"] = Str(container, "Name"), ["ControllerDeviceId"] = Str(container, "DeviceId"),
                    ["FirmwareVersion"] = (int?)container["FirmwareVersion"], ["ProductType"] = (int?)container["ProductType"]
                });
            }

            container["FirmwareOptions"] ??= new JsonObject(Options) { ["HasLatestFirmwareVersion"] = true, ["RequiresFirmwareUpdate"] = false };
            foreach (var module in Modules(container))
            {
                normalizeModule(module, container);
            }

            foreach (var note in container["JournalNotes"].AsArray().Concat(container["JournalImages"].AsArray()).Where(n => n["DaysAgo"] != null))
            {
                var date = DateTime.Today.AddDays(-(int)note["DaysAgo"]);
                note["Date"] = date.ToString("yyyy-MM-dd'T'00:00:00", CultureInfo.InvariantCulture);
                note["CreateTimestamp"] = date.AddHours(9).ToUniversalTime();
                note.AsObject().Remove("DaysAgo");
            }
        }

        private static void normalizeModule(JsonObject module, JsonObject container)
        {
            module["ContainerGuid"] = Str(container, "Guid");
            foreach (var list in new[] { "Sensors", "Devices", "LinkedModules", "AvailableAggregateParentModules", "AvailableAggregateChildModules", "AvailableDeviceTypes" })
            {
                module[list] ??= new JsonArray();
            }

            foreach (var sensor in module["Sensors"].AsArray())
            {
                sensor["ModuleId"] = Str(module, "Guid");
                sensor["Alerts"] ??= new JsonArray();
                sensor["IsEligibleForRules"] ??= true;
            }
        }

        #endregion

        #region The controllers' side

        /// <summary>
        /// A sensor's reading at a time, as its controller reports it: what it measures through the calibration
        /// the app stored for it. The pH and TDS probes' slope maps their raw count to the reading; another
        /// sensor's slope scales what it measures (an analog input's millivolts); the intercept offsets either.
        /// An aggregate's sensor reads the average of its members' sensors of its kind.
        /// </summary>
        public decimal Reading(JsonObject sensor, DateTime at)
        {
            var members = Parts("Sensors").Where(p => IdOf(p.Module, "AggregateModuleId") == IdOf(sensor, "ModuleId") && (int?)p.Item["ParticleSensor"] == (int?)sensor["ParticleSensor"]).ToArray();
            if (members.Length > 0)
            {
                return Math.Round(members.Average(p => Reading(p.Item, at)), 2);
            }

            var slope = sensor["CalibrationSlope"] == null ? 1 : Dec(sensor, "CalibrationSlope");
            var raw = sensor["CalibrationSlope"] != null && (int?)sensor["ParticleSensor"] is 5 or 6 ? count(sensor, at) : measure(sensor, at);
            return Math.Round(raw * slope + Dec(sensor, "CalibrationIntercept"), 2);
        }

        /// <summary>
        /// A pH or TDS probe's raw 12-bit count (the app reads it as count * 3.3 / 4095 volts): what it
        /// measures, spread over the sensor's range.
        /// </summary>
        private static int count(JsonObject sensor, DateTime at)
        {
            return (int)Math.Round(measure(sensor, at) / (Dec(sensor, "MaxRange") / 4095m));
        }

        /// <summary>
        /// What a sensor measures at a time: its stored value, drifting by up to 1% over ten minutes and 3%
        /// over a day (states such as floats and switches hold still).
        /// </summary>
        private static decimal measure(JsonObject sensor, DateTime at)
        {
            var value = Dec(sensor, "Value");
            if (_steadySensors.Contains((int?)sensor["ParticleSensor"] ?? 0))
            {
                return value;
            }

            var phase = (IdOf(sensor, "Guid").GetHashCode() & 0xffff) / 65536.0 * 2 * Math.PI;
            var seconds = at.Ticks / (double)TimeSpan.TicksPerSecond;
            var drift = Math.Sin(seconds / 600 * 2 * Math.PI + phase) * 0.01 + Math.Sin(seconds / 86400 * 2 * Math.PI + phase) * 0.03;
            return Math.Round(value * (decimal)(1 + drift), 2);
        }

        /// <summary>
        /// A reading in the units the app asked for (its tempUnitOfMeasure, tdsUnitOfMeasure, vpdUnitOfMeasure and
        /// lightLevelUnitOfMeasure, by UnitOfMeasure name), converted as the app converts: the value, its unit, the
        /// suffix the app shows with it and the sensor's type. A sensor the app scaled reads in the unit it was scaled to.
        /// </summary>
        public static (decimal Value, JsonNode Unit, string Suffix, string Type) InUnits(JsonObject sensor, decimal value, Func<string, string> asked)
        {
            var (unit, suffix, type) = _units.GetValueOrDefault((int?)sensor["ParticleSensor"] ?? 0);
            if (sensor["CalibrationUnitOfMeasure"] != null)
            {
                return (value, sensor["CalibrationUnitOfMeasure"].DeepClone(), Str(sensor, "ReadingSuffix"), type);
            }

            switch (unit)
            {
                case "Fahrenheit" when (asked("tempUnitOfMeasure") ?? "").StartsWith("Cel", StringComparison.OrdinalIgnoreCase):
                    return (Math.Round((value - 32) * 5 / 9, 2), "Celsius", " °C", type);
                case "PartsPerMillion" when type == "TDS" && asked("tdsUnitOfMeasure") is "EC" or "ElectricalConductivity" or "Siemens":
                    return (Math.Round(value / 500, 2), "EC", " EC", type);
                case "PartsPerMillion" when type == "TDS" && asked("tdsUnitOfMeasure") is "MicroSiemensPerCentimeter" or "Us":
                    return (Math.Round(value / 500, 2) * 1000, "MicroSiemensPerCentimeter", " μS/cm", type);
                case "kPa" when asked("vpdUnitOfMeasure") is "Millibars" or "Millibar":
                    return (value * 10, "Millibars", " mbar", type);
                case "Lux" when !string.IsNullOrEmpty(asked("lightLevelUnitOfMeasure")):
                    // the app shows lux in the light unit chosen, the number unchanged (it converts only for its lamps)
                    return (value, asked("lightLevelUnitOfMeasure"), asked("lightLevelUnitOfMeasure") == "Lux" ? suffix : null, type);
            }

            return (value, unit, suffix, type);
        }

        /// <summary>
        /// The readings JSON of every module on a controller: one object per module under the short
        /// reading names, or null for an unknown controller.
        /// </summary>
        public JsonArray RawReadings(string deviceId)
        {
            var container = ContainerOfDevice(deviceId);
            if (container == null)
            {
                return null;
            }

            var now = DateTime.UtcNow;
            var result = new JsonArray();
            foreach (var module in Modules(container).Where(m => !string.IsNullOrEmpty(Str(m, "SerialNumber")) && m["Sensors"].AsArray().Count > 0))
            {
                var readings = new JsonObject { ["id"] = deviceId, ["sn"] = Str(module, "SerialNumber"), ["ts"] = new DateTimeOffset(now) };
                if (_calibrationStamps.TryGetValue(Str(module, "SerialNumber"), out var stamp))
                {
                    readings["ct"] = stamp;
                }

                foreach (var sensor in module["Sensors"].AsArray().Select(s => s.AsObject()))
                {
                    if (_readingKeys.TryGetValue((int?)sensor["ParticleSensor"] ?? 0, out var key))
                    {
                        var value = Reading(sensor, now);
                        readings[key] = key == "pr" ? (JsonNode)(int)Math.Round(value) : value;
                        if (key is "p" or "t")
                        {
                            // the pH and TDS probes also report their raw count ("pa", "ta")
                            readings[key + "a"] = count(sensor, now);
                        }
                    }
                }

                result.Add(readings);
            }

            return result;
        }

        /// <summary>
        /// The devices JSON of every module with devices on a controller, or null for an unknown one.
        /// </summary>
        public JsonArray States(string deviceId)
        {
            var container = ContainerOfDevice(deviceId);
            return container == null ? null : new JsonArray(Modules(container).Where(m => m["Devices"].AsArray().Count > 0)
                .Select(m => (JsonNode)ModuleStates(container, m)).ToArray());
        }

        /// <summary>
        /// One module's device states: -2 forced off, -1 automatically off, 1 automatically on, 2 forced
        /// on. A device switched from the app keeps its forced state until switched back to auto;
        /// otherwise its running manual tasks, schedules, timers and sensor triggers decide.
        /// </summary>
        public JsonObject ModuleStates(JsonObject container, JsonObject module, DateTime? at = null)
        {
            var now = at ?? DateTime.UtcNow;
            var states = new JsonObject { ["id"] = Str(container, "DeviceId"), ["sn"] = Str(module, "SerialNumber"), ["ts"] = now };
            foreach (var device in module["Devices"].AsArray().Select(d => d.AsObject()))
            {
                var particleDevice = (int?)device["ParticleDevice"] ?? 0;
                if (!_stateKeys.TryGetValue(particleDevice, out var key))
                {
                    continue;
                }

                if (!_overrides.TryGetValue(Str(module, "SerialNumber") + "/" + particleDevice, out var state))
                {
                    var rule = activeRule(container, IdOf(device, "Guid"), now);
                    state = (rule != null ? 1 : -1, (int?)rule?["Throttle"]);
                }

                states[key] = state.State;
                if (state.Throttle.HasValue && key != "ch" && key != "p")
                {
                    states[key + "t"] = state.Throttle;
                }
            }

            return states;
        }

        private JsonObject activeRule(JsonObject container, Guid deviceId, DateTime utcNow)
        {
            var local = utcNow.AddHours((double)Dec(container, "TimeZoneOffset"));
            bool controls(JsonNode rule) => (bool?)rule["IsActive"] != false && (IdOf(rule, "DeviceId") == deviceId ||
                (rule["AdditionalDeviceIds"] as JsonArray)?.Any(d => Guid.TryParse((string)d, out var g) && g == deviceId) == true);

            foreach (var task in container["ManualTasks"].AsArray().Where(controls))
            {
                if (_runningTasks.TryGetValue(Str(container, "DeviceId") + "/" + (int)task["DatabaseId"], out var end) && end > utcNow)
                {
                    return task.AsObject();
                }
            }

            foreach (var schedule in container["Schedules"].AsArray().Where(controls))
            {
                var days = (int?)schedule["DaysOfWeek"] ?? 0;
                var today = 1 << (((int)local.DayOfWeek + 6) % 7);
                if ((days == 0 || (days & today) != 0) && inWindow(local.TimeOfDay, TimeOf(schedule, "StartTime"), TimeOf(schedule, "EndTime")))
                {
                    return schedule.AsObject();
                }
            }

            foreach (var timer in container["Timers"].AsArray().Where(controls))
            {
                var frequency = TimeOf(timer, "Frequency");
                var start = ((DateTimeOffset?)timer["StartTimestamp"])?.UtcDateTime ?? DateTime.MinValue;
                if (frequency > TimeSpan.Zero && utcNow >= start && (utcNow - start).Ticks % frequency.Ticks < TimeOf(timer, "Duration").Ticks)
                {
                    return timer.AsObject();
                }
            }

            foreach (var trigger in container["SensorTriggers"].AsArray().Where(controls))
            {
                var sensor = Part("Sensors", IdOf(trigger, "SensorId"));
                if (sensor == null)
                {
                    continue;
                }

                var reading = Reading(sensor, utcNow);
                var setpoint = Dec(trigger, "SetpointValue");
                if ((int?)trigger["ComparisonType"] == 1 ? reading < setpoint : reading > setpoint)
                {
                    return trigger.AsObject();
                }
            }

            return null;
        }

        public static string StateKey(int particleDevice)
        {
            return _stateKeys.TryGetValue(particleDevice, out var key) ? key : null;
        }

        private static bool inWindow(TimeSpan time, TimeSpan start, TimeSpan end)
        {
            return start <= end ? time >= start && time < end : time >= start || time < end;
        }

        public JsonArray ManualTaskStates(string deviceId)
        {
            var container = ContainerOfDevice(deviceId);
            if (container == null)
            {
                return null;
            }

            var now = DateTime.UtcNow;
            var result = new JsonArray();
            foreach (var running in _runningTasks.Where(t => t.Key.StartsWith(Str(container, "DeviceId") + "/") && t.Value > now))
            {
                result.Add(new JsonObject
                {
                    ["id"] = int.Parse(running.Key.Substring(running.Key.IndexOf('/') + 1), CultureInfo.InvariantCulture),
                    ["d"] = new DateTimeOffset(running.Value).ToUnixTimeSeconds(), ["ts"] = new DateTimeOffset(now).ToUnixTimeSeconds()
                });
            }

            return result;
        }

        /// <summary>
        /// The dosing recipes being dosed now: those of the running manual tasks.
        /// </summary>
        public JsonObject DosingRecipeStates(string deviceId)
        {
            var container = ContainerOfDevice(deviceId);
            if (container == null)
            {
                return null;
            }

            var running = ManualTaskStates(deviceId).Select(s => (int)s["id"]).ToArray();
            var recipeIds = container["ManualTasks"].AsArray().Where(t => running.Contains((int?)t["DatabaseId"] ?? -1)).Select(t => IdOf(t, "DosingRecipeId"));
            var recipes = container["DosingRecipes"].AsArray().Where(r => recipeIds.Contains(IdOf(r, "Id")))
                .Select(r => (JsonNode)new JsonObject { ["id"] = (int?)r["DatabaseId"] ?? 0 });
            return new JsonObject { ["r"] = new JsonArray(recipes.ToArray()), ["ts"] = DateTime.UtcNow };
        }

        /// <summary>
        /// The modules a controller reports as found on its bus: serial number and product type.
        /// </summary>
        public JsonArray NewModules(string deviceId)
        {
            var container = ContainerOfDevice(deviceId);
            return container == null ? null : new JsonArray(container["NewModules"].AsArray()
                .Select(m => (JsonNode)new JsonObject { ["sn"] = Str(m, "sn"), ["t"] = (int?)m["t"] ?? 0 }).ToArray());
        }

        public bool IsRegistered(string serialNumber)
        {
            return Containers.Any(c => Modules(c.AsObject()).Any(m => string.Equals(Str(m, "SerialNumber"), serialNumber, StringComparison.OrdinalIgnoreCase) ||
                m["LinkedModules"].AsArray().Any(l => string.Equals((string)l, serialNumber, StringComparison.OrdinalIgnoreCase))));
        }

        /// <summary>
        /// Carries a controller function call into the controller's state. Answers an error message,
        /// or null; the events the controller would then send are added to pushes.
        /// </summary>
        public string Call(string deviceId, string functionName, string arguments, List<(string Event, JsonArray Args)> pushes)
        {
            var container = ContainerOfDevice(deviceId);
            if (container == null)
            {
                return $"Controller {deviceId} was not found.";
            }

            var args = (arguments ?? "").Split(',');
            JsonObject moduleOf(string serialNumber) => Modules(container).FirstOrDefault(m => string.Equals(Str(m, "SerialNumber"), serialNumber, StringComparison.OrdinalIgnoreCase));
            switch (functionName)
            {
                case "updateConfig":
                    pushes.Add(("configAPILoading", new JsonArray(deviceId)));
                    pushes.Add(("configAPICompleted", new JsonArray(deviceId, true)));
                    return null;
                case "switchDevice":
                {
                    var module = args.Length == 3 ? moduleOf(args[0]) : null;
                    if (module == null || !int.TryParse(args[1], out var particleDevice))
                    {
                        return $"switchDevice: unknown module or device in '{arguments}'.";
                    }

                    var key = args[0] + "/" + particleDevice;
                    if (args[2] == "auto")
                    {
                        _overrides.Remove(key);
                    }
                    else if (bool.TryParse(args[2], out var on))
                    {
                        _overrides[key] = (on ? 2 : -2, null);
                    }
                    else if (int.TryParse(args[2], out var throttle))
                    {
                        _overrides[key] = (throttle > 0 ? 2 : -2, throttle);
                    }
                    else
                    {
                        return $"switchDevice: unknown state '{args[2]}'.";
                    }

                    pushes.Add(("newDeviceStates", new JsonArray(deviceId, ModuleStates(container, module))));
                    return null;
                }
                case "startTask":
                {
                    if (args.Length != 2 || !int.TryParse(args[0], out var taskId) || !int.TryParse(args[1], out var seconds) ||
                        !container["ManualTasks"].AsArray().Any(t => (int?)t["DatabaseId"] == taskId))
                    {
                        return $"startTask: unknown task in '{arguments}'.";
                    }

                    var key = Str(container, "DeviceId") + "/" + taskId;
                    _runningTasks.Remove(key);
                    if (seconds > 0)
                    {
                        _runningTasks[key] = DateTime.UtcNow.AddSeconds(seconds);
                    }

                    foreach (var module in Modules(container).Where(m => m["Devices"].AsArray().Count > 0))
                    {
                        pushes.Add(("newDeviceStates", new JsonArray(deviceId, ModuleStates(container, module))));
                    }

                    return null;
                }
                case "calibrate":
                {
                    var module = args.Length == 4 ? moduleOf(args[0]) : null;
                    var sensor = module?["Sensors"].AsArray().FirstOrDefault(s => ((int?)s["ParticleSensor"]).ToString() == args[1]);
                    if (sensor == null || !decimal.TryParse(args[2], NumberStyles.Number, CultureInfo.InvariantCulture, out var value) ||
                        !int.TryParse(args[3], out var stamp))
                    {
                        return $"calibrate: unknown module or sensor in '{arguments}'.";
                    }

                    sensor["Value"] = value;
                    sensor["CalibrationValue"] = value;
                    _calibrationStamps[args[0]] = stamp;
                    return null;
                }
                default:
                    return $"Unknown function '{functionName}'.";
            }
        }

        #endregion

        #region History drawn from the readings

        public IEnumerable<(DateTime At, decimal Value)> Samples(JsonObject sensor, DateTime from, DateTime to, TimeSpan step)
        {
            for (var at = from; at <= to; at += step)
            {
                yield return (at, Reading(sensor, at));
            }
        }

        /// <summary>
        /// A day's statistics of a sensor, split into the container's day and night.
        /// </summary>
        public JsonObject DayStatistics(JsonObject container, JsonObject sensor, DateTime date)
        {
            var samples = Samples(sensor, date, date.AddDays(1).AddMinutes(-15), TimeSpan.FromMinutes(15)).ToArray();
            var day = samples.Where(s => IsDay(container, s.At.TimeOfDay)).Select(s => s.Value).DefaultIfEmpty(Dec(sensor, "Value")).ToArray();
            var night = samples.Where(s => !IsDay(container, s.At.TimeOfDay)).Select(s => s.Value).DefaultIfEmpty(Dec(sensor, "Value")).ToArray();
            return new JsonObject
            {
                ["SensorId"] = Str(sensor, "Guid"), ["SensorName"] = Str(sensor, "Name"), ["ParticleSensor"] = (int?)sensor["ParticleSensor"],
                ["DayMin"] = day.Min(), ["DayAvg"] = Math.Round(day.Average(), 2), ["DayMax"] = day.Max(),
                ["NightMin"] = night.Min(), ["NightAvg"] = Math.Round(night.Average(), 2), ["NightMax"] = night.Max()
            };
        }

        public static bool IsDay(JsonObject container, TimeSpan time)
        {
            return inWindow(time, TimeOf(container, "DayStartTime"), TimeOf(container, "DayEndTime"));
        }

        #endregion

        #region JSON helpers

        public static string Str(JsonNode node, string key)
        {
            return node?[key] is JsonValue value && value.TryGetValue<string>(out var s) ? s : node?[key]?.ToString();
        }

        public static Guid IdOf(JsonNode node, string key)
        {
            return Guid.TryParse(Str(node, key), out var id) ? id : Guid.Empty;
        }

        public static decimal Dec(JsonNode node, string key)
        {
            return decimal.TryParse(Str(node, key), NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : 0;
        }

        public static TimeSpan TimeOf(JsonNode node, string key)
        {
            return TimeSpan.TryParse(Str(node, key), CultureInfo.InvariantCulture, out var value) ? value : TimeSpan.Zero;
        }

        private static Dictionary<int, string> buildKeys(string pairs, params (int First, string Prefix, int Count)[] ranges)
        {
            var keys = pairs.Split(',').Select(p => p.Split(' ')).ToDictionary(p => int.Parse(p[0], CultureInfo.InvariantCulture), p => p[1]);
            foreach (var (first, prefix, count) in ranges)
            {
                // a prefix ending in a number continues from it: "a9" names a9, a10, ...
                var letters = prefix.TrimEnd("0123456789".ToCharArray());
                var start = prefix.Length > letters.Length ? int.Parse(prefix.Substring(letters.Length), CultureInfo.InvariantCulture) : 1;
                for (var i = 0; i < count; i++)
                {
                    keys[first + i] = letters + (start + i);
                }
            }

            return keys;
        }

        #endregion
    }
}
