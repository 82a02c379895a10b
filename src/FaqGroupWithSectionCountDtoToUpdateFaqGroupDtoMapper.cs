/*
 * Mapperly generates the body, which copies the properties whose names match, such as Name, from a
 * listed FAQ group into its update input.
 */
using Riok.Mapperly.Abstractions;
using Ixtetor.CmsKit.Admin.Faqs;
using Ixtetor.Vcp.Mapperly;

namespace Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor;

[Mapper]
public partial class FaqGroupWithSectionCountDtoToUpdateFaqGroupDtoMapper
        : MapperBase<FaqGroupWithSectionCountDto, UpdateFaqGroupDto>
{
    public override partial UpdateFaqGroupDto Map(FaqGroupWithSectionCountDto source);
}
