// Stand-in for the CMS module's page feedback admin service and its mail settings, kept in memory.
using System.ComponentModel.DataAnnotations;
using Ixtetor.CmsKit.Admin.PageFeedbacks;
using Ixtetor.CmsKit.PageFeedbacks;
using Ixtetor.Vcp.Application.Dtos;
using Ixtetor.Vcp.Validation;
using static Ixtetor.CmsKit.Server.ServerChecks;

namespace Ixtetor.CmsKit.Server;

public class PageFeedbackAdminAppService(CmsKitStore store, CmsKitDefinitions definitions) : IPageFeedbackAdminAppService
{
    public Task<List<string>> GetEntityTypesAsync() => Task.FromResult(definitions.PageFeedbackEntityTypes.ToList());

    public Task<PagedResultDto<PageFeedbackDto>> GetListAsync(GetPageFeedbackListInput input) => store.RunAsync(() =>
    {
        Validate(input);
        return store.PageFeedbacks
            .Where(feedback => (input.EntityType == null || feedback.EntityType == input.EntityType) &&
                               (string.IsNullOrEmpty(input.EntityId) || feedback.EntityId == input.EntityId) &&
                               input.Url.Matches(feedback.Url) &&
                               (input.IsUseful == null || feedback.IsUseful == input.IsUseful) &&
                               (input.IsHandled == null || feedback.IsHandled == input.IsHandled))
            .Select(ToDto)
            .ToPagedResult(input, "CreationTime DESC");
    });

    public Task<PageFeedbackDto> GetAsync(Guid id) => store.RunAsync(() => ToDto(store.PageFeedbacks.Get(id, "page feedback")));

    public Task<PageFeedbackDto> UpdateAsync(Guid id, UpdatePageFeedbackDto input) => store.RunAsync(() =>
    {
        Validate(input);
        var feedback = store.PageFeedbacks.Get(id, "page feedback");
        feedback.IsHandled = input.IsHandled;
        feedback.AdminNote = input.AdminNote ?? string.Empty;
        return ToDto(feedback);
    });

    public Task DeleteAsync(Guid id) => store.RunAsync(() => { store.PageFeedbacks.Remove(store.PageFeedbacks.Get(id, "page feedback")); });

    public Task<List<PageFeedbackSettingDto>> GetSettingsAsync() => store.RunAsync(() => definitions.PageFeedbackEntityTypes
        .Prepend<string?>(null)
        .Select(entityType => new PageFeedbackSettingDto
        {
            EntityType = entityType,
            EmailAddresses = store.PageFeedbackSettings.Find(setting => setting.EntityType == entityType)?.EmailAddresses
        })
        .ToList());

    /// <summary>
    /// Saves each given setting under its entity type (null for the default).
    /// </summary>
    public Task UpdateSettingsAsync(UpdatePageFeedbackSettingsInput input) => store.RunAsync(() =>
    {
        Validate(input);
        var settings = input.Settings ?? [];
        foreach (var entityType in settings.Select(setting => setting.EntityType))
        {
            if (entityType != null && !definitions.PageFeedbackEntityTypes.Contains(entityType))
            {
                throw new KeyNotFoundException($"There is no page feedback entity type named {entityType}.");
            }
        }

        var errors = settings
            .Where(setting => setting.EmailAddresses?.Length > PageFeedbackConst.MaxEmailAddressesLength)
            .Select(setting => new ValidationResult(
                $"The email addresses for {setting.EntityType ?? "the default setting"} can be at most {PageFeedbackConst.MaxEmailAddressesLength} characters long.",
                [nameof(setting.EmailAddresses)]))
            .ToList();
        if (errors.Count > 0)
        {
            throw new VcpValidationException(errors);
        }

        foreach (var setting in settings)
        {
            store.PageFeedbackSettings.RemoveAll(stored => stored.EntityType == setting.EntityType);
            store.PageFeedbackSettings.Add(new PageFeedbackSetting { EntityType = setting.EntityType, EmailAddresses = setting.EmailAddresses });
        }
    });

    private static PageFeedbackDto ToDto(PageFeedback feedback) => new()
    {
        Id = feedback.Id,
        EntityType = feedback.EntityType,
        EntityId = feedback.EntityId,
        Url = feedback.Url,
        IsUseful = feedback.IsUseful,
        UserNote = feedback.UserNote,
        IsHandled = feedback.IsHandled,
        AdminNote = feedback.AdminNote,
        CreationTime = feedback.CreationTime
    };
}
