namespace BadgerNotes.Models.Attributes;

/// <summary>
/// Marks a service property that holds state cached on the device for the app's lifetime.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class LocalCacheAttribute : Attribute
{
}
