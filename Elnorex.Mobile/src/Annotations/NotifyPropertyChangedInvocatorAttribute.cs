/*
 * Marks the method a class raises PropertyChanged through, for analyzers that check property
 * names; like the other markers here it has no behaviour.
 */
using System;

namespace Elnorex.Mobile.Annotations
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
