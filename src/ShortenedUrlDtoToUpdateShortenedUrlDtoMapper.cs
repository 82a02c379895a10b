/*
 * Converts a ShortenedUrlDto into an UpdateShortenedUrlDto, with Mapperly generating the member
 * copy.
 */
using Riok.Mapperly.Abstractions;
using Ixtetor.CmsKit.Admin.UrlShorting;
using Ixtetor.Vcp.Mapperly;

namespace Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor;

[Mapper]
public partial class ShortenedUrlDtoToUpdateShortenedUrlDtoMapper
        : MapperBase<ShortenedUrlDto, UpdateShortenedUrlDto>
{
    /// <summary>
    /// Mapperly supplies this body, matching members by name.
    /// </summary>
    public override partial UpdateShortenedUrlDto Map(ShortenedUrlDto source);
}
