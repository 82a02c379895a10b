/*
 * Copies a BlogDto into an UpdateBlogDto, with Mapperly generating the member-by-member copy at
 * compile time.
 */
using Riok.Mapperly.Abstractions;
using Ixtetor.CmsKit.Admin.Blogs;
using Ixtetor.Vcp.Mapperly;

namespace Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor;

[Mapper]
public partial class BlogDtoToUpdateBlogDtoMapper
        : MapperBase<BlogDto, UpdateBlogDto>
{
    public override partial UpdateBlogDto Map(BlogDto source);
}
