// Stand-in for the CMS module's page admin contracts: the service and its DTOs.
using System.ComponentModel.DataAnnotations;
using Ixtetor.Vcp.Application.Dtos;
using Ixtetor.Vcp.ObjectExtending;

namespace Ixtetor.CmsKit.Admin.Pages;

public interface IPageAdminAppService
{
    Task<PagedResultDto<PageDto>> GetListAsync(GetPagesInputDto input);

    Task<PageDto> GetAsync(Guid id);

    Task<PageDto> CreateAsync(CreatePageInputDto input);

    /// <summary>
    /// Refuses a stale concurrency stamp; a saved page gets a new stamp and modification time.
    /// </summary>
    Task<PageDto> UpdateAsync(Guid id, UpdatePageInputDto input);

    Task DeleteAsync(Guid id);
}

public class GetPagesInputDto : PagedAndSortedResultRequestDto
{
    public string? Filter { get; set; }
}

public class PageDto : ExtensibleEntityDto<Guid>
{
    public string Title { get; set; } = string.Empty;

    public string Slug { get; set; } = string.Empty;

    public string? Content { get; set; }

    public string? Script { get; set; }

    public string? Style { get; set; }

    public string ConcurrencyStamp { get; set; } = string.Empty;

    public DateTime CreationTime { get; set; }

    public DateTime? LastModificationTime { get; set; }
}

public class CreatePageInputDto : ExtensibleObject
{
    [Required]
    public string Title { get; set; } = string.Empty;

    [Required]
    public string Slug { get; set; } = string.Empty;

    public string? Content { get; set; }

    public string? Script { get; set; }

    public string? Style { get; set; }
}

public class UpdatePageInputDto : CreatePageInputDto
{
    public string ConcurrencyStamp { get; set; } = string.Empty;
}
