/*
 * Produces an UpdateFaqSectionDto from a FaqSectionDto, with Mapperly generating the member
 * assignments.
 */
using Riok.Mapperly.Abstractions;
using Ixtetor.CmsKit.Admin.Faqs;
using Ixtetor.Vcp.Mapperly;

namespace Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor;

[Mapper]
[MapExtraProperties]
public partial class FaqSectionDtoToUpdateFaqSectionDtoMapper
        : MapperBase<FaqSectionDto, UpdateFaqSectionDto>
{
    /// <summary>
    /// Carries MapExtraProperties, like the FAQ question mapper; Mapperly supplies the body.
    /// </summary>
    public override partial UpdateFaqSectionDto Map(FaqSectionDto source);
}
