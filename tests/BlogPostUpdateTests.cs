/*
 * Tests the edit page of the seeded live post. It covers loading the post's fields, tags and
 * cover, saving changes that include a new cover and new tags, and removing the cover. It also
 * covers blocking an empty title and keeping the user's input when the server refuses the save.
 * Tests open the page through RenderLivePost. They read field values through Input, which returns
 * at once, so callers wrap it in WaitForAssertion when a value may still change.
 */
using Ixtetor.CmsKit.Admin.Blogs;
using Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor.Pages.CmsKit;
using Ixtetor.CmsKit.Server;
using Ixtetor.CmsKit.Tags;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.DependencyInjection;

namespace Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor.Tests;

public class BlogPostUpdateTests : PageTestContext
{
    private static readonly Guid LivePost = Guid.Parse("00000000-0000-0000-0000-000000000102");

    private IRenderedComponent<ContainerFragment> RenderLivePost()
    {
        // The Id route parameter selects the post to edit.
        var cut = RenderPage<BlogPostUpdate>(("Id", LivePost));
        // The found button is not used. The lookup is there so the loaded form, with its Submit
        // button, is present before the test reads or fills fields.
        Element(cut, "button", button => button.TextContent.Trim() == "Submit");
        return cut;
    }

    // It doesn't wait for the field, so that WaitForAssertion can retry it.
    private static string Input(IRenderedComponent<ContainerFragment> cut, string label) =>
        cut.FindAll(".mud-input-control").Last(control => control.QuerySelector("label")?.TextContent.Trim().StartsWith(label) == true)
            .QuerySelector("input")!.GetAttribute("value") ?? string.Empty;

    /// <summary>
    /// Reads the stored live post anew on each call, so asserts see what the save wrote.
    /// </summary>
    private Task<BlogPostDto> PostAsync() => Server<IBlogPostAdminAppService>().GetAsync(LivePost);

    [Fact]
    public void Shows_the_post_with_its_tags_and_cover()
    {
        var cut = RenderLivePost();

        Assert.Equal("Live post", Input(cut, "Title"));
        Assert.Equal("live-post", Input(cut, "Slug"));
        // The tags field shows the post's tags as text, and the seeded post has only the one tag.
        Assert.Equal("red", Input(cut, "Tags"));
        // The cover preview points at the media endpoint with the cover's media id in the path.
        Assert.Equal("/api/cms-kit/media/00000000-0000-0000-0000-000000000901", cut.Find("img").GetAttribute("src"));
    }

    [Fact]
    public async Task Saves_fields_tags_and_a_new_cover()
    {
        var cover = new byte[] { 9, 8, 7 };
        var cut = RenderLivePost();
        Fill(cut, "Title", "Fresh news today");
        // Editing the title regenerates the slug on rerender, with spaces turned into hyphens and
        // case kept, so the new slug is waited for.
        cut.WaitForAssertion(() => Assert.Equal("Fresh-news-today", Input(cut, "Slug")));
        Fill(cut, "Content", "Body");
        Fill(cut, "Tags", "green, blue");
        cut.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary(cover, "new.png"));
        cut.WaitForAssertion(() => Assert.Contains("new.png", cut.Markup));
        Click(cut, "Submit");

        cut.WaitForAssertion(() => Assert.EndsWith("/Cms/BlogPosts", Uri));
        var post = await PostAsync();
        Assert.Equal(("Fresh news today", "Fresh-news-today", "Body"), (post.Title, post.Slug, post.Content));
        Assert.Equal(cover, Server<MediaDescriptorAdminAppService>().GetContent(post.CoverImageMediaId!.Value)!.Value.Content);
        var tags = await Server<ITagAppService>().GetAllRelatedTagsAsync("BlogPost", LivePost.ToString());
        // The typed tags replace the old one entirely, and the names are sorted before comparing.
        Assert.Equal(["blue", "green"], tags.Select(tag => tag.Name).Order());
    }

    [Fact]
    public async Task Removing_the_cover_clears_it_on_save()
    {
        var cut = RenderLivePost();
        Click(cut, "Remove cover image");
        // Removing the cover clears only the preview at first; the stored media id is cleared on
        // submit.
        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll("img")));
        Click(cut, "Submit");

        cut.WaitForAssertion(() => Assert.EndsWith("/Cms/BlogPosts", Uri));
        Assert.Null((await PostAsync()).CoverImageMediaId);
    }

    [Fact]
    public async Task An_empty_title_is_stopped_by_the_form()
    {
        var cut = RenderLivePost();
        // An empty string clears the required title, so the form's validation blocks the submit.
        Fill(cut, "Title", "");
        Click(cut, "Submit");

        cut.WaitForAssertion(() => Assert.NotEmpty(cut.FindAll(".mud-input-error")));
        // The stored title is unchanged and no navigation happened, so nothing reached the server.
        Assert.Equal("Live post", (await PostAsync()).Title);
        Assert.DoesNotContain("/Cms/BlogPosts", Uri);
    }

    [Fact]
    public async Task A_refused_save_shows_the_error_and_keeps_the_form()
    {
        var cut = RenderLivePost();
        // Deleting the post behind the open form makes the server refuse the following save.
        await Server<IBlogPostAdminAppService>().DeleteAsync(LivePost);
        Fill(cut, "Title", "Too late");
        Click(cut, "Submit");

        cut.WaitForAssertion(() => Assert.Contains($"There is no blog post with id {LivePost}", cut.Find(".mud-dialog").TextContent));
        // The typed title survives the error dialog, so the user's edit is not lost.
        Assert.Equal("Too late", Input(cut, "Title"));
        Assert.DoesNotContain("/Cms/BlogPosts", Uri);
    }
}
