// Stand-in for the CMS module's FAQ group, section and question admin services, kept in memory.
using Ixtetor.CmsKit.Admin.Faqs;
using Ixtetor.Vcp.Application.Dtos;
using Ixtetor.Vcp.ObjectExtending;
using static Ixtetor.CmsKit.Server.ServerChecks;

namespace Ixtetor.CmsKit.Server;

public class FaqGroupAdminAppService(CmsKitStore store) : IFaqGroupAdminAppService
{
    public Task<PagedResultDto<FaqGroupWithSectionCountDto>> GetListAsync(FaqGroupListFilterDto input) => store.RunAsync(() =>
    {
        Validate(input);
        return store.FaqGroups.Where(group => input.Filter.Matches(group.Name)).Select(ToDto).ToPagedResult(input, "Name");
    });

    public Task<List<FaqGroupWithSectionCountDto>> GetAllAsync() =>
        store.RunAsync(() => store.FaqGroups.Select(ToDto).OrderBy(group => group.Name).ToList());

    public Task<FaqGroupWithSectionCountDto> CreateAsync(CreateFaqGroupDto input) => store.RunAsync(() =>
    {
        Validate(input);
        var group = new FaqGroup { Id = Guid.NewGuid(), Name = input.Name, CreationTime = DateTime.Now };
        store.FaqGroups.Add(group);
        return ToDto(group);
    });

    public Task<FaqGroupWithSectionCountDto> UpdateAsync(Guid id, UpdateFaqGroupDto input) => store.RunAsync(() =>
    {
        Validate(input);
        var group = store.FaqGroups.Get(id, "FAQ group");
        group.Name = input.Name;
        return ToDto(group);
    });

    public Task DeleteAsync(Guid id) => store.RunAsync(() =>
    {
        store.FaqGroups.Remove(store.FaqGroups.Get(id, "FAQ group"));
        var sectionIds = store.FaqSections.Where(section => section.GroupId == id).Select(section => section.Id).ToHashSet();
        store.FaqQuestions.RemoveAll(question => sectionIds.Contains(question.SectionId));
        store.FaqSections.RemoveAll(section => section.GroupId == id);
    });

    private FaqGroupWithSectionCountDto ToDto(FaqGroup group) => new()
    {
        Id = group.Id,
        Name = group.Name,
        SectionCount = store.FaqSections.Count(section => section.GroupId == group.Id),
        CreationTime = group.CreationTime
    };
}

public class FaqSectionAdminAppService(CmsKitStore store) : IFaqSectionAdminAppService
{
    public Task<PagedResultDto<FaqSectionWithQuestionCountDto>> GetListAsync(FaqSectionListFilterDto input) => store.RunAsync(() =>
    {
        Validate(input);
        return store.FaqSections
            .Where(section => input.Filter.Matches(section.Name) && (input.GroupId == null || section.GroupId == input.GroupId))
            .Select(section => Fill(new FaqSectionWithQuestionCountDto
            {
                GroupName = store.FaqGroups.Find(group => group.Id == section.GroupId)?.Name ?? string.Empty,
                QuestionCount = store.FaqQuestions.Count(question => question.SectionId == section.Id)
            }, section))
            .ToPagedResult(input, "Order, Name");
    });

    public Task<FaqSectionDto> GetAsync(Guid id) => store.RunAsync(() => Fill(new FaqSectionDto(), store.FaqSections.Get(id, "FAQ section")));

    public Task<FaqSectionDto> CreateAsync(CreateFaqSectionDto input) => store.RunAsync(() =>
    {
        Validate(input);
        store.FaqGroups.Get(input.GroupId, "FAQ group");
        var section = new FaqSection { Id = Guid.NewGuid(), GroupId = input.GroupId, Name = input.Name, Order = input.Order, CreationTime = DateTime.Now };
        store.FaqSections.Add(section);
        return Fill(new FaqSectionDto(), section);
    });

    public Task<FaqSectionDto> UpdateAsync(Guid id, UpdateFaqSectionDto input) => store.RunAsync(() =>
    {
        Validate(input);
        var section = store.FaqSections.Get(id, "FAQ section");
        store.FaqGroups.Get(input.GroupId, "FAQ group");
        section.GroupId = input.GroupId;
        section.Name = input.Name;
        section.Order = input.Order;
        input.ExtraProperties.CopyExtraPropertiesTo(section.ExtraProperties);
        return Fill(new FaqSectionDto(), section);
    });

    public Task DeleteAsync(Guid id) => store.RunAsync(() =>
    {
        store.FaqSections.Remove(store.FaqSections.Get(id, "FAQ section"));
        store.FaqQuestions.RemoveAll(question => question.SectionId == id);
    });

    private static T Fill<T>(T dto, FaqSection section) where T : FaqSectionDto
    {
        dto.Id = section.Id;
        dto.GroupId = section.GroupId;
        dto.Name = section.Name;
        dto.Order = section.Order;
        dto.CreationTime = section.CreationTime;
        section.ExtraProperties.CopyExtraPropertiesTo(dto.ExtraProperties);
        return dto;
    }
}

public class FaqQuestionAdminAppService(CmsKitStore store) : IFaqQuestionAdminAppService
{
    public Task<PagedResultDto<FaqQuestionDto>> GetListAsync(FaqQuestionListFilterDto input) => store.RunAsync(() =>
    {
        Validate(input);
        store.FaqSections.Get(input.SectionId, "FAQ section");
        return store.FaqQuestions.Where(question => question.SectionId == input.SectionId).Select(ToDto).ToPagedResult(input, "Order");
    });

    public Task<FaqQuestionDto> CreateAsync(CreateFaqQuestionDto input) => store.RunAsync(() =>
    {
        Validate(input);
        store.FaqSections.Get(input.SectionId, "FAQ section");
        var question = new FaqQuestion
        {
            Id = Guid.NewGuid(),
            SectionId = input.SectionId,
            Title = input.Title,
            Text = input.Text,
            Order = input.Order,
            CreationTime = DateTime.Now
        };
        store.FaqQuestions.Add(question);
        return ToDto(question);
    });

    public Task<FaqQuestionDto> UpdateAsync(Guid id, UpdateFaqQuestionDto input) => store.RunAsync(() =>
    {
        Validate(input);
        var question = store.FaqQuestions.Get(id, "FAQ question");
        question.Title = input.Title;
        question.Text = input.Text;
        question.Order = input.Order;
        input.ExtraProperties.CopyExtraPropertiesTo(question.ExtraProperties);
        return ToDto(question);
    });

    public Task DeleteAsync(Guid id) => store.RunAsync(() => { store.FaqQuestions.Remove(store.FaqQuestions.Get(id, "FAQ question")); });

    public Task MoveUpAsync(Guid id) => store.RunAsync(() => Move(id, -1));

    public Task MoveDownAsync(Guid id) => store.RunAsync(() => Move(id, 1));

    /// <summary>
    /// Swaps the question's place with its neighbour's in the section, in the list's order (by Order, ties as stored),
    /// then numbers the section's questions in that order from its lowest Order.
    /// </summary>
    private void Move(Guid id, int step)
    {
        var question = store.FaqQuestions.Get(id, "FAQ question");
        var siblings = store.FaqQuestions.Where(other => other.SectionId == question.SectionId).OrderBy(other => other.Order).ToList();
        var index = siblings.IndexOf(question);
        var target = index + step;
        if (target < 0 || target >= siblings.Count)
        {
            throw new InvalidOperationException(step < 0
                ? "The first question of a section can't move up."
                : "The last question of a section can't move down.");
        }

        var lowest = siblings[0].Order;
        (siblings[index], siblings[target]) = (siblings[target], siblings[index]);
        for (var place = 0; place < siblings.Count; place++)
        {
            siblings[place].Order = lowest + place;
        }
    }

    private static FaqQuestionDto ToDto(FaqQuestion question)
    {
        var dto = new FaqQuestionDto
        {
            Id = question.Id,
            SectionId = question.SectionId,
            Title = question.Title,
            Text = question.Text,
            Order = question.Order,
            CreationTime = question.CreationTime
        };
        question.ExtraProperties.CopyExtraPropertiesTo(dto.ExtraProperties);
        return dto;
    }
}
