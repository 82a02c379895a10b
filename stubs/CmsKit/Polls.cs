// Stand-in for the CMS module's poll admin contracts: the service and its DTOs.
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using Ixtetor.Vcp.Application.Dtos;
using Ixtetor.Vcp.ObjectExtending;

namespace Ixtetor.CmsKit.Admin.Polls;

public interface IPollAdminAppService
{
    Task<PagedResultDto<PollDto>> GetListAsync(GetPollListInput input);

    Task<ListResultDto<PollWidgetDto>> GetWidgetsAsync();

    Task<PollWithDetailsDto> GetAsync(Guid id);

    Task<PollWithDetailsDto> CreateAsync(CreatePollDto input);

    Task<PollWithDetailsDto> UpdateAsync(Guid id, UpdatePollDto input);

    Task DeleteAsync(Guid id);

    /// <summary>
    /// The question, the total vote count and, for each option in order, its text and vote count.
    /// </summary>
    Task<GetResultDto> GetResultAsync(Guid id);
}

public class GetPollListInput : PagedAndSortedResultRequestDto
{
    public string? Filter { get; set; }
}

public class PollDto : EntityDto<Guid>
{
    public string Question { get; set; } = string.Empty;

    public string? Name { get; set; }

    public string Code { get; set; } = string.Empty;

    public int VoteCount { get; set; }
}

public class PollWidgetDto
{
    public string Name { get; set; } = string.Empty;
}

public class PollOptionDto : EntityDto<Guid>
{
    public string Text { get; set; } = string.Empty;

    public int Order { get; set; }
}

public class PollWithDetailsDto : PollDto
{
    public string? Widget { get; set; }

    public DateTime StartDate { get; set; }

    public DateTime? EndDate { get; set; }

    public DateTime? ResultShowingEndDate { get; set; }

    public bool ShowHoursLeft { get; set; }

    public bool AllowMultipleVote { get; set; }

    public bool ShowVoteCount { get; set; }

    public bool ShowResultWithoutGivingVote { get; set; }

    public Collection<PollOptionDto> PollOptions { get; set; } = [];
}

public class CreatePollDto : UpdatePollDto
{
    public bool AllowMultipleVote { get; set; }
}

public class UpdatePollDto : ExtensibleObject
{
    [Required]
    public string Question { get; set; } = string.Empty;

    public string? Name { get; set; }

    [Required]
    public string Code { get; set; } = string.Empty;

    public string? Widget { get; set; }

    public DateTime StartDate { get; set; }

    public DateTime? EndDate { get; set; }

    public DateTime? ResultShowingEndDate { get; set; }

    public bool ShowHoursLeft { get; set; }

    public bool ShowVoteCount { get; set; }

    public bool ShowResultWithoutGivingVote { get; set; }

    public Collection<PollOptionDto> PollOptions { get; set; } = [];
}

public class GetResultDto
{
    public string Question { get; set; } = string.Empty;

    public int PollVoteCount { get; set; }

    public List<PollResultDto> PollResultDetails { get; set; } = [];
}

public class PollResultDto
{
    public string Text { get; set; } = string.Empty;

    public int VoteCount { get; set; }
}
