/*
 * Builds setpoint value models either from explicit arguments or from a SetPointEntry, copying id,
 * setpoint type and unit in both cases. The two factories fill different fields: the argument
 * version sets IsActive and keeps Value at zero unless active, while the entry version always
 * copies the value through AddValue and leaves IsActive at its default false.
 */
using Elnorex.Models.Operational;
using System;

namespace Elnorex.Models.Api.v2
{
    public class SetPointValueModel
    {
        //Required for serialization
        public SetPointValueModel() { }
        public Guid Id { get; set; }

        public decimal Value { get; set; }
        public SetpointVariables SetPointType { get; set; }
        public UnitOfMeasure UnitOfMeasure { get; set; }
        public bool IsActive { get; set; }

        /// <summary>
        /// Overwrites Value with no checks; the entry-based factory uses it to copy the entry's
        /// value.
        /// </summary>
        public void AddValue(decimal value)
        {
            Value = value;
        }

        public static SetPointValueModel Generate(Guid id, SetpointVariables setPointType, decimal value, UnitOfMeasure unitOfMeasure, bool isActive)
        {
            SetPointValueModel setPointValueModel = new SetPointValueModel()
            {
                Id = id,
                UnitOfMeasure = unitOfMeasure,
                SetPointType = setPointType,
                IsActive = isActive
            };

            // Inactive setpoints keep Value at the decimal default whatever the value argument is;
            // e.g. isActive false with value 22.5 yields Value 0.
            if (isActive)
            {
                setPointValueModel.Value = value;
            }
            return setPointValueModel;
        }

        public static SetPointValueModel Generate(SetPointEntry entry)
        {
            SetPointValueModel model = new SetPointValueModel()
            {
                Id = entry.Guid,
                UnitOfMeasure = entry.UnitOfMeasure,
                SetPointType = entry.SetpointType
            };

            model.AddValue(entry.Value);

            return model;
        }
    }
}
