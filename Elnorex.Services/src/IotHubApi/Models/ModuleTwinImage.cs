/*
 * Holds one edge module's name, desired and reported image, and runtime status in a read-only
 * struct. ParseVersionNumber turns the reported image tag into integer version parts and returns
 * an empty array for any tag it does not accept.
 */
using System;
using System.Collections.Generic;

namespace Elnorex.Services.IotHubApi.Models
{
    public readonly struct ModuleTwinImage
    {
        public string Name { get; }
        public string DesiredImage { get; }
        public string ReportedImage { get; }
        public string RuntimeStatus { get; }
        
        public ModuleTwinImage(string name, string desiredImage, string reportedImage, string runtimeStatus)
        {
            Name = name;
            DesiredImage = desiredImage;
            ReportedImage = reportedImage;
            RuntimeStatus = runtimeStatus;
        }
    }

    public static class ModuleTwinImageExtensions
    {
        public static int[] ParseVersionNumber(this ModuleTwinImage image)
        {
            if (String.IsNullOrEmpty(image.ReportedImage))
            {
                return new int[] { };
            }

            // Requires exactly one colon and exactly three dot-separated parts after it:
            // "mod:1.2.3-arm" gives ["1","2","3-arm"], while "mod:1.2" or "host:5000/mod:1.2.3"
            // gives an empty array.
            var versionSegments = image.ReportedImage.Split(':').Length == 2 &&
                                  image.ReportedImage.Split(':')[1].Split('.').Length == 3
                ? image.ReportedImage.Split(':')[1].Split('.')
                : new string[0];
            // Reached with an empty array whenever the shape check above failed.
            if (versionSegments.Length < 3)
            {
                return new int[] {};
            }
            
            // Drops any hyphen suffix from the last part, so "3-arm" becomes "3" and the result is
            // [1,2,3].
            versionSegments[2] = versionSegments[2].Split('-')[0];
            var intVersions = new List<int>();
            foreach (var segment in versionSegments)
            {
                // Any non-numeric part, as in "mod:1.x.3", makes the whole result empty rather
                // than partial.
                if (!int.TryParse(segment, out var version))
                {
                    return new int[] {};
                }

                intVersions.Add(version);
            }

            return intVersions.ToArray();
        }
    }
}
