/*
 * Turns entity change records into timeline entries stating who changed which field, and from what
 * value to what. Both factories return null when the old and new values compare equal, so callers
 * get entries only for changes and must skip nulls. The crop-steering variant also drops fields
 * missing from CropSteeringProgramMetadata.DisplayNameToFieldNameMapper. For fields it keeps, it
 * shows the mapped name instead of the raw field name.
 */
using Newtonsoft.Json;
using System;

namespace Elnorex.Models.Api.v2
{
    public class TimelineSeries
    {
        public DateTime Timestamp { get; set; }
        public string Label { get; set; }
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public string Content { get; set; }
        public TimelineSeriesType Type { get; set; }

        public static TimelineSeries FromEntityUpdateResponse(EntityUpdateResponse response, string timeZoneId = "America/Denver")
        {
            // The label is the upper-cased first character of UserName, so a non-empty UserName is
            // needed. Null old or new values print as NULL in the title.
            if (response.OldValue != response.NewValue)
                return new TimelineSeries
                {
                    Timestamp = response.Timestamp,
                    Label = response.UserName[0].ToString().ToUpper(),
                    Title = $"{response.UserName} changed {response.FieldName} from {response.OldValue ?? "NULL"} to {response.NewValue ?? "NULL"}",
                    Type = TimelineSeriesType.EntityUpdate
                };

            return null;
        }

        public static TimelineSeries FromCropSteeringEntityUpdateResponse(EntityUpdateResponse response, string timerName = "", string timeZoneId = "America/Denver")
        {
            if (response.OldValue != response.NewValue)
            {
                // Unmapped fields produce no entry, even when their value changed.
                if (!CropSteeringProgramMetadata.DisplayNameToFieldNameMapper.ContainsKey(response.FieldName))
                    return null;
                
                // timerName is prepended with no separator, so any spacing must come with it. With
                // the default empty timerName, the title shows only the mapped name.
                var displayName = timerName + CropSteeringProgramMetadata.DisplayNameToFieldNameMapper[response.FieldName];

                return new TimelineSeries
                {
                    Timestamp = response.Timestamp,
                    Label = response.UserName[0].ToString().ToUpper(),
                    Title = $"{response.UserName} changed {displayName} from {response.OldValue ?? "NULL"} to {response.NewValue ?? "NULL"}",
                    Type = TimelineSeriesType.EntityUpdate
                };
            }
            return null;
        }
    }
}
