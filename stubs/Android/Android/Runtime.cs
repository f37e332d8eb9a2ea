// Stands in for Android: Android.Runtime of Mono.Android (the Java peer plumbing 002 and its designer files call).
using System;

namespace Android.Runtime
{
    /// <summary>A Java peer.</summary>
    public interface IJavaObject
    {
    }

    public static class Extensions
    {
        /// <summary>Casts a peer to the Java interface it implements; null stays null.</summary>
        public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject
        {
            if (instance == null)
                return null;
            return instance as TResult
                ?? throw new InvalidCastException($"{instance.GetType().FullName} does not implement {typeof(TResult).FullName}.");
        }
    }

    /// <summary>Marks an enum parameter that was an int in Java.</summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public static class ResourceIdManager
    {
        /// <summary>
        /// On a device this copies the app's final resource ids into the Resource classes of its libraries.
        /// Here the app and its resources build into one assembly whose ids are already final: there is nothing to copy.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }
}
