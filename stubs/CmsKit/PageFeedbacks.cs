// Stand-in for the CMS module's page feedback contracts: the admin service, its DTOs and constants.
using Ixtetor.Vcp.Application.Dtos;

namespace Ixtetor.CmsKit.PageFeedbacks
{
    public static class PageFeedbackConst
    {
        public const int MaxEmailAddressesLength = 512;
    }
}

namespace Ixtetor.CmsKit.Admin.PageFeedbacks
{
    public interface IPageFeedbackAdminAppService
    {
        Task<List<string>> GetEntityTypesAsync();

        Task<PagedResultDto<PageFeedbackDto>> GetListAsync(GetPageFeedbackListInput input);

        Task<PageFeedbackDto> GetAsync(Guid id);

        Task<PageFeedbackDto> UpdateAsync(Guid id, UpdatePageFeedbackDto input);

        Task DeleteAsync(Guid id);

        /// <summary>
        /// The mail settings: the default one, whose entity type is null, and one per entity type.
        /// </summary>
        Task<List<PageFeedbackSettingDto>> GetSettingsAsync();

        Task UpdateSettingsAsync(UpdatePageFeedbackSettingsInput input);
    }

    public class GetPageFeedbackListInput : PagedAndSortedResultRequestDto
    {
        public string? EntityType { get; set; }

        public string? EntityId { get; set; }

        public string? Url { get; set; }

        public bool? IsUseful { get; set; }

        public bool? IsHandled { get; set; }
    }

    public class PageFeedbackDto : EntityDto<Guid>
    {
        public string EntityType { get; set; } = string.Empty;

        public string EntityId { get; set; } = string.Empty;

        public string Url { get; set; } = string.Empty;

        public bool IsUseful { get; set; }

        public string UserNote { get; set; } = string.Empty;

        public bool IsHandled { get; set; }

        public string AdminNote { get; set; } = string.Empty;

        public DateTime CreationTime { get; set; }
    }

    public class UpdatePageFeedbackDto
    {
        public bool IsHandled { get; set; }

        public string AdminNote { get; set; } = string.Empty;
    }

    public class PageFeedbackSettingDto
    {
        public string? EntityType { get; set; }

        public string? EmailAddresses { get; set; }
    }

    public class UpdatePageFeedbackSettingDto
    {
        public string? EntityType { get; set; }

        public string? EmailAddresses { get; set; }
    }

    public class UpdatePageFeedbackSettingsInput(List<UpdatePageFeedbackSettingDto> settings)
    {
        public List<UpdatePageFeedbackSettingDto> Settings { get; } = settings;
    }
}
