/*
 * Marks a method that raises PropertyChanged, so analyzers that know this name can check the
 * property names passed to it. It has no behaviour of its own.
 */
using System;

namespace Elnorex.Services.Annotations
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
    {
        public NotifyPropertyChangedInvocatorAttribute()
        {
        }

        public NotifyPropertyChangedInvocatorAttribute(string parameterName)
        {
            ParameterName = parameterName;
        }

        public string ParameterName { get; }
    }
}
