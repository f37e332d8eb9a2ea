/*
 * Shapes a blueprint into a response made of dated stages, cultivars with plant counts and
 * weights, and setpoint values, and recomputes totals and progress on every read. Generate copies
 * identity, state, room and timestamps from a Blueprint. When the blueprint has a start time,
 * Generate turns each Environment setpoint into a stage dated from that start. Without a start
 * time it fills in a fixed four-stage schedule around the current time, plus one cultivar.
 * GenerateStub builds a made-up blueprint whose stage boundaries are shifted at random. Progress
 * values are measured against DateTime.UtcNow, so they can differ between two reads of the same
 * object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elnorex.Models.Operational;

namespace Elnorex.Models.Api.v2
{
    public class BlueprintResponse
    {
        /// <summary>
        /// Creating all three lists here lets the computed totals and Generate's Cultivars.Add run
        /// without null checks. Generate later replaces Stages but keeps this Cultivars list.
        /// </summary>
        public BlueprintResponse()
        {
            Stages = new List<BlueprintStagesResponse>();
            Cultivars = new List<BlueprintCultivarResponse>();
            Setpoints = new List<BlueprintSetpointData>();
        }

        public Guid? RoomId { get; set; }
        public string RoomName { get; set; }
        public string DeviceId { get; set; }
        public Guid Id { get; set; }
        public string Name { get; set; }
        public int State { get; set; }
        public int Rating { get; set; }

        public int PlantCount
        {
            get
            {
                // Sums Count over every cultivar and gives 0 when the list is null or empty. For
                // example, cultivars with counts 400 and 600 give 1000.
                return Cultivars != null && Cultivars.Count() > 0 ? Cultivars.Sum(x => x.Count) : 0;
            }
        }

        public int CultivarCount
        {
            get
            {
                // Counts list entries, not distinct names, so two entries for the same cultivar
                // count twice.
                return Cultivars != null && Cultivars.Count() > 0 ? Cultivars.Count() : 0;
            }
        }

        public DateTime? StartDateTime { get; set; }
        public DateTime? EndDateTime { get; set; }

        public int DaysToHarvest
        {
            get
            {
                // The cast truncates toward zero: 2.9 days left gives 2, and half a day past the
                // end gives 0 rather than -1. The value -1 only appears when there are no stages
                // or no end date.
                return Stages.Any() && EndDateTime.HasValue ? (int)EndDateTime.Value.Subtract(DateTime.UtcNow).TotalDays : -1;
            }
        }

        public int TotalDays { get; set; }
        public int TotalSetpoints { get; set; }

        /// <summary>
        /// Needs at least one stage and both dates, and otherwise reads 0. Before the start it is 0
        /// and after the end it is 100. In between it is the PercentComplete extension's result
        /// rounded to two decimal places.
        /// </summary>
        public decimal PercentComplete
        {
            get
            {
                if (Stages.Any() && EndDateTime.HasValue && StartDateTime.HasValue)
                {
                    var nowUtc = DateTime.UtcNow;
                    if (nowUtc < StartDateTime)
                    {
                        return 0;
                    }

                    if (nowUtc > EndDateTime)
                    {
                        return 100;
                    }

                    return Math.Round(nowUtc.PercentComplete(StartDateTime.Value, EndDateTime.Value), 2);
                }

                return 0;
            }
        }

        public decimal Area { get; set; }

        public decimal TotalDryWeight
        {
            get
            {
                // Gives 0 when there are no cultivars, and otherwise sums each cultivar's
                // DryWeight.
                return Cultivars != null && Cultivars.Count > 0 ? Cultivars.Sum(x => x.DryWeight) : 0.0M;
            }
        }

        public decimal TotalWetWeight
        {
            get
            {
                // Same rule as TotalDryWeight, applied to WetWeight.
                return Cultivars != null && Cultivars.Count > 0 ? Cultivars.Sum(x => x.WetWeight) : 0.0M;
            }
        }

        public bool UsesDayTemp { get; set; }
        public bool UsesNightTemp { get; set; }
        public bool UsesDayHumidity { get; set; }
        public bool UsesNightHumidity { get; set; }
        public bool UsesDayVpd { get; set; }
        public bool UsesNightVpd { get; set; }
        public bool UsesCO2 { get; set; }

        public List<BlueprintStagesResponse> Stages { get; set; }
        public List<BlueprintCultivarResponse> Cultivars { get; set; }
        public List<BlueprintSetpointData> Setpoints { get; set; }

        /// <summary>
        /// Stages come from the blueprint's setpoints only when StartTimestamp is set. Otherwise
        /// the fallback schedule is used and StartDateTime stays null, so PercentComplete reads 0
        /// for that response.
        /// </summary>
        public static BlueprintResponse Generate(Blueprint blueprint)
        {
            // State passes through a byte cast, so the stored int is that byte's value, from 0 to
            // 255.
            var response = new BlueprintResponse
            {
                Id = blueprint.Guid,
                Name = blueprint.Name,
                Stages = new List<BlueprintStagesResponse>(),
                State = (byte)blueprint.State
            };

            if (blueprint.StartTimestamp.HasValue)
            {
                response.StartDateTime = blueprint.StartTimestamp.Value;
            }

            if (blueprint.EndTimestamp.HasValue)
            {
                response.EndDateTime = blueprint.EndTimestamp.Value;
            }

            if (blueprint.Room != null)
            {
                response.RoomName = blueprint.Room.Name;
                response.RoomId = blueprint.Room.Guid;
            }

            // Only Environment-category setpoints become stages. They are ordered by
            // RelativeEndMinute and named "SetPoint 1", "SetPoint 2" and so on in that order.
            // Their Stage number is left at 0.
            if (blueprint.StartTimestamp.HasValue)
            {
                var index = 1;
                // Relative minutes are offsets from StartTimestamp. For example, offsets 0 and
                // 1440 give a stage covering the first 24 hours.
                foreach (var setpoint in blueprint.SetPoints.Where(x => x.Category == BlueprintCategory.Environment).OrderBy(x => x.RelativeEndMinute))
                {
                    var stage = new BlueprintStagesResponse
                    {
                        Start = blueprint.StartTimestamp.Value.AddMinutes(setpoint.RelativeStartMinute),
                        End = blueprint.StartTimestamp.Value.AddMinutes(setpoint.RelativeEndMinute),
                        Name = $"SetPoint {index}"
                    };

                    response.Stages.Add(stage);
                    index += 1;
                }
            }
            else
            {
                //Lets take the standard stub blueprint and throw it in

                var dayOne = DateTime.UtcNow;

                //Veg:
                var vegetativeStage = new BlueprintStagesResponse
                {
                    Start = dayOne.AddDays(-18),
                    End = dayOne.AddDays(-4),
                    Name = "Vegetative"
                };
                // The fallback stages run from 18 days before now to 31 days after. Each stage
                // starts one minute after the previous one ends, and the current time falls inside
                // Early Flower.
                response.Stages.Add(vegetativeStage);

                //Early Flower
                var earlyFlowerStage = new BlueprintStagesResponse
                {
                    Start = dayOne.AddDays(-4).AddMinutes(1),
                    End = dayOne.AddDays(3),
                    Name = "Early Flower"
                };
                response.Stages.Add(earlyFlowerStage);

                //Mid Flower
                var midFlowerStage = new BlueprintStagesResponse
                {
                    Start = dayOne.AddDays(3).AddMinutes(1),
                    End = dayOne.AddDays(10),
                    Name = "Mid Flower"
                };
                response.Stages.Add(midFlowerStage);

                //Late Flower
                var lateFlowerStage = new BlueprintStagesResponse
                {
                    Start = dayOne.AddDays(10).AddMinutes(1),
                    End = dayOne.AddDays(31),
                    Name = "Late Flower"
                };
                response.Stages.Add(lateFlowerStage);

                // This cultivar is added only on the fallback path. Because its Count is 1000,
                // PlantCount reads 1000 and CultivarCount reads 1.
                response.Cultivars.Add(new BlueprintCultivarResponse
                {
                    BlueprintGuid = response.Id,
                    Count = 1000,
                    StartCount = 1000,
                    Id = Guid.NewGuid(),
                    Name = "BLUE"
                });
            }

            return response;
        }

        /// <summary>
        /// StartDateTime and EndDateTime are fixed at 18 days before and 31 days after now. The
        /// stage boundaries move with the random offsets, so they need not line up with those two
        /// dates.
        /// </summary>
        public static BlueprintResponse GenerateStub()
        {
            var currentTime = DateTime.UtcNow;

            var response = new BlueprintResponse
            {
                Id = Guid.NewGuid(),
                Name = "Stub Blueprint",
                Stages = new List<BlueprintStagesResponse>(),
                StartDateTime = currentTime.AddDays(-18),
                EndDateTime = currentTime.AddDays(31)
            };

            // The seed is the local clock's millisecond, from 0 to 999, so calls made within the
            // same millisecond draw the same offsets.
            var rand = new Random(DateTime.Now.Millisecond);
            // Random.Next excludes its upper bound, so earlyFlowerDay is between -7 and -2 and
            // midFlowerDay is between 1 and 6.
            var earlyFlowerDay = rand.Next(-7, -1);
            var midFlowerDay = rand.Next(1, 7);

            // For example, with earlyFlowerDay -3 and midFlowerDay 2, Vegetative runs from day -21
            // to -3 and Early Flower from -3 to +5. Mid Flower then runs from +5 to +12 and Late
            // Flower from +12 to +33.
            var vegetativeStage = new BlueprintStagesResponse
            {
                Start = currentTime.AddDays(-18 + earlyFlowerDay),
                End = currentTime.AddDays(earlyFlowerDay),
                Name = "Vegetative"
            };
            response.Stages.Add(vegetativeStage);

            var earlyFlowerStage = new BlueprintStagesResponse
            {
                Start = currentTime.AddDays(earlyFlowerDay).AddMinutes(1),
                End = currentTime.AddDays(midFlowerDay + 3),
                Name = "Early Flower"
            };
            response.Stages.Add(earlyFlowerStage);

            var midFlowerStage = new BlueprintStagesResponse
            {
                Start = currentTime.AddDays(midFlowerDay + 3).AddMinutes(1),
                End = currentTime.AddDays(midFlowerDay + 10),
                Name = "Mid Flower"
            };
            response.Stages.Add(midFlowerStage);

            var lateFlowerStage = new BlueprintStagesResponse
            {
                Start = currentTime.AddDays(midFlowerDay + 10).AddMinutes(1),
                End = currentTime.AddDays(midFlowerDay + 31),
                Name = "Late Flower"
            };
            response.Stages.Add(lateFlowerStage);

            // As on the fallback path, one cultivar of 1000 plants is attached to the new Id.
            response.Cultivars.Add(new BlueprintCultivarResponse
            {
                BlueprintGuid = response.Id,
                Count = 1000,
                StartCount = 1000,
                Id = Guid.NewGuid(),
                Name = "RED"
            });

            return response;
        }
    }

    /// <summary>
    /// Stage is never set by the Generate methods shown here, so it stays 0 unless a caller assigns
    /// it.
    /// </summary>
    public class BlueprintStagesResponse
    {
        public int Stage { get; set; }
        public string Name { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }

        /// <summary>
        /// Unlike the blueprint-level value, this has no preconditions. A stage whose Start and End
        /// were never set holds DateTime.MinValue for both, so it reads 100.
        /// </summary>
        public decimal PercentComplete
        {
            get
            {
                var nowUtc = DateTime.UtcNow;
                if (nowUtc < Start)
                {
                    return 0;
                }

                if (nowUtc > End)
                {
                    return 100;
                }

                return Math.Round(nowUtc.PercentComplete(Start, End), 2);
            }
        }

        public static BlueprintStagesResponse Generate(string name, DateTime start, DateTime end)
        {
            return new BlueprintStagesResponse
            {
                Name = name,
                Start = start,
                End = end
            };
        }
    }

    public class BlueprintCultivarResponse
    {
        public Guid Id { get; set; }
        public Guid BlueprintGuid { get; set; }
        public string Name { get; set; }
        public int StartCount { get; set; }
        public int Count { get; set; }
        public decimal DryWeight { get; set; }
        public decimal WetWeight { get; set; }

        /// <summary>
        /// startCount defaults to 0 when omitted, independent of count.
        /// </summary>
        public static BlueprintCultivarResponse Generate(Guid blueprintId, Guid id, string name, int count, decimal wetWeight, decimal dryWeight, int startCount = 0)
        {
            return new BlueprintCultivarResponse
            {
                BlueprintGuid = blueprintId,
                Id = id,
                Name = name,
                Count = count,
                WetWeight = wetWeight,
                DryWeight = dryWeight,
                StartCount = startCount
            };
        }
    }

    public class BlueprintSetpointData
    {
        /// <summary>
        /// Ordinal defaults to -1 rather than 0.
        /// </summary>
        public BlueprintSetpointData()
        {
            Ordinal = -1;
        }

        public int NumberOfDays { get; set; }
        public string DayRange { get; set; }

        //The GUID of the SetPoint
        public Guid? Id { get; set; }

        //The Label for this stage
        public string Label { get; set; }

        //The Stage this SetPoint is in
        public int Stage { get; set; }

        //The Ordinal of this SetPoint
        public int Ordinal { get; set; }

        //The RampUp for this SetPoint
        public int? RampUpTime { get; set; }

        //The RampUp for this SetPoint in seconds
        public int? RampUpTimeSeconds
        {
            get
            {
                if (RampUpTime == null)
                {
                    return null;
                }

                // RampUpTime is taken as minutes and multiplied by 60, so 5 becomes 300.
                return RampUpTime * 60;
            }
        }

        //The RampDown for this SetPoint
        public int? RampDownTime { get; set; }

        //The RampDown for this SetPoint in seconds
        public int? RampDownTimeSeconds
        {
            get
            {
                if (RampDownTime == null)
                {
                    return null;
                }

                // Same conversion as RampUpTimeSeconds: a RampDownTime of 2 gives 120.
                return RampDownTime * 60;
            }
        }

        public TimeSpan DurationDay
        {
            get
            {
                // Handles a light period that crosses midnight. A start of 18:00 and an end of
                // 06:00 give 24h minus 12h, which is 12h. A start of 06:00 and an end of 18:00
                // give 12h directly. Equal times give zero.
                return EndTime < StartTime ? TimeSpan.FromHours(24) - (StartTime - EndTime) : EndTime - StartTime;
            }
        }

        /// <summary>
        /// Whatever DurationDay leaves of 24 hours, so equal start and end times give 24 hours of
        /// night.
        /// </summary>
        public TimeSpan DurationNight => TimeSpan.FromHours(24) - DurationDay;

        //Start Time represented as TimeSpan
        public TimeSpan StartTime { get; set; }

        //EndTime represented as Timespan
        public TimeSpan EndTime { get; set; }

        //Lights Intensity as a percent
        public byte? Intensity { get; set; }

        public SetpointTransitionType? TransitionType { get; set; }

        public decimal? DayTemp { get; set; }
        public decimal? NightTemp { get; set; }
        public decimal? DayHumidity { get; set; }
        public decimal? NightHumidity { get; set; }
        public decimal? DayCO2 { get; set; }
        public decimal? DayVPD { get; set; }
        public decimal? NightVPD { get; set; }
        public DateTime? ActiveStartTime { get; set; }
        public DateTime? ActiveEndTime { get; set; }

        /// <summary>
        /// Checks only the seven climate values; Intensity, TransitionType and the time fields do
        /// not affect it.
        /// </summary>
        public bool AllSetpointValuesNull
        {
            get
            {
                return !(DayTemp.HasValue ||
                       NightTemp.HasValue ||
                       DayHumidity.HasValue ||
                       NightHumidity.HasValue ||
                       DayCO2.HasValue ||
                       DayVPD.HasValue ||
                       NightVPD.HasValue);
            }
        }
    }
}
