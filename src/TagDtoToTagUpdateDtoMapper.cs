/*
 * Maps a TagDto to a TagUpdateDto, with Mapperly generating the member-by-member copy.
 */
using Riok.Mapperly.Abstractions;
using Ixtetor.CmsKit.Admin.Tags;
using Ixtetor.CmsKit.Tags;
using Ixtetor.Vcp.Mapperly;

namespace Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor;

[Mapper]
public partial class TagDtoToTagUpdateDtoMapper
        : MapperBase<TagDto, TagUpdateDto>
{
    /// <summary>
    /// The Mapperly-generated body pairs members by name.
    /// </summary>
    public override partial TagUpdateDto Map(TagDto source);
}
