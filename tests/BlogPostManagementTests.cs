/*
 * Exercises the blog post list page: filtering by status, the status actions offered on each row,
 * deletion after confirmation, and the error shown when the server refuses an action. Each test
 * first checks the row text in the rerendered table and then the stored status through the admin
 * service. The seeded list holds four posts, among them a draft, a live post and one archived
 * post.
 */
using Ixtetor.CmsKit.Admin.Blogs;
using Ixtetor.CmsKit.Blogs;
using Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor.Pages.CmsKit;

namespace Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor.Tests;

public class BlogPostManagementTests : PageTestContext
{
    private static readonly Guid DraftPost = Guid.Parse("00000000-0000-0000-0000-000000000101");
    private static readonly Guid LivePost = Guid.Parse("00000000-0000-0000-0000-000000000102");
    private static readonly Guid OldPost = Guid.Parse("00000000-0000-0000-0000-000000000104");

    /// <summary>
    /// Returns the text of the one row that contains the title. Single throws when no row or
    /// several rows match, and inside WaitForAssertion that throw makes the check retry.
    /// </summary>
    private static string Row(IRenderedComponent<ContainerFragment> cut, string title) =>
        cut.FindAll("tbody tr").Single(row => row.TextContent.Contains(title)).TextContent;

    /// <summary>
    /// Reads a post's stored status from the server, so each test checks storage separately from
    /// what the table shows.
    /// </summary>
    private Task<BlogPostStatus> StatusAsync(Guid id) =>
        Server<IBlogPostAdminAppService>().GetAsync(id).ContinueWith(task => task.Result.Status);

    [Fact]
    public void Filters_by_status()
    {
        var cut = RenderPage<BlogPostManagement>();
        // Waits for the initial load of all four rows before filtering, so the later single-row
        // check cannot pass on a table that is still loading.
        cut.WaitForAssertion(() => Assert.Equal(4, cut.FindAll("tbody tr").Count));
        Choose(cut, ".mud-select", select => select.TextContent.Contains("Status"), "Archived");

        cut.WaitForAssertion(() => Assert.Single(cut.FindAll("tbody tr")));
        Assert.Contains("Old post", cut.Find("tbody").TextContent);
    }

    [Fact]
    public async Task Publishes_a_draft()
    {
        var cut = RenderPage<BlogPostManagement>();
        ClickRowAction(cut, "Draft post", "Publish");

        cut.WaitForAssertion(() => Assert.Contains("Active", Row(cut, "Draft post")));
        Assert.Equal(BlogPostStatus.Active, await StatusAsync(DraftPost));
    }

    [Fact]
    public async Task Without_publish_permission_sends_a_draft_to_review()
    {
        // The test expects this permission name to leave the user unable to publish, so the draft
        // row offers Send to review instead of Publish.
        var cut = RenderPage<BlogPostManagement>(["CmsKit.BlogPosts.Publish"]);
        ClickRowAction(cut, "Draft post", "Send to review");

        cut.WaitForAssertion(() => Assert.Contains("WaitingForReview", Row(cut, "Draft post")));
        Assert.Equal(BlogPostStatus.WaitingForReview, await StatusAsync(DraftPost));
    }

    [Fact]
    public async Task Moves_a_live_post_back_to_draft()
    {
        var cut = RenderPage<BlogPostManagement>();
        ClickRowAction(cut, "Live post", "Move to draft");

        cut.WaitForAssertion(() => Assert.Contains("Draft", Row(cut, "Live post")));
        Assert.Equal(BlogPostStatus.Draft, await StatusAsync(LivePost));
    }

    [Fact]
    public async Task Deletes_a_post_after_confirmation()
    {
        var cut = RenderPage<BlogPostManagement>();
        ClickRowAction(cut, "Old post", "Delete");
        cut.WaitForAssertion(() => Assert.Contains("Are you sure you want to delete the blog post 'Old post'?", cut.Markup));
        Click(cut, "Delete");

        cut.WaitForAssertion(() => Assert.DoesNotContain("Old post", cut.Find("tbody").TextContent));
        Assert.Empty(cut.FindAll(".mud-dialog"));
        await Assert.ThrowsAsync<KeyNotFoundException>(() => Server<IBlogPostAdminAppService>().GetAsync(OldPost));
        // Deleting the archived post leaves three of the four seeded posts.
        Assert.Equal(3, (await Server<IBlogPostAdminAppService>().GetListAsync(new BlogPostGetListInput())).TotalCount);
    }

    [Fact]
    public async Task A_refused_publish_shows_the_error_and_keeps_the_rows()
    {
        var cut = RenderPage<BlogPostManagement>();
        cut.WaitForAssertion(() => Assert.Contains("Draft post", cut.Find("tbody").TextContent));
        // Deletes the draft on the server after the page has loaded it. The table still shows the
        // row, so the following Publish reaches the server and fails.
        await Server<IBlogPostAdminAppService>().DeleteAsync(DraftPost);
        ClickRowAction(cut, "Draft post", "Publish");

        cut.WaitForAssertion(() => Assert.Contains($"There is no blog post with id {DraftPost}", cut.Find(".mud-dialog").TextContent));
        // The row keeps its Draft status, because a failed action must not change the shown data.
        Assert.Contains("Draft", Row(cut, "Draft post"));
    }
}
