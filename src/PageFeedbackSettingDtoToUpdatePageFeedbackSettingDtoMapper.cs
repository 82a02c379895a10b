/*
 * Turns stored page feedback settings into the update DTO, with Mapperly generating the copying
 * code at compile time.
 */
using Riok.Mapperly.Abstractions;
using Ixtetor.CmsKit.Admin.PageFeedbacks;
using Ixtetor.Vcp.Mapperly;

namespace Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor;

[Mapper]
public partial class PageFeedbackSettingDtoToUpdatePageFeedbackSettingDtoMapper
        : MapperBase<PageFeedbackSettingDto, UpdatePageFeedbackSettingDto>
{
    /// <summary>
    /// The body comes from Mapperly, pairing members by name.
    /// </summary>
    public override partial UpdatePageFeedbackSettingDto Map(PageFeedbackSettingDto source);
}
