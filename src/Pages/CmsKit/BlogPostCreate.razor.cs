/*
 * Code-behind of the blog post creation page, which opens only with the create permission. It
 * loads the blogs and keeps the slug in step with the title. On save it validates the form, then
 * uploads any picked cover image so that its media id goes into the post. It then creates the
 * post, sets its tags and returns to the post list under the culture prefix.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Ixtetor.CmsKit.Admin.Blogs;
using Ixtetor.CmsKit.Admin.MediaDescriptors;
using Ixtetor.CmsKit.Admin.Tags;
using MudBlazor;

namespace Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor.Pages.CmsKit;

[Authorize("CmsKit.BlogPosts.Create")]
public partial class BlogPostCreate
{
    [Parameter]
    public string? Culture { get; set; }

    /// <summary>
    /// "en" gives "/en/Cms/BlogPosts", while a null or empty culture gives "/Cms/BlogPosts".
    /// </summary>
    protected string CulturePrefix => !string.IsNullOrEmpty(Culture) ? $"/{Culture}" : string.Empty;

    MudForm _form = null!;

    [Inject] protected NavigationManager NavigationManager { get; set; } = null!;
    [Inject] protected IBlogAdminAppService BlogAdminAppService { get; set; } = null!;
    [Inject] protected IBlogPostAdminAppService BlogPostAdminAppService { get; set; } = null!;
    [Inject] protected IMediaDescriptorAdminAppService MediaDescriptorAdminAppService { get; set; } = null!;
    [Inject] protected IEntityTagAdminAppService EntityTagAdminAppService { get; set; } = null!;

    protected CreateBlogPostDto BlogPost { get; set; } = new();
    protected IReadOnlyList<BlogDto> Blogs { get; set; } = [];
    protected IBrowserFile? CoverImage { get; set; }
    protected string? Tags { get; set; }

    protected override async Task OnInitializedAsync()
    {
        // The first blog is preselected, so the select always holds a blog when any exists.
        Blogs = (await BlogAdminAppService.GetAllListAsync()).Items;
        // With no blogs, BlogId is Guid.Empty.
        BlogPost.BlogId = Blogs.FirstOrDefault()?.Id ?? Guid.Empty;
    }

    protected virtual void OnTitleChanged(string value)
    {
        // Editing the title overwrites the slug, as on the update page: "My Post" gives "My-Post".
        BlogPost.Title = value;
        BlogPost.Slug = value.Replace(" ", "-");
    }

    protected virtual void OnSlugChanged(string value)
    {
        // Only spaces are replaced and other characters pass through: "a b/c" gives "a-b/c".
        BlogPost.Slug = value.Replace(" ", "-");
    }

    protected virtual void OnCoverImageChanged(IBrowserFile? file)
    {
        CoverImage = file;
    }

    protected virtual async Task CreateBlogPostAsync()
    {
        try
        {
            await _form.Validate();
            // An invalid form stops here, before any upload, so no media is stored for a post that
            // isn't created.
            if (!_form.IsValid)
            {
                return;
            }

            if (CoverImage != null)
            {
                // The upload must come before CreateAsync, since the created post carries the
                // media id.
                BlogPost.CoverImageMediaId = await BlogPostCoverImageAndTags.UploadCoverImageAsync(MediaDescriptorAdminAppService, CoverImage);
            }

            var blogPost = await BlogPostAdminAppService.CreateAsync(BlogPost);
            // Tags need the new post's id, so they are set only after creation. If this step
            // throws, the post stays created and the navigation is skipped.
            await BlogPostCoverImageAndTags.SetTagsAsync(EntityTagAdminAppService, blogPost.Id, Tags);

            NavigationManager.NavigateTo($"{CulturePrefix}/Cms/BlogPosts");
        }
        catch (Exception ex)
        {
            // Errors from validation, upload, creation or tags all end here, and the page stays
            // where it is.
            await HandleErrorAsync(ex);
        }
    }
}
