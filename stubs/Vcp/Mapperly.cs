// Stand-in for the framework's Mapperly integration: the base of the library's generated mappers.
namespace Ixtetor.Vcp.Mapperly;

public abstract class MapperBase<TSource, TDestination>
{
    public abstract TDestination Map(TSource source);

    /// <summary>
    /// Runs after <see cref="Map"/>, for what the generated code does not copy.
    /// </summary>
    public virtual void AfterMap(TSource source, TDestination destination)
    {
    }
}

/// <summary>
/// Marks a mapper whose mappings copy the extra properties of extensible objects as well.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class MapExtraPropertiesAttribute : Attribute
{
}
