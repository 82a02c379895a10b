// Stand-in for the framework's extensible objects: a bag of extra properties carried beside the fixed ones.
namespace Ixtetor.Vcp.ObjectExtending;

public class ExtensibleObject
{
    public Dictionary<string, object?> ExtraProperties { get; protected set; } = new();
}

public static class ExtensibleObjectExtensions
{
    /// <summary>
    /// Copies every extra property of the source onto the destination, replacing values of the same name.
    /// </summary>
    public static void MapExtraPropertiesTo(this ExtensibleObject source, ExtensibleObject destination) =>
        source.ExtraProperties.CopyExtraPropertiesTo(destination.ExtraProperties);

    /// <summary>
    /// Copies every entry onto the destination bag, replacing values of the same name.
    /// </summary>
    public static void CopyExtraPropertiesTo(this Dictionary<string, object?> source, Dictionary<string, object?> destination)
    {
        foreach (var (key, value) in source)
        {
            destination[key] = value;
        }
    }
}
