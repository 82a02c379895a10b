// Stand-in for the framework's object mapper: runs the Mapperly mapper registered for a pair of types.
using System.Collections;
using Ixtetor.Vcp.Mapperly;
using Ixtetor.Vcp.ObjectExtending;

namespace Ixtetor.Vcp.ObjectMapping;

public interface IObjectMapper
{
    TDestination Map<TSource, TDestination>(TSource source);
}

/// <summary>
/// Finds the <see cref="MapperBase{TSource,TDestination}"/> registered for the pair, or for a base type of the
/// source, runs its Map, copies the extra properties when the mapper carries [MapExtraProperties], then runs
/// its AfterMap. Lists are mapped item by item.
/// </summary>
public class MapperBaseObjectMapper(IServiceProvider serviceProvider) : IObjectMapper
{
    public TDestination Map<TSource, TDestination>(TSource source) =>
        (TDestination)Map(typeof(TSource), typeof(TDestination), source!);

    private object Map(Type sourceType, Type destinationType, object source)
    {
        if (IsList(sourceType) && IsList(destinationType))
        {
            var list = (IList)Activator.CreateInstance(destinationType)!;
            foreach (var item in (IEnumerable)source)
            {
                list.Add(Map(sourceType.GetGenericArguments()[0], destinationType.GetGenericArguments()[0], item));
            }

            return list;
        }

        for (var type = sourceType; type != null; type = type.BaseType)
        {
            var mapperType = typeof(MapperBase<,>).MakeGenericType(type, destinationType);
            var mapper = serviceProvider.GetService(mapperType);
            if (mapper == null)
            {
                continue;
            }

            var destination = mapperType.GetMethod(nameof(MapperBase<object, object>.Map))!.Invoke(mapper, [source])!;
            if (mapper.GetType().IsDefined(typeof(MapExtraPropertiesAttribute), true) &&
                source is ExtensibleObject extensibleSource && destination is ExtensibleObject extensibleDestination)
            {
                extensibleSource.MapExtraPropertiesTo(extensibleDestination);
            }

            mapperType.GetMethod(nameof(MapperBase<object, object>.AfterMap))!.Invoke(mapper, [source, destination]);
            return destination;
        }

        throw new InvalidOperationException($"No mapper is registered from {sourceType.Name} to {destinationType.Name}.");
    }

    private static bool IsList(Type type) => type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
}
