/*
 * Turns a BlogPostDto into an UpdateBlogPostDto through a Mapperly-generated mapping.
 */
using Riok.Mapperly.Abstractions;
using Ixtetor.CmsKit.Admin.Blogs;
using Ixtetor.Vcp.Mapperly;

namespace Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor;

[Mapper]
public partial class BlogPostDtoToUpdateBlogPostDtoMapper
        : MapperBase<BlogPostDto, UpdateBlogPostDto>
{
    /// <summary>
    /// Mapperly writes this body, pairing source and target members by name.
    /// </summary>
    public override partial UpdateBlogPostDto Map(BlogPostDto source);
}
