/*
 * Mapperly generates the body, which copies the matching properties, IsHandled and AdminNote, from
 * a page feedback into its update input.
 */
using Riok.Mapperly.Abstractions;
using Ixtetor.CmsKit.Admin.PageFeedbacks;
using Ixtetor.Vcp.Mapperly;

namespace Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor;

[Mapper]
public partial class PageFeedbackDtoToUpdatePageFeedbackDtoMapper
        : MapperBase<PageFeedbackDto, UpdatePageFeedbackDto>
{
    public override partial UpdatePageFeedbackDto Map(PageFeedbackDto source);
}
