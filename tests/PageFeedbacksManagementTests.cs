/*
 * Tests the page feedback page. It covers combining its filters; viewing, editing and deleting one
 * feedback; and saving the notification mail addresses for the default and for each entity type.
 * The seed has two feedbacks: one on the home page, which is useful and unhandled, and one on the
 * live blog post, which is handled.
 */
using Ixtetor.CmsKit.Admin.PageFeedbacks;
using Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor.Pages.CmsKit;

namespace Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor.Tests;

public class PageFeedbacksManagementTests : PageTestContext
{
    [Fact]
    public void Filters_by_handled_useful_url_entity_type_and_entity_id()
    {
        var cut = RenderPage<PageFeedbacksManagement>();
        // Each step adds to the filters left by the previous one, so a step first resets a filter
        // to - before it sets the next.
        AssertRowsAfter(cut, () => { }, "/blog/live-post", "/home");
        AssertRowsAfter(cut, () => Select(cut, "Handled", "Yes"), "/blog/live-post");
        AssertRowsAfter(cut, () => { Select(cut, "Handled", "-"); Select(cut, "Useful", "Yes"); }, "/home");
        AssertRowsAfter(cut, () => { Select(cut, "Useful", "-"); Fill(cut, "URL", "live"); }, "/blog/live-post");
        AssertRowsAfter(cut, () => { Fill(cut, "URL", ""); Select(cut, "Entity type", "Page"); }, "/home");
        // The Page type filter is still set, so adding the blog post's entity id matches nothing
        // and no URLs are expected.
        AssertRowsAfter(cut, () => Fill(cut, "Entity ID", "live-post"));
    }

    [Fact]
    public async Task Views_edits_and_deletes_a_feedback()
    {
        var cut = RenderPage<PageFeedbacksManagement>();
        ClickRowAction(cut, "/home", "View");
        // The feedback text may sit in an input's value or in a textarea's content, so both are
        // accepted.
        cut.WaitForAssertion(() => Assert.Contains(cut.FindAll(".mud-dialog input, .mud-dialog textarea"), input => input.GetAttribute("value") == "Nice" || input.TextContent == "Nice"));
        Click(cut, "Close");

        ClickRowAction(cut, "/home", "Edit");
        // Picks the Handled checkbox whose input is enabled, skipping any disabled one that
        // matches the same text.
        Element(cut, ".mud-dialog .mud-checkbox", box => box.TextContent.Contains("Handled") && box.QuerySelector("input[disabled]") == null)
            .QuerySelector("input")!.Change(true);
        Fill(cut, "Admin note", "Thanks");
        Click(cut, "Save");
        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll(".mud-dialog")));
        var feedbacks = Server<IPageFeedbackAdminAppService>();
        var home = (await feedbacks.GetListAsync(new GetPageFeedbackListInput { Url = "/home" })).Items.Single();
        Assert.True(home.IsHandled);
        Assert.Equal("Thanks", home.AdminNote);

        ClickRowAction(cut, "/home", "Delete");
        Click(cut, "Delete");
        cut.WaitForAssertion(() => Assert.DoesNotContain("/home", cut.Find("tbody").TextContent));
        // Deleting the home feedback leaves one of the two entries.
        Assert.Equal(1, (await feedbacks.GetListAsync(new GetPageFeedbackListInput())).TotalCount);
    }

    [Fact]
    public async Task Saves_the_mail_settings_for_the_default_and_for_an_entity_type()
    {
        var cut = RenderPage<PageFeedbacksManagement>();
        Click(cut, "Mail settings");
        // Each row of the mail settings dialog starts with its entity type, and Default is the row
        // whose setting has no entity type.
        Element(cut, ".mud-dialog tbody tr", row => row.TextContent.StartsWith("Default")).QuerySelector("input")!.Change("all@example.com");
        Element(cut, ".mud-dialog tbody tr", row => row.TextContent.StartsWith("Page")).QuerySelector("input")!.Change("pages@example.com");
        Click(cut, "Save");

        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll(".mud-dialog")));
        var settings = await Server<IPageFeedbackAdminAppService>().GetSettingsAsync();
        Assert.Equal("all@example.com", settings.Single(setting => setting.EntityType == null).EmailAddresses);
        Assert.Equal("pages@example.com", settings.Single(setting => setting.EntityType == "Page").EmailAddresses);
        // The BlogPost row was left empty, so its stored addresses stay null.
        Assert.Null(settings.Single(setting => setting.EntityType == "BlogPost").EmailAddresses);
    }

    /// <summary>
    /// Matches the select by its exact trimmed label rather than by containment.
    /// </summary>
    private static void Select(IRenderedComponent<ContainerFragment> cut, string label, string item) =>
        Choose(cut, ".mud-select", select => select.QuerySelector("label")?.TextContent.Trim() == label, item);

    /// <summary>
    /// Sets the filters, searches, and waits for the rows' URLs.
    /// </summary>
    private static void AssertRowsAfter(IRenderedComponent<ContainerFragment> cut, Action setFilters, params string[] urls)
    {
        setFilters();
        Click(cut, "Search");
        // The rendered URLs are sorted but the expected ones are not, so callers must pass them
        // already in sorted order.
        cut.WaitForAssertion(() => Assert.Equal(urls, cut.FindAll("tbody a").Select(link => link.TextContent.Trim()).Order()));
    }
}
