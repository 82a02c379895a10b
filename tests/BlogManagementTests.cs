/*
 * Drives the blog management page through its UI and then checks the results through the
 * server-side services. Each test renders a fresh page and acts through label-based helpers.
 * Because saves finish asynchronously, each test waits for the rerender before it asserts. The
 * tests rely on the seeded data: blog Alpha has two posts, Beta has two, there are four posts in
 * all, and Alpha's features include Comments, Ratings and Reactions.
 */
using Ixtetor.CmsKit.Admin.Blogs;
using Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor.Pages.CmsKit;

namespace Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor.Tests;

public class BlogManagementTests : PageTestContext
{
    /// <summary>
    /// Fixed ids of the seeded blogs, so the tests can look them up on the server without reading
    /// the table.
    /// </summary>
    private static readonly Guid Alpha = Guid.Parse("00000000-0000-0000-0000-000000000001");
    private static readonly Guid Beta = Guid.Parse("00000000-0000-0000-0000-000000000002");

    [Fact]
    public void Creates_and_edits_a_blog()
    {
        var cut = RenderPage<BlogManagement>();
        Click(cut, "New blog");
        Fill(cut, "Name", "Gamma");
        Fill(cut, "Slug", "gamma");
        Click(cut, "Save");
        // The save completes asynchronously, so the check retries until the new row shows up in
        // the table body.
        cut.WaitForAssertion(() => Assert.Contains("gamma", cut.Find("tbody").TextContent));

        ClickRowAction(cut, "Gamma", "Edit");
        Fill(cut, "Name", "Delta");
        Click(cut, "Save");
        cut.WaitForAssertion(() => Assert.Contains("Delta", cut.Find("tbody").TextContent));
        // This runs after the wait above, so the old name must be gone from the refreshed table; a
        // second, stale row would fail it.
        Assert.DoesNotContain("Gamma", cut.Find("tbody").TextContent);
    }

    [Fact]
    public async Task Saves_features_with_an_unavailable_global_feature_disabled_and_off()
    {
        var cut = RenderPage<BlogManagement>();
        ClickRowAction(cut, "Alpha", "Features");
        // Reactions is expected to be turned off globally, so its checkbox renders with a disabled
        // input that the user cannot tick.
        var reactions = Element(cut, ".mud-dialog .mud-checkbox", box => box.TextContent.Contains("Reactions"));
        Assert.NotNull(reactions.QuerySelector("input[disabled]"));
        Element(cut, ".mud-dialog .mud-checkbox", box => box.TextContent.Contains("Ratings")).QuerySelector("input")!.Change(false);
        Click(cut, "Save");

        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll(".mud-dialog")));
        // The server is read only after the dialog has closed, so the save is finished. Reactions
        // must be stored as off even though it could not be toggled, Ratings is off from the
        // toggle, and Comments keeps its on state.
        var features = await Server<IBlogFeatureAdminAppService>().GetListAsync(Alpha);
        Assert.False(features.Single(f => f.FeatureName == "CmsKit.Reactions").IsEnabled);
        Assert.False(features.Single(f => f.FeatureName == "CmsKit.Ratings").IsEnabled);
        Assert.True(features.Single(f => f.FeatureName == "CmsKit.Comments").IsEnabled);
    }

    [Fact]
    public async Task Deleting_a_blog_moves_its_posts_to_the_chosen_blog()
    {
        var cut = RenderPage<BlogManagement>();
        ClickRowAction(cut, "Alpha", "Delete");
        // The delete dialog reports Alpha's two seeded posts and keeps Delete disabled until a
        // target blog is chosen.
        cut.WaitForAssertion(() => Assert.Contains("This blog has 2 blog post(s)", cut.Markup));
        Assert.True(Element(cut, "button", b => b.TextContent.Trim() == "Delete").HasAttribute("disabled"));

        Choose(cut, ".mud-dialog .mud-select", _ => true, "Beta");
        Click(cut, "Delete");

        cut.WaitForAssertion(() => Assert.DoesNotContain("Alpha", cut.Find("tbody").TextContent));
        // Beta starts with two posts, and moving Alpha's two gives 2 + 2 = 4.
        Assert.Equal(4, (await Server<IBlogAdminAppService>().GetAsync(Beta)).BlogPostCount);
    }

    [Fact]
    public async Task Deleting_a_blog_can_delete_its_posts()
    {
        var cut = RenderPage<BlogManagement>();
        ClickRowAction(cut, "Alpha", "Delete");
        // With the delete-all option, no target blog is needed, so Delete can be clicked without
        // choosing one.
        Element(cut, ".mud-dialog .mud-radio", radio => radio.TextContent.Contains("Delete all")).QuerySelector("input")!.Click();
        Click(cut, "Delete");

        cut.WaitForAssertion(() => Assert.DoesNotContain("Alpha", cut.Find("tbody").TextContent));
        // Beta keeps only its own two posts and the total falls from four to two, so Alpha's posts
        // were deleted rather than moved.
        Assert.Equal(2, (await Server<IBlogAdminAppService>().GetAsync(Beta)).BlogPostCount);
        Assert.Equal(2, (await Server<IBlogPostAdminAppService>().GetListAsync(new BlogPostGetListInput())).TotalCount);
    }
}
