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
    /// Empty when no culture route segment is present, so navigation goes to "/Cms/BlogPosts".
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
        
        // Preview URL points at the media endpoint by id; it is not refreshed after a new file is
        // picked.
        var coverImage = BlogPost.CoverImageMediaId.HasValue 
            ? $"/api/cms-kit/media/{BlogPost.CoverImageMediaId}" 
            : null;
        CoverImageUrl = coverImage;
    }
    
    protected virtual void OnTitleChanged(string value)
    {
        if (BlogPost == null)
        {
            return;
        }

        BlogPost.Title = value;
        // Editing the title always overwrites the slug, discarding any slug typed by hand; only
        // spaces become hyphens, so "My Post" gives "My-Post".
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

    protected virtual void OnCoverImageChangedAsync(IBrowserFile? file)
    {
        CoverImage = file;
    }

    protected virtual void RemoveCoverImageAsync()
    {
        if (BlogPost != null)
        {
            // Clearing the id hides the preview block in the markup and, once saved, detaches the
            // cover, unless a new file was also picked.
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
            // _form is set by @ref only after the form renders, which happens once BlogPost is
            // loaded.
            if (_form != null)
            {
                await _form.Validate();
                if (!_form.IsValid)
                {
                    return;
                }
            }

            if (CoverImage != null)
            {
                await using var memoryStream = new MemoryStream();
                // OpenReadStream throws once the file exceeds the 10 MB limit given here, and the
                // catch below reports it through HandleErrorAsync.
                await using var fileStream = CoverImage.OpenReadStream(1024 * 1024 * 10); // Max file size 10MB

                await fileStream.CopyToAsync(memoryStream);
                // The copy leaves the stream at its end, so it is rewound before being wrapped,
                // otherwise the upload would send no bytes.
                memoryStream.Position = 0;

                var createMediaInput = new CreateMediaInputWithStream()
                {
                    Name = CoverImage.Name,
                    File = new RemoteStreamContent(
                        stream: memoryStream,
                        fileName: CoverImage.Name
                    )
                };

                // The new media id replaces any earlier cover before the post is saved, so the
                // update stores the fresh image.
                BlogPost.CoverImageMediaId = (await MediaDescriptorAdminAppService.CreateAsync("BlogPost", createMediaInput)).Id;
            }

            await BlogPostAdminAppService.UpdateAsync(Id, BlogPost);
            
            // Tags are only sent when the field has text; clearing the field leaves the stored
            // tags unchanged rather than removing them.
            if (!string.IsNullOrWhiteSpace((string?)Tags))
            {
                // Tag'leri kaydet
                await EntityTagAdminAppService.SetEntityTagsAsync(new EntityTagSetDto
                {
                    EntityId = Id.ToString(),
                    EntityType = "BlogPost",
                    Tags = Tags.Split(",")
                        .Select(t => t.Trim())
                        .Where(t => !string.IsNullOrEmpty(t))
                        .ToList()
                });
            }

            NavigationManager.NavigateTo($"{CulturePrefix}/Cms/BlogPosts");
        }
        catch (Exception ex)
        {
            await HandleErrorAsync(ex);
        }
    }
}
