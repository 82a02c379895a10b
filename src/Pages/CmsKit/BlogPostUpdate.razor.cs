/*
 * Loads the post for Id into an editable update DTO. It also loads the post's tags as one
 * comma-separated string and builds a preview URL for its current cover image. The title and slug
 * handlers replace spaces in the slug, and the cover image can be replaced by a picked file or
 * cleared. Saving validates the form, uploads any new image, updates the post, sets its tags and
 * returns to the blog post list. Any exception goes to HandleErrorAsync.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Ixtetor.CmsKit.Admin.Blogs;
using Ixtetor.CmsKit.Admin.MediaDescriptors;
using Ixtetor.CmsKit.Admin.Tags;
using Ixtetor.CmsKit.Tags;
using MudBlazor;
using Ixtetor.Vcp.Content;

namespace Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor.Pages.CmsKit;

[Authorize("CmsKit.BlogPosts.Update")]
public partial class BlogPostUpdate
{
    [Parameter]
    public string? Culture { get; set; }

    [Parameter]
    public Guid Id { get; set; }

    /// <summary>
    /// A null or empty culture gives no prefix, so "en" leads to "/en/Cms/BlogPosts" and none to
    /// "/Cms/BlogPosts".
    /// </summary>
    protected string CulturePrefix => !string.IsNullOrEmpty(Culture) ? $"/{Culture}" : string.Empty;

    MudForm _form = null!;

    [Inject] protected NavigationManager NavigationManager { get; set; } = null!;
    [Inject] protected IBlogPostAdminAppService BlogPostAdminAppService { get; set; } = null!;
    [Inject] protected IMediaDescriptorAdminAppService MediaDescriptorAdminAppService { get; set; } = null!;
    [Inject] protected IEntityTagAdminAppService EntityTagAdminAppService { get; set; } = null!;
    [Inject] protected Ixtetor.CmsKit.Tags.ITagAppService TagAppService { get; set; } = null!;
    
    protected UpdateBlogPostDto? BlogPost { get; set; }
    protected IBrowserFile? CoverImage { get; set; }
    protected string? CoverImageUrl { get; set; }
    protected string? Tags { get; set; }

    protected override async Task OnInitializedAsync()
    {
        var blogPostDto = await BlogPostAdminAppService.GetAsync(Id);
        BlogPost = ObjectMapper.Map<BlogPostDto, UpdateBlogPostDto>(blogPostDto);
        var tags = await TagAppService.GetAllRelatedTagsAsync("BlogPost", Id.ToString());
        Tags = string.Join(",", tags.Select(x => x.Name));
        
        CoverImageUrl = BlogPost.CoverImageMediaId.HasValue 
            ? $"/api/cms-kit/media/{BlogPost.CoverImageMediaId}" 
            : null;
    }
    
    protected virtual void OnTitleChanged(string value)
    {
        if (BlogPost == null)
        {
            return;
        }

        BlogPost.Title = value;
        // Each title edit overwrites any slug typed before, so "My First Post" gives
        // "My-First-Post"; only spaces are replaced.
        BlogPost.Slug = value.Replace(" ", "-");
    }

    protected virtual void OnSlugChanged(string value)
    {
        if (BlogPost == null)
        {
            return;
        }

        BlogPost.Slug = value.Replace(" ", "-");
    }

    protected virtual void OnCoverImageChanged(IBrowserFile? file)
    {
        CoverImage = file;
    }

    protected virtual void RemoveCoverImage()
    {
        if (BlogPost != null)
        {
            // Clearing the id is what drops the image when the post is saved; clearing the URL
            // hides the preview.
            BlogPost.CoverImageMediaId = null;
            CoverImageUrl = null;
        }
    }

    protected virtual async Task UpdateBlogPostAsync()
    {
        if (BlogPost == null)
        {
            return;
        }

        try
        {
            // When _form is null, validation is skipped and the save goes ahead.
            if (_form != null)
            {
                await _form.Validate();
                if (!_form.IsValid)
                {
                    return;
                }
            }

            // The upload runs before UpdateAsync so that the new media id is saved with the post.
            if (CoverImage != null)
            {
                BlogPost.CoverImageMediaId = await BlogPostCoverImageAndTags.UploadCoverImageAsync(MediaDescriptorAdminAppService, CoverImage);
            }

            await BlogPostAdminAppService.UpdateAsync(Id, BlogPost);
            // Tags are set only after the post update succeeds, so a failure here reaches the
            // catch with the post already saved.
            await BlogPostCoverImageAndTags.SetTagsAsync(EntityTagAdminAppService, Id, Tags);

            NavigationManager.NavigateTo($"{CulturePrefix}/Cms/BlogPosts");
        }
        catch (Exception ex)
        {
            await HandleErrorAsync(ex);
        }
    }
}
