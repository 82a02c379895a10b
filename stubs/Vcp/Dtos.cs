// Stand-in for the framework's application DTOs: entity, paged request and list result types.
using Ixtetor.Vcp.ObjectExtending;

namespace Ixtetor.Vcp.Application.Dtos;

public class EntityDto<TKey>
{
    public TKey Id { get; set; } = default!;
}

public class ExtensibleEntityDto<TKey> : ExtensibleObject
{
    public TKey Id { get; set; } = default!;
}

public class PagedAndSortedResultRequestDto
{
    public int SkipCount { get; set; }

    public int MaxResultCount { get; set; } = 10;

    public string? Sorting { get; set; }
}

public class ListResultDto<T>
{
    public IReadOnlyList<T> Items { get; set; } = [];
}

public class PagedResultDto<T> : ListResultDto<T>
{
    public long TotalCount { get; set; }
}
