using Microsoft.AspNetCore.Components.Forms;
using Ixtetor.CmsKit.Admin.MediaDescriptors;
using Ixtetor.CmsKit.Admin.Tags;
using Ixtetor.Vcp.Content;

namespace Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor.Pages.CmsKit;

/// <summary>
/// The cover image upload and the tag save that BlogPostCreate and BlogPostUpdate share.
/// </summary>
internal static class BlogPostCoverImageAndTags
{
    /// <summary>
    /// Uploads the picked cover image and returns its media id.
    /// </summary>
    public static async Task<Guid> UploadCoverImageAsync(IMediaDescriptorAdminAppService mediaDescriptorAdminAppService, IBrowserFile coverImage)
    {
        await using var memoryStream = new MemoryStream();
        // OpenReadStream throws once the file exceeds the 10 MB limit given here, and the
        // pages report it through HandleErrorAsync.
        await using var fileStream = coverImage.OpenReadStream(1024 * 1024 * 10); // Max file size 10MB

        await fileStream.CopyToAsync(memoryStream);
        // The copy leaves the stream at its end, so it is rewound before being wrapped,
        // otherwise the upload would send no bytes.
        memoryStream.Position = 0;

        var createMediaInput = new CreateMediaInputWithStream()
        {
            Name = coverImage.Name,
            File = new RemoteStreamContent(
                stream: memoryStream,
                fileName: coverImage.Name
            )
        };

        return (await mediaDescriptorAdminAppService.CreateAsync("BlogPost", createMediaInput)).Id;
    }

    /// <summary>
    /// Sets the blog post's tags from the comma separated field. Tags are only sent when the field
    /// has text, so on update clearing the field leaves the stored tags unchanged rather than removing them.
    /// </summary>
    public static async Task SetTagsAsync(IEntityTagAdminAppService entityTagAdminAppService, Guid blogPostId, string? tags)
    {
        if (!string.IsNullOrWhiteSpace(tags))
        {
            // Tag'leri kaydet
            await entityTagAdminAppService.SetEntityTagsAsync(new EntityTagSetDto
            {
                EntityId = blogPostId.ToString(),
                EntityType = "BlogPost",
                Tags = tags.Split(",")
                    .Select(t => t.Trim())
                    .Where(t => !string.IsNullOrEmpty(t))
                    .ToList()
            });
        }
    }
}
