// Stand-in for the CMS module's FAQ admin contracts: group, section and question services and their DTOs.
using System.ComponentModel.DataAnnotations;
using Ixtetor.Vcp.Application.Dtos;
using Ixtetor.Vcp.ObjectExtending;

namespace Ixtetor.CmsKit.Admin.Faqs;

public interface IFaqGroupAdminAppService
{
    Task<PagedResultDto<FaqGroupWithSectionCountDto>> GetListAsync(FaqGroupListFilterDto input);

    Task<List<FaqGroupWithSectionCountDto>> GetAllAsync();

    Task<FaqGroupWithSectionCountDto> CreateAsync(CreateFaqGroupDto input);

    Task<FaqGroupWithSectionCountDto> UpdateAsync(Guid id, UpdateFaqGroupDto input);

    /// <summary>
    /// Deletes the group with its sections and their questions.
    /// </summary>
    Task DeleteAsync(Guid id);
}

public interface IFaqSectionAdminAppService
{
    Task<PagedResultDto<FaqSectionWithQuestionCountDto>> GetListAsync(FaqSectionListFilterDto input);

    Task<FaqSectionDto> GetAsync(Guid id);

    Task<FaqSectionDto> CreateAsync(CreateFaqSectionDto input);

    Task<FaqSectionDto> UpdateAsync(Guid id, UpdateFaqSectionDto input);

    /// <summary>
    /// Deletes the section with its questions.
    /// </summary>
    Task DeleteAsync(Guid id);
}

public interface IFaqQuestionAdminAppService
{
    Task<PagedResultDto<FaqQuestionDto>> GetListAsync(FaqQuestionListFilterDto input);

    Task<FaqQuestionDto> CreateAsync(CreateFaqQuestionDto input);

    Task<FaqQuestionDto> UpdateAsync(Guid id, UpdateFaqQuestionDto input);

    Task DeleteAsync(Guid id);

    /// <summary>
    /// Swaps the question's order with the one before it in its section; the first can't go up.
    /// </summary>
    Task MoveUpAsync(Guid id);

    /// <summary>
    /// Swaps the question's order with the one after it in its section; the last can't go down.
    /// </summary>
    Task MoveDownAsync(Guid id);
}

public class FaqGroupListFilterDto : PagedAndSortedResultRequestDto
{
    public string? Filter { get; set; }
}

public class FaqGroupWithSectionCountDto : EntityDto<Guid>
{
    public string Name { get; set; } = string.Empty;

    public int SectionCount { get; set; }

    public DateTime CreationTime { get; set; }
}

public class CreateFaqGroupDto
{
    [Required]
    public string Name { get; set; } = string.Empty;
}

public class UpdateFaqGroupDto
{
    [Required]
    public string Name { get; set; } = string.Empty;
}

public class FaqSectionListFilterDto : PagedAndSortedResultRequestDto
{
    public string? Filter { get; set; }

    public Guid? GroupId { get; set; }
}

public class FaqSectionDto : ExtensibleEntityDto<Guid>
{
    public Guid GroupId { get; set; }

    public string Name { get; set; } = string.Empty;

    public int Order { get; set; }

    public DateTime CreationTime { get; set; }
}

public class FaqSectionWithQuestionCountDto : FaqSectionDto
{
    public string GroupName { get; set; } = string.Empty;

    public int QuestionCount { get; set; }
}

public class CreateFaqSectionDto
{
    public Guid GroupId { get; set; }

    [Required]
    public string Name { get; set; } = string.Empty;

    public int Order { get; set; }
}

public class UpdateFaqSectionDto : ExtensibleObject
{
    public Guid GroupId { get; set; }

    [Required]
    public string Name { get; set; } = string.Empty;

    public int Order { get; set; }
}

public class FaqQuestionListFilterDto : PagedAndSortedResultRequestDto
{
    public Guid SectionId { get; set; }
}

public class FaqQuestionDto : ExtensibleEntityDto<Guid>
{
    public Guid SectionId { get; set; }

    public string Title { get; set; } = string.Empty;

    public string Text { get; set; } = string.Empty;

    public int Order { get; set; }

    public DateTime CreationTime { get; set; }
}

public class CreateFaqQuestionDto
{
    public Guid SectionId { get; set; }

    [Required]
    public string Title { get; set; } = string.Empty;

    [Required]
    public string Text { get; set; } = string.Empty;

    public int Order { get; set; }
}

public class UpdateFaqQuestionDto : ExtensibleObject
{
    [Required]
    public string Title { get; set; } = string.Empty;

    [Required]
    public string Text { get; set; } = string.Empty;

    public int Order { get; set; }
}
