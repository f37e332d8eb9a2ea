/*
 * Defines a nested journal shape: the data holds controllers, each controller holds modules, and
 * each module holds sensors and devices whose readings and states are plain strings. JournalData
 * also carries two TimeSpan fields, one for the stored procedure step and one for the mapping
 * step. Also defines a manual-task summary that is built through a static factory. None of the
 * journal collections are created here, so they stay null until assigned.
 */
using System;
using System.Collections.Generic;

namespace Elnorex.Models.Api.v2
{
    public class JournalController
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public ICollection<JournalModule> Modules { get; set; }
    }
    public class JournalData
    {
        public ICollection<JournalController> Controllers { get; set; }
        public TimeSpan StoredProcedureExecTime { get; set; }
        public TimeSpan MappingExecTime { get; set; }
    }
    public class JournalDevice
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public ICollection<string> DeviceStates { get; set; }
    }
    public class JournalModule
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public ICollection<JournalSensor> Sensors { get; set; }
        public ICollection<JournalDevice> Devices { get; set; }
    }
    public class JournalSensor
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Suffix { get; set; }
        public ICollection<string> DataPoints { get; set; }
    }
    public sealed class ManualTasksItemSummary
    {
        public ManualTasksItemSummary()
        {
            ManualTaskControllers = new List<ControllerMetadataResponse>();
        }
        public Guid Id { get; set; }
        public int DatabaseId { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }
        public Guid? RecipeId { get; set; }
        public string RecipeName { get; set; }
        public TimeSpan Duration { get; set; }
        public List<ControllerMetadataResponse> ManualTaskControllers { get; set; }
        /// <summary>
        /// Fills Id, Name, IsActive, Duration and the optional recipe fields. DatabaseId stays 0,
        /// and ManualTaskControllers stays the empty list made by the constructor. When no recipe
        /// is given, RecipeId is null and RecipeName is an empty string rather than null.
        /// </summary>
        public static ManualTasksItemSummary Create(Guid guid, string name, bool isActive, TimeSpan duration, Guid? recipeId = null, string recipeName = "")
        {
            return new ManualTasksItemSummary
            {
                Id = guid,
                Name = name,
                IsActive = isActive,
                Duration = duration,
                RecipeId = recipeId,
                RecipeName = recipeName,
            };
        }
    }
}
