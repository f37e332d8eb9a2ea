/*
 * Declares marker attributes for null-checking and string-format analysis, such as those on
 * RuleNameService.GetRuleName's return value and parameters. The classes have no behavior; their
 * only effect is their presence in metadata, where analyzers that recognize these names can warn
 * about possible null use or mismatched format arguments. AttributeUsage limits where each marker
 * may be placed, and the item variants can't mark events. The surrounding #nullable disable turns
 * the language's own nullable annotations off for these declarations.
 */
using System;

namespace Elnorex.Mobile.Annotations
{
    #nullable disable
    /// <summary>
    /// Indicates that a method may return null.
    /// </summary>
    [AttributeUsage(AttributeTargets.Delegate | AttributeTargets.Field | AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Event)]
    public sealed class CanBeNullAttribute : Attribute
    {
    }
    /// <summary>
    /// Indicates that a method must never return null.
    /// </summary>
    [AttributeUsage(AttributeTargets.Delegate | AttributeTargets.Field | AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Event)]
    public sealed class NotNullAttribute : Attribute
    {
    }

    /// <summary>
    /// Indicates that the marked parameter, field, or property is an item that must never be null.
    /// </summary>
    [AttributeUsage(AttributeTargets.Delegate | AttributeTargets.Field | AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property)]
    public sealed class ItemNotNullAttribute : Attribute
    {
    }

    /// <summary>
    /// Indicates that the marked parameter, field, or property is an item that may be null.
    /// </summary>
    [AttributeUsage(AttributeTargets.Delegate | AttributeTargets.Field | AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property)]
    public sealed class ItemCanBeNullAttribute : Attribute
    {
    }

    /// <summary>
    /// Indicates that the marked method builds a string from a format template and its arguments.
    /// </summary>
    [AttributeUsage(AttributeTargets.Delegate | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Constructor)]
    public sealed class StringFormatMethodAttribute : Attribute
    {
        /// <summary>
        /// Identifies the parameter which contains the format string.
        /// </summary>
        /// <param name="formatParameterName">The format parameter name.</param>
        public StringFormatMethodAttribute(string formatParameterName)
        {
            // Stores the format parameter's name exactly as given. The constructor doesn't check
            // it against the marked method's parameters, so renaming that parameter means updating
            // this string by hand.
            FormatParameterName = formatParameterName;
        }

        /// <summary>
        /// Gets the name of the format parameter.
        /// </summary>
        public string FormatParameterName { get; private set; }
    }

    #nullable enable
}
