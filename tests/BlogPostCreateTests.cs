/*
 * Covers the create page for blog posts. One test submits a full post with a chosen blog, an
 * uploaded cover file and comma-separated tags. The other submits without a title and is blocked
 * by validation. Navigation to the post list serves as the sign that saving finished. After that,
 * the tests read the stored post, its cover media and its tags back from the server services.
 */
using Ixtetor.CmsKit.Admin.Blogs;
using Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor.Pages.CmsKit;
using Ixtetor.CmsKit.Server;
using Ixtetor.CmsKit.Tags;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.DependencyInjection;

namespace Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor.Tests;

public class BlogPostCreateTests : PageTestContext
{
    private static readonly Guid Beta = Guid.Parse("00000000-0000-0000-0000-000000000002");

    /// <summary>
    /// Reads the post list from the admin service and turns its items into a List, so tests can
    /// count or search them.
    /// </summary>
    private Task<List<BlogPostListDto>> PostsAsync() =>
        Server<IBlogPostAdminAppService>().GetListAsync(new BlogPostGetListInput()).ContinueWith(task => task.Result.Items.ToList());

    [Fact]
    public async Task Creates_a_post_with_a_cover_image_and_tags()
    {
        var cover = new byte[] { 137, 80, 78, 71, 1, 2 };
        var cut = RenderPage<BlogPostCreate>();
        Choose(cut, ".mud-select", select => select.TextContent.Contains("Blog"), "Beta");
        cut.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary(cover, "cover.png"));
        // The upload is handled asynchronously, so the test waits until the file name is shown
        // before it fills the other fields.
        cut.WaitForAssertion(() => Assert.Contains("cover.png", cut.Markup));
        Fill(cut, "Title", "My first post");
        Fill(cut, "Short description", "Short");
        Fill(cut, "Tags", "red, blue");
        Click(cut, "Submit");

        cut.WaitForAssertion(() => Assert.EndsWith("/Cms/BlogPosts", Uri));
        var id = (await PostsAsync()).Single(post => post.Title == "My first post").Id;
        var post = await Server<IBlogPostAdminAppService>().GetAsync(id);
        // The slug is derived from the title by turning spaces into hyphens and keeping case: "My
        // first post" becomes "My-first-post".
        Assert.Equal((Beta, "My-first-post", "Short"), (post.BlogId, post.Slug, post.ShortDescription));
        Assert.Equal(cover, Server<MediaDescriptorAdminAppService>().GetContent(post.CoverImageMediaId!.Value)!.Value.Content);
        var tags = await Server<ITagAppService>().GetAllRelatedTagsAsync("BlogPost", id.ToString());
        // The input "red, blue" is expected to be split on the comma and trimmed into two names.
        // They are sorted before comparing, so the order in which the service returns tags does
        // not matter.
        Assert.Equal(["blue", "red"], tags.Select(tag => tag.Name).Order());
    }

    [Fact]
    public async Task Without_a_title_the_form_stops_the_creation()
    {
        var cut = RenderPage<BlogPostCreate>();
        Fill(cut, "Short description", "Short");
        Click(cut, "Submit");

        cut.WaitForAssertion(() => Assert.NotEmpty(cut.FindAll(".mud-input-error")));
        // Four is the seeded post count, so the blocked submit added nothing.
        Assert.Equal(4, (await PostsAsync()).Count);
        Assert.DoesNotContain("/Cms/BlogPosts", Uri);
    }
}
