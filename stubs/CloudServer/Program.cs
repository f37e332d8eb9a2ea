/*
 * Stand-in for the cloud service the app talks to: the REST routes CloudApiClient calls, the terms page (/terms), the
 * password-grant login (POST /token), the controllers' own word that they are on Wi-Fi or not (POST
 * /devices/{deviceId}/connection, no token) and, through SignalR.cs, the classic SignalR hubs. It listens on
 * 127.0.0.1 (port 5080 unless --urls says otherwise) and keeps its state in memory, seeded from
 * seed.json beside it (--seed names another file). Every /api route but the password and sign-in
 * code routes takes the bearer token that /token gave.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using SkiaSharp;

namespace Elnorex.CloudServer
{
    public static class Program
    {
        private static readonly JsonSerializerOptions _json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        // ParticleSensor numbers: the environment's and the nutrient solution's sensors (the org dashboard's filters)
        private static readonly int[] _environmentalSensors = { 1, 2, 3, 8, 16, 66 };
        private static readonly int[] _nutrientSensors = { 4, 5, 6, 7, 41, 67 };

        private static readonly string[] _anonymous = { "/api/PasswordResetRequests", "/api/PasswordResets", "/api/security/twofactor/" };

        public static void Main(string[] args)
        {
            Build(args).Run();
        }

        /// <summary>
        /// Builds the server with a fresh state from the seed; the caller starts it.
        /// </summary>
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            if (string.IsNullOrEmpty(builder.Configuration["urls"]))
            {
                builder.WebHost.UseUrls("http://127.0.0.1:5080");
            }

            var store = new Store(builder.Configuration["seed"] ?? Path.Combine(AppContext.BaseDirectory, "seed.json"));
            builder.Services.AddSingleton(store);
            var app = builder.Build();
            var hubs = new SignalR(store);
            app.Use(async (c, next) =>
            {
                var path = c.Request.Path.Value ?? "";
                if (path.StartsWith("/api/", StringComparison.OrdinalIgnoreCase) && !_anonymous.Any(a => path.StartsWith(a, StringComparison.OrdinalIgnoreCase)))
                {
                    var header = c.Request.Headers.Authorization.ToString();
                    lock (store.Gate)
                    {
                        c.Items["user"] = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? store.UserOfToken(header.Substring(7).Trim()) : null;
                    }

                    if (c.Items["user"] == null)
                    {
                        await Message(401, "Authorization has been denied for this request.").ExecuteAsync(c);
                        return;
                    }
                }

                await next();
            });

            mapAccount(app, store);
            mapControllers(app, store, hubs);
            mapReadings(app, store);
            mapRecords(app, store);
            mapJournalAndCameras(app, store);
            hubs.Map(app);
            return app;
        }

        private static void mapAccount(WebApplication app, Store store)
        {
            var failures = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

            app.MapPost("/token", async (HttpContext c) =>
            {
                var form = QueryHelpers.ParseQuery(await text(c));
                if (form["grant_type"] != "password")
                {
                    return Json(new JsonObject { ["error"] = "unsupported_grant_type" }, 400);
                }

                lock (store.Gate)
                {
                    var token = store.Login(form["username"], form["password"]);
                    if (token == null)
                    {
                        return Json(new JsonObject { ["error"] = "invalid_grant", ["error_description"] = "The user name or password is incorrect." }, 400);
                    }

                    var now = DateTime.UtcNow;
                    return Json(new JsonObject
                    {
                        ["access_token"] = token, ["token_type"] = "bearer", ["expires_in"] = 1209599, ["userName"] = Store.Str(store.User(form["username"]), "UserName"),
                        [".issued"] = now.ToString("R", CultureInfo.InvariantCulture), [".expires"] = now.AddSeconds(1209599).ToString("R", CultureInfo.InvariantCulture)
                    });
                }
            });

            // the page the terms of service are read on, before the first login
            app.MapGet("/terms", () => Results.Content("<html><body><h1>Terms of Service</h1><p>Use of the controllers and of this service is subject to these terms. "
                + "Readings and settings are kept for the account they belong to.</p></body></html>", "text/html"));
            app.MapGet("/api/IsAuthorized", () => Json(JsonValue.Create("true")));
            app.MapGet("/api/Customers/Me", (HttpContext c) =>
            {
                lock (store.Gate)
                {
                    // the account has cameras while its Nest account is linked
                    var customer = user(c)["Customer"]?.DeepClone().AsObject();
                    customer?.Add("HasCameras", store.NestLinked);
                    return Json(customer);
                }
            });
            app.MapGet("/api/organizations", (HttpContext c) =>
            {
                lock (store.Gate)
                {
                    var organizationId = Store.IdOf(user(c)["Customer"], "OrganizationId");
                    var all = (bool?)user(c)["Customer"]["IsDomainAdmin"] == true;
                    return Json(new JsonArray(store.Organizations.Where(o => all || Store.IdOf(o, "Id") == organizationId).Select(o => o.DeepClone()).ToArray()));
                }
            });

            app.MapPost("/api/PasswordResetRequests", async (HttpContext c) =>
            {
                var body = await Body(c);
                lock (store.Gate)
                {
                    if (string.IsNullOrWhiteSpace(Store.Str(body, "Username")))
                    {
                        return Invalid("Username", "The Username field is required.");
                    }

                    // as a mail service does, the answer is the same whether or not the user exists
                    if (store.User(Store.Str(body, "Username")) != null)
                    {
                        store.NewCode(Store.Str(store.User(Store.Str(body, "Username")), "UserName"), "password reset");
                    }

                    return Results.Ok();
                }
            });

            app.MapPost("/api/PasswordResets", async (HttpContext c) =>
            {
                var body = await Body(c);
                lock (store.Gate)
                {
                    foreach (var field in new[] { "Username", "Token", "NewPassword" }.Where(f => string.IsNullOrWhiteSpace(Store.Str(body, f))))
                    {
                        return Invalid(field, $"The {field} field is required.");
                    }

                    var target = store.User(Store.Str(body, "Username"));
                    if (target == null || !store.UseCode(Store.Str(target, "UserName"), "password reset", Store.Str(body, "Token")))
                    {
                        return Invalid("Token", "The reset code is invalid or has expired.");
                    }

                    target["Password"] = Store.Str(body, "NewPassword");
                    return Results.Ok();
                }
            });

            app.MapPost("/api/AccountDeleteRequests", (HttpContext c) =>
            {
                lock (store.Gate)
                {
                    var userName = Store.Str(user(c), "UserName");
                    store.AccountDeleteRequests.Add(new JsonObject { ["UserName"] = userName, ["RequestTimestamp"] = DateTime.UtcNow });
                    Console.WriteLine($"cloud stand-in: account delete requested by {userName}");
                    return Results.Ok();
                }
            });

            app.MapPost("/api/security/twofactor/providers", async (HttpContext c) =>
            {
                var body = await Body(c);
                lock (store.Gate)
                {
                    var customer = store.User(Store.Str(body, "UserName"))?["Customer"];
                    var options = new JsonArray();
                    if (!string.IsNullOrEmpty(Store.Str(customer, "PhoneNumber")))
                    {
                        var phone = Store.Str(customer, "PhoneNumber");
                        options.Add(new JsonObject { ["Name"] = "Phone Number", ["Context"] = "***" + phone.Substring(Math.Max(0, phone.Length - 4)), ["Provider"] = "PhoneCode" });
                    }

                    if (customer != null)
                    {
                        var email = Store.Str(customer, "EmailAddress");
                        options.Add(new JsonObject { ["Name"] = "E-mail Address", ["Context"] = email[0] + "***" + email.Substring(email.IndexOf('@') - 1), ["Provider"] = "EmailCode" });
                    }

                    return Json(new JsonObject { ["Options"] = options });
                }
            });

            app.MapPost("/api/security/twofactor/send", async (HttpContext c) =>
            {
                var body = await Body(c);
                lock (store.Gate)
                {
                    var target = store.User(Store.Str(body, "UserName"));
                    if (target == null)
                    {
                        return Invalid("UserName", "The user was not found.");
                    }

                    store.NewCode(Store.Str(target, "UserName"), "sign-in " + Store.Str(body, "Provider"));
                    return Results.Ok();
                }
            });

            app.MapPut("/api/security/twofactor/verify", async (HttpContext c) =>
            {
                var body = await Body(c);
                lock (store.Gate)
                {
                    var userName = Store.Str(store.User(Store.Str(body, "UserName")), "UserName") ?? "";
                    if (failures.GetValueOrDefault(userName) >= 5)
                    {
                        return Message(401, "The account is locked out.");
                    }

                    if (!store.UseCode(userName, "sign-in " + Store.Str(body, "Provider"), Store.Str(body, "Code")))
                    {
                        failures[userName] = failures.GetValueOrDefault(userName) + 1;
                        return Invalid("Code", "The code is invalid.");
                    }

                    failures.Remove(userName);
                    return Json(new JsonObject { ["Succeeded"] = true });
                }
            });
        }

        private static void mapControllers(WebApplication app, Store store, SignalR hubs)
        {
            app.MapGet("/api/Controllers", (HttpContext c) =>
            {
                lock (store.Gate)
                {
                    return Json(new JsonArray(store.ContainersOf(user(c)).Select(container => (JsonNode)Store.ControllerOf(container, user(c))).ToArray()));
                }
            });

            app.MapGet("/api/Containers/{id:guid}", (Guid id) => withContainer(store, id, Store.Out));
            app.MapGet("/api/Containers/{id:guid}/FirmwareOptions", (Guid id) => withContainer(store, id, c => c["FirmwareOptions"].DeepClone()));
            app.MapDelete("/api/Containers/{id:guid}", (Guid id) => withContainer(store, id, c =>
            {
                store.Containers.Remove(c);
                return null;
            }));
            app.MapPut("/api/ContainerSettings/{id:guid}", async (Guid id, HttpContext c) =>
            {
                var body = await Body(c);
                // lists are not settings, and these settings have a value in every container
                foreach (var key in Store.ContainerLists.Append("FirmwareOptions").Concat(new[] { "LedBrightness", "LedDayNightOption", "TimeZoneObservesDaylightSaving" }
                    .Where(k => body[k] == null)))
                {
                    body.Remove(key);
                }

                if (body.ContainsKey("Name") && string.IsNullOrWhiteSpace(Store.Str(body, "Name")))
                {
                    return Invalid("Name", "The Name field is required.");
                }

                return withContainer(store, id, container =>
                {
                    Store.Merge(container, body);
                    return null;
                });
            });

            app.MapPut("/api/ControllerFirmware/{deviceId}", async (string deviceId, HttpContext c) =>
            {
                var body = await Body(c);
                lock (store.Gate)
                {
                    var container = store.ContainerOfDevice(deviceId);
                    // "latest" asks for the newest version the controller's firmware options name
                    var requested = Store.Str(body, "FirmwareVersion");
                    if (container != null && requested == "latest")
                    {
                        requested = Store.Str(container["FirmwareOptions"], "LatestFirmwareVersion") ?? Store.Str(container, "FirmwareVersion");
                    }

                    if (container == null || !int.TryParse(requested, out var version))
                    {
                        return container == null ? Message(404, "The controller was not found.") : Invalid("FirmwareVersion", "The firmware version is not a number.");
                    }

                    container["FirmwareVersion"] = version;
                    foreach (var metadata in container["ControllerMetadata"].AsArray().Where(m => Store.Str(m, "ControllerDeviceId") == deviceId))
                    {
                        metadata["FirmwareVersion"] = version;
                        metadata["HasLatestFirmwareVersion"] = true;
                    }

                    container["FirmwareOptions"]["HasLatestFirmwareVersion"] = true;
                    container["FirmwareOptions"]["RequiresFirmwareUpdate"] = false;
                }

                hubs.Broadcast("firmwareUpdateStatus", new JsonArray(deviceId, "started"));
                hubs.Broadcast("firmwareUpdateStatus", new JsonArray(deviceId, "success"));
                return Results.Ok();
            });

            // a controller on Wi-Fi connects to the cloud (online=true); one that left its network is lost to it (online=false)
            app.MapPost("/devices/{deviceId}/connection", (string deviceId, bool online) =>
            {
                lock (store.Gate)
                {
                    if (online)
                    {
                        store.Online.Add(deviceId);
                    }
                    else
                    {
                        store.Online.Remove(deviceId);
                    }

                    return Results.Ok();
                }
            });

            app.MapGet("/api/ControllerStatuses", (string deviceId) =>
            {
                lock (store.Gate)
                {
                    var container = store.ContainerOfDevice(deviceId);
                    var inventory = store.Inventories.FirstOrDefault(i => string.Equals(Store.Str(i, "SerialNumber"), deviceId, StringComparison.OrdinalIgnoreCase));
                    if (container == null && inventory == null)
                    {
                        return Message(404, "The controller was not found.");
                    }

                    var online = store.Online.Contains(deviceId);
                    return Json(new JsonObject
                    {
                        ["id"] = deviceId, ["name"] = Store.Str(container, "Name") ?? Store.Str(inventory["Product"], "Name"), ["connected"] = online, ["online"] = online,
                        ["last_heard"] = DateTime.UtcNow, ["status"] = "normal", ["firmware_version"] = (int?)(container ?? inventory)["FirmwareVersion"],
                        ["functions"] = new JsonArray("updateConfig", "switchDevice", "startTask", "calibrate"),
                        ["desired_product_type"] = (int?)(container?["ProductType"] ?? inventory["Module"]["ProductType"]),
                        ["requires_room_to_register"] = (bool?)inventory?["RequiresRoomToRegister"] ?? false,
                        ["default_controller_name"] = Store.Str(inventory?["Product"], "Name")
                    });
                }
            });

            app.MapPost("/api/ControllerFunctionCalls", (string deviceId, string functionName, string arguments) =>
            {
                var pushes = new List<(string Event, JsonArray Args)>();
                string error;
                lock (store.Gate)
                {
                    error = store.Call(deviceId, functionName, arguments, pushes);
                }

                if (error != null)
                {
                    return Message(400, error);
                }

                pushes.ForEach(p => hubs.Broadcast(p.Event, p.Args));
                return Json(new JsonObject { ["id"] = deviceId, ["connected"] = true, ["return_value"] = 1 });
            });

            app.MapPost("/api/ControllerFunctionCalls/Calibrate", (Guid sensorId, decimal value) =>
            {
                lock (store.Gate)
                {
                    var sensor = store.Part("Sensors", sensorId);
                    if (sensor == null)
                    {
                        return Message(404, "The sensor was not found.");
                    }

                    // each calibration step brings the reading to the reference the user read off
                    sensor["Value"] = value;
                    sensor["CalibrationValue"] = value;
                    return Json(new JsonObject { ["return_value"] = 1 });
                }
            });

            app.MapGet("/api/rooms/equipment", (HttpContext c) =>
            {
                lock (store.Gate)
                {
                    return Json(new JsonArray(store.ContainersOf(user(c)).Select(r => (JsonNode)new JsonObject
                        { ["Id"] = Store.Str(r, "Guid"), ["Name"] = Store.Str(r, "Name"), ["IsRoom"] = (bool?)r["IsRoom"] ?? false }).ToArray()));
                }
            });

            app.MapGet("/api/ProductInventories", (string serialNumber) =>
            {
                lock (store.Gate)
                {
                    var inventory = store.Inventories.FirstOrDefault(i => (serialNumber ?? "").Contains(Store.Str(i, "SerialNumber"), StringComparison.OrdinalIgnoreCase));
                    return inventory == null ? Message(404, "The serial number was not found.") : Json(inventory.DeepClone());
                }
            });

            app.MapPost("/api/ProductRegistrations", async (HttpContext c) =>
            {
                var body = await Body(c);
                lock (store.Gate)
                {
                    var error = string.IsNullOrWhiteSpace(Store.Str(body, "Name")) ? ("Name", "The Name field is required.") : store.Register(body, user(c));
                    return error == null ? Results.Ok() : Invalid(error.Value.Key, error.Value.Message);
                }
            });
        }

        private static void mapReadings(WebApplication app, Store store)
        {
            app.MapGet("/api/ChartDataPoints", (HttpContext c, Guid? sensorId, Guid? controllerId, int duration) =>
            {
                lock (store.Gate)
                {
                    var sensors = store.Parts("Sensors").Where(p => Store.IdOf(p.Item, "Guid") == sensorId || Store.IdOf(p.Container, "Guid") == controllerId).Select(p => p.Item);
                    var now = DateTime.UtcNow;
                    var step = TimeSpan.FromMinutes(Math.Max(1, duration / 60.0));
                    return Json(new JsonArray(sensors.SelectMany(s => store.Samples(s, now.AddMinutes(-duration), now, step)
                        .Select(p => (JsonNode)new JsonObject { ["SensorId"] = Store.Str(s, "Guid"), ["Value"] = Store.InUnits(s, p.Value, asked(c)).Value, ["Timestamp"] = p.At }))
                        .ToArray()));
                }
            });

            app.MapGet("/api/SensorReadingSummaries", (HttpContext c, Guid moduleId) =>
            {
                lock (store.Gate)
                {
                    var module = store.Module(moduleId, out _);
                    if (module == null)
                    {
                        return Message(404, "The module was not found.");
                    }

                    var now = DateTime.UtcNow;
                    return Json(new JsonArray(module["Sensors"].AsArray().Select(s =>
                    {
                        var values = store.Samples(s.AsObject(), now.AddDays(-1), now, TimeSpan.FromMinutes(15)).Select(p => Store.InUnits(s.AsObject(), p.Value, asked(c))).ToArray();
                        return (JsonNode)new JsonObject
                        {
                            ["SensorId"] = Store.Str(s, "Guid"), ["Name"] = Store.Str(s, "Name"), ["ParticleSensor"] = (int?)s["ParticleSensor"],
                            ["UnitOfMeasure"] = values[0].Unit, ["DataPointMetric"] = s["CalibrationDataPointMetric"]?.DeepClone(),
                            ["MinValue"] = values.Min(v => v.Value), ["MaxValue"] = values.Max(v => v.Value)
                        };
                    }).ToArray()));
                }
            });

            app.MapGet("/api/OrgDashboardReadings", (HttpContext c) =>
            {
                // the readings in the units asked for, of the sensor types asked for, grouped by module or by sensor type
                var filter = c.Request.Query["sensorTypeFilter"].ToString();
                var shown = filter.Contains("Environment", StringComparison.OrdinalIgnoreCase) ? _environmentalSensors
                    : filter.Contains("Nutrients", StringComparison.OrdinalIgnoreCase) ? _nutrientSensors : null;
                var byType = bool.TryParse(c.Request.Query["groupByType"], out var groupByType) && groupByType;
                lock (store.Gate)
                {
                    var now = DateTime.UtcNow;
                    return Json(new JsonArray(store.ContainersOf(user(c)).Select(container =>
                    {
                        var readings = Store.Modules(container).SelectMany(m => m["Sensors"].AsArray()
                            .Where(s => shown == null || shown.Contains((int?)s["ParticleSensor"] ?? 0)).Select(s =>
                        {
                            var reading = Store.InUnits(s.AsObject(), store.Reading(s.AsObject(), now), asked(c));
                            return (JsonNode)new JsonObject
                            {
                                ["ModuleId"] = Store.Str(m, "Guid"), ["ModuleName"] = byType ? reading.Type ?? Store.Str(s, "Name") : Store.Str(m, "Name"),
                                ["ModuleSerialNumber"] = Store.Str(m, "SerialNumber"), ["ProductType"] = (int?)m["ProductType"], ["SensorId"] = Store.Str(s, "Guid"),
                                ["SensorName"] = Store.Str(s, "Name"), ["ShortSensorName"] = Store.Str(s, "ShortName") ?? Store.Str(s, "Name"), ["ParticleSensor"] = (int?)s["ParticleSensor"],
                                ["Value"] = reading.Value, ["Suffix"] = reading.Suffix, ["SortId"] = (int?)s["SortId"] ?? 0, ["Timestamp"] = now,
                                // a float reads FULL or LOW, as the app names it
                                ["FormattedValue"] = reading.Unit?.ToString() == "HighLow" ? (reading.Value != 0 ? "FULL" : "LOW") : reading.Value.ToString("0.#", CultureInfo.InvariantCulture)
                            };
                        }));
                        var states = Store.Modules(container).Select(m => (Module: m, States: store.ModuleStates(container, m, now)))
                            .SelectMany(m => m.Module["Devices"].AsArray().Select(d =>
                            {
                                var key = Store.StateKey((int?)d["ParticleDevice"] ?? 0);
                                var state = key == null ? null : (int?)m.States[key];
                                return (JsonNode)new JsonObject
                                {
                                    ["DeviceId"] = Store.Str(d, "Guid"), ["DeviceName"] = Store.Str(d, "Name"), ["ParticleDevice"] = (int?)d["ParticleDevice"],
                                    ["IsManual"] = state is 2 or -2, ["State"] = state > 0, ["SortId"] = (int?)d["SortId"] ?? 0, ["Timestamp"] = now
                                };
                            }));
                        return (JsonNode)new JsonObject
                        {
                            ["ControllerId"] = Store.Str(container, "Guid"), ["ControllerName"] = Store.Str(container, "Name"), ["DeviceId"] = Store.Str(container, "DeviceId"),
                            ["IsController"] = true, ["OrgDashboardReadings"] = new JsonArray(readings.ToArray()), ["OrgDashboardDeviceStates"] = new JsonArray(states.ToArray())
                        };
                    }).ToArray()));
                }
            });

            app.MapPut("/api/Sensors/{id:guid}", (Guid id, HttpContext c) => mergePart(store, c, "Sensors", id, null));
            app.MapPut("/api/Devices/{id:guid}", (Guid id, HttpContext c) => mergePart(store, c, "Devices", id, "Name"));
        }

        private static void mapRecords(WebApplication app, Store store)
        {
            foreach (var family in Store.Families)
            {
                app.MapPost("/api/" + family.Route, async (HttpContext c) =>
                {
                    var body = await Body(c);
                    lock (store.Gate)
                    {
                        var error = store.Validate(family, body, true);
                        return error != null ? Invalid(error.Value.Key, error.Value.Message) : Json(store.Create(family, body).DeepClone());
                    }
                });

                app.MapPut("/api/" + family.Route + "/{id:guid}", async (Guid id, HttpContext c) =>
                {
                    var body = await Body(c);
                    if (family.List == "JournalNotes")
                    {
                        // an edit of a note changes its text; the app sends an empty container and date beside it
                        body = new JsonObject(Store.Options) { ["Body"] = body["Body"]?.DeepClone() };
                    }

                    lock (store.Gate)
                    {
                        var error = store.Validate(family, body, false);
                        if (error != null)
                        {
                            return Invalid(error.Value.Key, error.Value.Message);
                        }

                        return store.Update(family, id, body) == null ? Message(404, "The record was not found.") : Results.Ok();
                    }
                });

                app.MapDelete("/api/" + family.Route + "/{id:guid}", (Guid id) =>
                {
                    lock (store.Gate)
                    {
                        return store.Delete(family, id) ? Results.Ok() : Message(404, "The record was not found.");
                    }
                });
            }

            app.MapPost("/api/RuleGroupDuplications", async (HttpContext c) =>
            {
                var body = await Body(c);
                lock (store.Gate)
                {
                    var copy = store.DuplicateRuleGroup(Store.IdOf(body, "SourceRuleGroupId"));
                    return copy == null ? Invalid("SourceRuleGroupId", "The rule group was not found.") : Json(copy.DeepClone());
                }
            });

            app.MapPost("/api/SensorTriggerOptions", async (HttpContext c, bool supportsMotorControlPositioning, bool supportsAdaptiveLightDimming) =>
            {
                var body = await Body(c);
                lock (store.Gate)
                {
                    var sensor = store.Part("Sensors", Store.IdOf(body, "SensorId"));
                    var device = store.Part("Devices", Store.IdOf(body, "DeviceId"));
                    var interfaceType = (int?)device?["InterfaceType"] ?? 0;
                    return Json(new JsonObject
                    {
                        // throttled devices (sliders, analog outputs) and positioned motors can follow a sensor proportionally
                        ["ProportionalControl"] = supportsMotorControlPositioning || interfaceType is 3 or 4 or 5 or 8,
                        // light dimming follows a light sensor: LightLevel or Par
                        ["AdaptiveLightDimming"] = supportsAdaptiveLightDimming && (int?)sensor?["ParticleSensor"] is 8 or 48
                    });
                }
            });

            app.MapGet("/api/CropSteering/RuleGroup/{id:guid}", (Guid id) =>
            {
                lock (store.Gate)
                {
                    return Json(new JsonArray(store.Lists("CropSteeringPrograms").SelectMany(l => l).Where(p => Store.IdOf(p, "RuleGroupId") == id).Select(p => p.DeepClone()).ToArray()));
                }
            });

            app.MapPost("/api/CropSteering/Validate", async (HttpContext c) =>
            {
                var error = Store.ValidateCropSteering(await Body(c));
                return error == null ? Results.Ok() : Invalid(error.Value.Key, error.Value.Message);
            });

            app.MapPost("/api/CropSteering/ShotConfiguration", async (HttpContext c) =>
            {
                var body = await Body(c);
                var error = Store.ValidateCropSteering(body);
                if (error != null)
                {
                    return Invalid(error.Value.Key, error.Value.Message);
                }

                // a shot of RampUpShotSize percent takes that many times the seconds of a 1% shot; the
                // ramp-up repeats shots every RampUpShotInterval minutes until the substrate climbs
                // from the dry-back target to the ramp-up target
                var shotSeconds = (int)Math.Round(Store.Dec(body, "RampUpShotSize") * Store.Dec(body, "OnePercentShotSize"));
                var events = Math.Ceiling(Math.Max(0, Store.Dec(body, "RampUpTarget") - Store.Dec(body, "DryBackTarget")) / Store.Dec(body, "RampUpShotSize"));
                return Json(new JsonObject
                {
                    ["RampUpShotSizeSeconds"] = shotSeconds, ["EstimatedIrrigationEvents"] = events,
                    ["EstimatedRampUpWindow"] = Math.Round(events * Store.Dec(body, "RampUpShotInterval") / 60, 2)
                });
            });

            app.MapPut("/api/Modules/{id:guid}", (Guid id, HttpContext c) => mergePart(store, c, "Modules", id, "Name"));
            app.MapDelete("/api/Modules/{id:guid}", (Guid id) => removeModule(store, id));
            app.MapPost("/api/LinkedModules", async (HttpContext c) =>
            {
                var body = await Body(c);
                lock (store.Gate)
                {
                    var module = store.Module(Store.IdOf(body, "LinkedToModuleId"), out _);
                    if (module == null || string.IsNullOrWhiteSpace(Store.Str(body, "SerialNumber")))
                    {
                        return Invalid(module == null ? "LinkedToModuleId" : "SerialNumber", "The module to link was not found.");
                    }

                    module["LinkedModules"].AsArray().Add(Store.Str(body, "SerialNumber"));
                    return Results.Ok();
                }
            });

            app.MapDelete("/api/LinkedModules/{serialNumber}", (string serialNumber) =>
            {
                lock (store.Gate)
                {
                    var links = store.Containers.SelectMany(c => Store.Modules(c.AsObject())).Select(m => m["LinkedModules"].AsArray())
                        .SelectMany(l => l.Where(s => string.Equals((string)s, serialNumber, StringComparison.OrdinalIgnoreCase)).Select(s => (List: l, Node: s))).ToArray();
                    foreach (var link in links)
                    {
                        link.List.Remove(link.Node);
                    }

                    return links.Length > 0 ? Results.Ok() : Message(404, "The linked module was not found.");
                }
            });

            app.MapGet("/api/UnregisteredModules", (string serialNumbers) =>
            {
                lock (store.Gate)
                {
                    return Json(new JsonArray((serialNumbers ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Where(s => !store.IsRegistered(s))
                        .Select(s => (JsonNode)s).ToArray()));
                }
            });

            // a motor control is a module of its own (an array controller: the app lists those as motor controls), made of the devices that open and close it
            app.MapPost("/api/MotorControls", async (HttpContext c) =>
            {
                var body = await Body(c);
                lock (store.Gate)
                {
                    var container = store.Container(Store.IdOf(body, "ControllerId"));
                    if (container == null || string.IsNullOrWhiteSpace(Store.Str(body, "Name")))
                    {
                        return container == null ? Invalid("ControllerId", "The controller was not found.") : Invalid("Name", "The Name field is required.");
                    }

                    var id = Guid.NewGuid().ToString();
                    var motorControl = motorControlOf(body, id);
                    container["Modules"].AsArray().Add(new JsonObject(Store.Options)
                    {
                        ["Guid"] = id, ["Name"] = Store.Str(body, "Name"), ["ProductType"] = 100, ["ContainerGuid"] = Store.Str(container, "Guid"),
                        ["MotorControl"] = motorControl, ["Sensors"] = new JsonArray(), ["Devices"] = new JsonArray(), ["LinkedModules"] = new JsonArray()
                    });
                    return Json(motorControl.DeepClone());
                }
            });

            app.MapPut("/api/MotorControls/{id:guid}", async (Guid id, HttpContext c) =>
            {
                var body = await Body(c);
                lock (store.Gate)
                {
                    var module = store.Module(id, out _);
                    if (module?["MotorControl"] == null)
                    {
                        return Message(404, "The motor control was not found.");
                    }

                    module["Name"] = Store.Str(body, "Name") ?? Store.Str(module, "Name");
                    var motorControl = motorControlOf(body, id.ToString());
                    foreach (var field in new[] { "OpenDeviceId", "OpenDuration", "CloseDeviceId", "CloseDuration" }.Where(body.ContainsKey))
                    {
                        module["MotorControl"][field] = motorControl[field].DeepClone();
                    }

                    return Results.Ok();
                }
            });

            app.MapDelete("/api/MotorControls/{id:guid}", (Guid id) => removeModule(store, id));
        }

        private static void mapJournalAndCameras(WebApplication app, Store store)
        {
            app.MapGet("/api/JournalDataPoints", (Guid controllerId, int startDateId, int endDateId) => withContainer(store, controllerId, container =>
            {
                var days = new JsonArray();
                for (var date = dateOf(startDateId); date <= dateOf(endDateId); date = date.AddDays(1))
                {
                    var day = date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                    days.Add(new JsonObject
                    {
                        ["Date"] = day + "T00:00:00",
                        ["Notes"] = new JsonArray(container["JournalNotes"].AsArray().Where(n => (Store.Str(n, "Date") ?? "").StartsWith(day)).Select(n => n.DeepClone()).ToArray()),
                        ["SensorStatisticses"] = new JsonArray(Store.Modules(container).SelectMany(m => m["Sensors"].AsArray())
                            .Select(s => (JsonNode)store.DayStatistics(container, s.AsObject(), date)).ToArray())
                    });
                }

                return days;
            }));

            app.MapGet("/api/JournalDataPointHourlies", (Guid sensorId, int dateId, string dayNightOption) =>
            {
                lock (store.Gate)
                {
                    var part = store.Parts("Sensors").FirstOrDefault(p => Store.IdOf(p.Item, "Guid") == sensorId);
                    if (part.Item == null)
                    {
                        return Message(404, "The sensor was not found.");
                    }

                    var option = (dayNightOption ?? "").ToLowerInvariant();
                    var hours = new JsonArray();
                    // the hours that have been, by the controller's clock
                    var now = DateTime.UtcNow.AddHours((double)Store.Dec(part.Container, "TimeZoneOffset"));
                    for (var hour = 0; hour < 24 && dateOf(dateId).AddHours(hour) <= now; hour++)
                    {
                        var isDay = Store.IsDay(part.Container, TimeSpan.FromHours(hour));
                        if ((option is "day" or "dayonly" or "1" && !isDay) || (option is "night" or "nightonly" or "2" && isDay))
                        {
                            continue;
                        }

                        var from = dateOf(dateId).AddHours(hour);
                        var values = store.Samples(part.Item, from, from.AddMinutes(45), TimeSpan.FromMinutes(15)).Select(p => p.Value).ToArray();
                        hours.Add(new JsonObject { ["Hour"] = hour, ["Minute"] = 0, ["MinValue"] = values.Min(), ["AvgValue"] = Math.Round(values.Average(), 2), ["MaxValue"] = values.Max() });
                    }

                    return Json(hours);
                }
            });

            app.MapGet("/api/JournalImages", (Guid controllerId, int dateId) => withContainer(store, controllerId, container =>
                new JsonArray(container["JournalImages"].AsArray().Where(i => (Store.Str(i, "Date") ?? "").StartsWith(dateOf(dateId).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)))
                    .Select(i => i.DeepClone()).ToArray())));

            app.MapGet("/api/NestCameras", (HttpContext c) =>
            {
                lock (store.Gate)
                {
                    // each camera's latest still is at its snapshot address; a camera shared publicly shows on its share page
                    var cameras = store.NestCameras.DeepClone().AsArray();
                    foreach (var camera in cameras.Select(n => n.AsObject()))
                    {
                        camera["snapshot_url"] = $"{c.Request.Scheme}://{c.Request.Host}/nest/snapshot/{Uri.EscapeDataString(Store.Str(camera, "device_id"))}";
                        if ((bool?)camera["is_public_share_enabled"] == true)
                        {
                            camera["public_share_url"] = $"{c.Request.Scheme}://{c.Request.Host}/nest/live/{Uri.EscapeDataString(Store.Str(camera, "device_id"))}";
                        }
                    }

                    return store.NestLinked
                        ? Json(new JsonObject { ["IsSuccess"] = true, ["Cameras"] = cameras })
                        : Message(404, "No Nest account is linked.");
                }
            });

            // a camera's still, taken when asked: a small picture in the camera's colour, its top row the time it was taken
            app.MapGet("/nest/snapshot/{deviceId}", (string deviceId) =>
            {
                if (!store.NestCameras.Any(n => Store.Str(n, "device_id") == deviceId))
                {
                    return Results.NotFound();
                }

                // Each request draws a new 16 by 9 PNG, filled with one colour taken from the hash
                // of the device id, with a top row of grey shades taken from the clock ticks. A
                // Nest camera's snapshot is a photo taken by the camera, so this route never gives
                // a real picture. In .NET, string.GetHashCode differs from one process to the
                // next, so a camera keeps the same colour only within one run of the server.
                var ticks = DateTime.UtcNow.Ticks;
                using (var bitmap = new SKBitmap(16, 9))
                {
                    bitmap.Erase(new SKColor((uint)deviceId.GetHashCode() | 0xff000000));
                    for (var x = 0; x < 16; x++)
                    {
                        var shade = (byte)((ticks >> (x * 4) & 0xf) * 17);
                        bitmap.SetPixel(x, 0, new SKColor(shade, shade, shade));
                    }

                    using (var png = bitmap.Encode(SKEncodedImageFormat.Png, 100))
                    {
                        return Results.Bytes(png.ToArray(), "image/png");
                    }
                }
            });

            // a camera's public share page, embedded: the camera's name over its latest still
            app.MapGet("/nest/embedded/live/{deviceId}", (string deviceId) => store.NestCameras.FirstOrDefault(n => Store.Str(n, "device_id") == deviceId) is JsonNode camera
                ? Results.Content($"<html><body><h1>{Store.Str(camera, "name")}</h1><img src=\"/nest/snapshot/{Uri.EscapeDataString(deviceId)}\" /></body></html>", "text/html")
                : Results.NotFound());

            app.MapGet("/api/NestAuthorizationUrl", (HttpContext c) =>
            {
                lock (store.Gate)
                {
                    // the PIN the Nest authorization page would show is written to the console
                    var pin = store.NewCode(Store.Str(user(c), "UserName"), "Nest authorization PIN");
                    // The address returned leads to this server's own /nest/authorize page, which
                    // only prints the PIN it is given. With Nest, the user signs in and grants
                    // access on Nest's own page, and that page then shows the PIN. Here no sign-in
                    // or grant takes place: the PIN comes from store.NewCode, and POST
                    // /api/NestAuthorizationCodes accepts it through store.UseCode.
                    return Json(JsonValue.Create($"{c.Request.Scheme}://{c.Request.Host}/nest/authorize?pin={pin}"));
                }
            });

            // the page the user grants access on; it shows the PIN to enter in the app
            app.MapGet("/nest/authorize", (string pin) => Results.Text($"Access to your Nest cameras is granted. Enter this PIN in the app: {pin}"));

            app.MapPost("/api/NestAuthorizationCodes", (HttpContext c, string authorizationCode) =>
            {
                lock (store.Gate)
                {
                    if (!store.UseCode(Store.Str(user(c), "UserName"), "Nest authorization PIN", authorizationCode))
                    {
                        return Invalid("authorizationCode", "The PIN is not valid.");
                    }

                    store.NestLinked = true;
                    return Results.Ok();
                }
            });

            app.MapDelete("/api/NestAccessTokens", () =>
            {
                lock (store.Gate)
                {
                    store.NestLinked = false;
                    return Results.Ok();
                }
            });
        }

        #region Helpers

        public static IResult Json(JsonNode node, int statusCode = 200)
        {
            return Results.Text(node?.ToJsonString(_json) ?? "null", "application/json", statusCode: statusCode);
        }

        public static IResult Message(int statusCode, string message)
        {
            return Json(new JsonObject { ["Message"] = message }, statusCode);
        }

        /// <summary>
        /// The validation answer of the service, which the app turns into a ModelStateException.
        /// </summary>
        public static IResult Invalid(string key, string message)
        {
            return Json(new JsonObject { ["Message"] = "The request is invalid.", ["ModelState"] = new JsonObject { [key] = new JsonArray(message) } }, 400);
        }

        public static async Task<JsonObject> Body(HttpContext c)
        {
            var json = await text(c);
            return string.IsNullOrWhiteSpace(json) ? new JsonObject(Store.Options) : JsonNode.Parse(json, Store.Options) as JsonObject ?? new JsonObject(Store.Options);
        }

        private static async Task<string> text(HttpContext c)
        {
            using (var reader = new StreamReader(c.Request.Body))
            {
                return await reader.ReadToEndAsync();
            }
        }

        /// <summary>
        /// The units the request asks for, by query name (tempUnitOfMeasure, tdsUnitOfMeasure, ...).
        /// </summary>
        private static Func<string, string> asked(HttpContext c)
        {
            return name => c.Request.Query[name].ToString();
        }

        private static JsonObject user(HttpContext c)
        {
            return (JsonObject)c.Items["user"];
        }

        private static IResult withContainer(Store store, Guid id, Func<JsonObject, JsonNode> answer)
        {
            lock (store.Gate)
            {
                var container = store.Container(id);
                if (container == null)
                {
                    return Message(404, "The controller was not found.");
                }

                var result = answer(container);
                return result == null ? Results.Ok() : Json(result);
            }
        }

        private static async Task<IResult> mergePart(Store store, HttpContext c, string kind, Guid id, string requiredField)
        {
            var body = await Body(c);
            foreach (var key in new[] { "Sensors", "Devices", "Alerts", "MotorControl", "ContainerGuid", "ModuleId" }.Append(body["SortId"] == null ? "SortId" : null))
            {
                body.Remove(key ?? "");
            }

            if (requiredField != null && body.ContainsKey(requiredField) && string.IsNullOrWhiteSpace(Store.Str(body, requiredField)))
            {
                return Invalid(requiredField, $"The {requiredField} field is required.");
            }

            lock (store.Gate)
            {
                var part = kind == "Modules" ? store.Module(id, out _) : store.Part(kind, id);
                if (part == null)
                {
                    return Message(404, "The record was not found.");
                }

                Store.Merge(part, body);
                return Results.Ok();
            }
        }

        private static IResult removeModule(Store store, Guid id)
        {
            lock (store.Gate)
            {
                var module = store.Module(id, out var container);
                return module != null && container["Modules"].AsArray().Remove(module) ? Results.Ok() : Message(404, "The module was not found.");
            }
        }

        private static JsonObject motorControlOf(JsonObject body, string moduleId)
        {
            return new JsonObject
            {
                ["ModuleId"] = moduleId, ["OpenDeviceId"] = Store.IdOf(body, "OpenDeviceId").ToString(), ["OpenDuration"] = Store.TimeOf(body, "OpenDuration").ToString(),
                ["CloseDeviceId"] = Store.IdOf(body, "CloseDeviceId").ToString(), ["CloseDuration"] = Store.TimeOf(body, "CloseDuration").ToString()
            };
        }

        /// <summary>
        /// The app's date ids are yyyyMMdd numbers.
        /// </summary>
        private static DateTime dateOf(int dateId)
        {
            return DateTime.TryParseExact(dateId.ToString(CultureInfo.InvariantCulture), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? date : DateTime.Today;
        }

        #endregion
    }
}
