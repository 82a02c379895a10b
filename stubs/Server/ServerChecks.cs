// Stand-in for the CMS module's request pipeline: input validation, lookups by id, text filters, sorting and paging of lists.
using System.ComponentModel.DataAnnotations;
using System.Linq.Dynamic.Core;
using System.Linq.Dynamic.Core.Exceptions;
using Ixtetor.Vcp.Application.Dtos;
using Ixtetor.Vcp.Validation;

namespace Ixtetor.CmsKit.Server;

public static class ServerChecks
{
    /// <summary>
    /// Checks the input's data annotations ([Required] and the like) and refuses it listing every failed member.
    /// </summary>
    public static void Validate(object? input)
    {
        if (input == null)
        {
            throw new ArgumentException("The request has no input.");
        }

        var results = new List<ValidationResult>();
        if (!Validator.TryValidateObject(input, new ValidationContext(input), results, validateAllProperties: true))
        {
            throw new VcpValidationException(results);
        }
    }

    public static T Get<T>(this List<T> entities, Guid id, string entityName) where T : Entity =>
        entities.Find(entity => entity.Id == id) ?? throw new KeyNotFoundException($"There is no {entityName} with id {id}.");

    /// <summary>
    /// True when the filter is empty or one of the values contains it, ignoring case.
    /// </summary>
    public static bool Matches(this string? filter, params string?[] values) =>
        string.IsNullOrWhiteSpace(filter) ||
        values.Any(value => value?.Contains(filter.Trim(), StringComparison.OrdinalIgnoreCase) == true);

    /// <summary>
    /// Sorts the rows by the input's sorting ("Name", "Name DESC", ...; the default when empty), counts them,
    /// then takes the requested page.
    /// </summary>
    public static PagedResultDto<T> ToPagedResult<T>(this IEnumerable<T> rows, PagedAndSortedResultRequestDto input, string defaultSorting)
    {
        var sorting = string.IsNullOrWhiteSpace(input.Sorting) ? defaultSorting : input.Sorting;
        List<T> sorted;
        try
        {
            sorted = rows.AsQueryable().OrderBy(sorting).ToList();
        }
        catch (ParseException)
        {
            throw new ArgumentException($"The list can't be sorted by \"{sorting}\".");
        }

        return new PagedResultDto<T>
        {
            TotalCount = sorted.Count,
            Items = sorted.Skip(Math.Max(0, input.SkipCount)).Take(Math.Max(0, input.MaxResultCount)).ToList()
        };
    }
}
