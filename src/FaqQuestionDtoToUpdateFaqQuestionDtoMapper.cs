/*
 * Maps a FaqQuestionDto to an UpdateFaqQuestionDto, with Mapperly generating the member copy.
 */
using Riok.Mapperly.Abstractions;
using Ixtetor.CmsKit.Admin.Faqs;
using Ixtetor.Vcp.Mapperly;

namespace Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor;

[Mapper]
[MapExtraProperties]
public partial class FaqQuestionDtoToUpdateFaqQuestionDtoMapper
        : MapperBase<FaqQuestionDto, UpdateFaqQuestionDto>
{
    /// <summary>
    /// Carries MapExtraProperties, unlike most mappers here; Mapperly generates the body.
    /// </summary>
    public override partial UpdateFaqQuestionDto Map(FaqQuestionDto source);
}
