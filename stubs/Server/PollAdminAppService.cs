// Stand-in for the CMS module's poll admin service, kept in memory with each option's votes.
using System.Collections.ObjectModel;
using Ixtetor.CmsKit.Admin.Polls;
using Ixtetor.Vcp.Application.Dtos;
using static Ixtetor.CmsKit.Server.ServerChecks;

namespace Ixtetor.CmsKit.Server;

public class PollAdminAppService(CmsKitStore store, CmsKitDefinitions definitions) : IPollAdminAppService
{
    public Task<PagedResultDto<PollDto>> GetListAsync(GetPollListInput input) => store.RunAsync(() =>
    {
        Validate(input);
        return store.Polls.Where(poll => input.Filter.Matches(poll.Question, poll.Name, poll.Code))
            .Select(poll => Fill(new PollDto(), poll))
            .ToPagedResult(input, "Question");
    });

    public Task<ListResultDto<PollWidgetDto>> GetWidgetsAsync() => Task.FromResult(new ListResultDto<PollWidgetDto>
    {
        Items = definitions.PollWidgets.Select(name => new PollWidgetDto { Name = name }).ToList()
    });

    public Task<PollWithDetailsDto> GetAsync(Guid id) => store.RunAsync(() => ToDetailsDto(store.Polls.Get(id, "poll")));

    public Task<PollWithDetailsDto> CreateAsync(CreatePollDto input) => store.RunAsync(() =>
    {
        Validate(input);
        EnsureCodeIsFree(input.Code, null);
        var poll = Apply(new Poll { Id = Guid.NewGuid(), AllowMultipleVote = input.AllowMultipleVote }, input);
        store.Polls.Add(poll);
        return ToDetailsDto(poll);
    });

    /// <summary>
    /// Replaces the options with the given ones; an option that keeps its id keeps its votes.
    /// </summary>
    public Task<PollWithDetailsDto> UpdateAsync(Guid id, UpdatePollDto input) => store.RunAsync(() =>
    {
        Validate(input);
        var poll = store.Polls.Get(id, "poll");
        EnsureCodeIsFree(input.Code, id);
        Apply(poll, input);
        return ToDetailsDto(poll);
    });

    public Task DeleteAsync(Guid id) => store.RunAsync(() => { store.Polls.Remove(store.Polls.Get(id, "poll")); });

    public Task<GetResultDto> GetResultAsync(Guid id) => store.RunAsync(() =>
    {
        var poll = store.Polls.Get(id, "poll");
        return new GetResultDto
        {
            Question = poll.Question,
            PollVoteCount = poll.Options.Sum(option => option.VoteCount),
            PollResultDetails = poll.Options.OrderBy(option => option.Order)
                .Select(option => new PollResultDto { Text = option.Text, VoteCount = option.VoteCount })
                .ToList()
        };
    });

    /// <summary>
    /// Copies the input onto the poll, its options included.
    /// </summary>
    private static Poll Apply(Poll poll, UpdatePollDto input)
    {
        poll.Question = input.Question;
        poll.Name = input.Name;
        poll.Code = input.Code;
        poll.Widget = input.Widget;
        poll.StartDate = input.StartDate;
        poll.EndDate = input.EndDate;
        poll.ResultShowingEndDate = input.ResultShowingEndDate;
        poll.ShowHoursLeft = input.ShowHoursLeft;
        poll.ShowVoteCount = input.ShowVoteCount;
        poll.ShowResultWithoutGivingVote = input.ShowResultWithoutGivingVote;
        poll.Options = ToOptions(input.PollOptions, poll.Options);
        return poll;
    }

    private void EnsureCodeIsFree(string code, Guid? exceptId)
    {
        if (store.Polls.Any(poll => poll.Id != exceptId && string.Equals(poll.Code, code, StringComparison.OrdinalIgnoreCase)))
        {
            throw new InvalidOperationException($"There is already a poll with the code {code}.");
        }
    }

    private static List<PollOption> ToOptions(IEnumerable<PollOptionDto>? given, List<PollOption> existing)
    {
        var usedIds = new HashSet<Guid>();
        return (given ?? []).Select(option =>
        {
            var id = option.Id != Guid.Empty && usedIds.Add(option.Id) ? option.Id : Guid.NewGuid();
            return new PollOption
            {
                Id = id,
                Text = option.Text,
                Order = option.Order,
                VoteCount = existing.Find(kept => kept.Id == id)?.VoteCount ?? 0
            };
        }).ToList();
    }

    private static T Fill<T>(T dto, Poll poll) where T : PollDto
    {
        dto.Id = poll.Id;
        dto.Question = poll.Question;
        dto.Name = poll.Name;
        dto.Code = poll.Code;
        dto.VoteCount = poll.Options.Sum(option => option.VoteCount);
        return dto;
    }

    private static PollWithDetailsDto ToDetailsDto(Poll poll)
    {
        var dto = Fill(new PollWithDetailsDto(), poll);
        dto.Widget = poll.Widget;
        dto.StartDate = poll.StartDate;
        dto.EndDate = poll.EndDate;
        dto.ResultShowingEndDate = poll.ResultShowingEndDate;
        dto.ShowHoursLeft = poll.ShowHoursLeft;
        dto.AllowMultipleVote = poll.AllowMultipleVote;
        dto.ShowVoteCount = poll.ShowVoteCount;
        dto.ShowResultWithoutGivingVote = poll.ShowResultWithoutGivingVote;
        dto.PollOptions = new Collection<PollOptionDto>(poll.Options.OrderBy(option => option.Order)
            .Select(option => new PollOptionDto { Id = option.Id, Text = option.Text, Order = option.Order })
            .ToList());
        return dto;
    }
}
