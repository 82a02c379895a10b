/*
 * Drives the URL forwarding dialog through creating a pattern rule, editing it and deleting it.
 * While the dialog is open, its test field applies the source pattern to the test input and shows
 * either the rewritten URL or a no-match message, so the rule can be tried before it is saved. The
 * seed holds one rule, and that is what is left at the end.
 */
using Ixtetor.CmsKit.Admin.UrlShorting;
using Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor.Pages.CmsKit;

namespace Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor.Tests;

public class UrlForwardingManagementTests : PageTestContext
{
    [Fact]
    public async Task Creates_a_pattern_rule_testing_it_then_edits_and_deletes_it()
    {
        var cut = RenderPage<UrlForwardingManagement>();
        Click(cut, "Forward a URL");
        // The source has a capture group that the target reuses as $1.
        Fill(cut, "Source", "^/blog/(\\d+)$");
        Fill(cut, "Target", "/posts/$1");
        // Ticks the dialog's checkbox; the saved rule later reads back with IsRegex set.
        Element(cut, ".mud-dialog .mud-checkbox", _ => true).QuerySelector("input")!.Change(true);
        // Upper-case input still yields /posts/42, so matching ignores case.
        Fill(cut, "Test input", "/BLOG/42");
        cut.WaitForAssertion(() => Assert.Equal("/posts/42", TestOutput(cut)));
        // An unbalanced pattern gives the no-match message rather than an error.
        Fill(cut, "Source", "^/blog/(");
        cut.WaitForAssertion(() => Assert.Equal("The test input doesn't match the source.", TestOutput(cut)));
        Fill(cut, "Source", "^/blog/(\\d+)$");
        // With a valid pattern, input it doesn't match gives the same message.
        Fill(cut, "Test input", "/news/42");
        cut.WaitForAssertion(() => Assert.Equal("The test input doesn't match the source.", TestOutput(cut)));
        Click(cut, "Save");

        cut.WaitForAssertion(() => Assert.Contains("/posts/$1", cut.Find("tbody").TextContent));
        var rules = Server<IUrlShortingAdminAppService>();
        // Filtering on blog finds only the new rule, which was saved as a pattern.
        Assert.True((await rules.GetListAsync(new GetShortenedUrlListInput { ShortenedUrlFilter = "blog" })).Items.Single().IsRegex);

        ClickRowAction(cut, "/posts/$1", "Edit");
        Fill(cut, "Target", "/articles/$1");
        Click(cut, "Save");
        cut.WaitForAssertion(() => Assert.Contains("/articles/$1", cut.Find("tbody").TextContent));

        ClickRowAction(cut, "/articles/$1", "Delete");
        Click(cut, "Delete");
        cut.WaitForAssertion(() => Assert.DoesNotContain("/articles/$1", cut.Find("tbody").TextContent));
        // Only the seeded rule remains.
        Assert.Equal(1, (await rules.GetListAsync(new GetShortenedUrlListInput())).TotalCount);
    }

    /// <summary>
    /// Like Input in the poll tests, it doesn't wait, so WaitForAssertion can retry it until the
    /// output field shows the expected value.
    /// </summary>
    private static string? TestOutput(IRenderedComponent<ContainerFragment> cut) =>
        cut.FindAll(".mud-dialog .mud-input-control").Last(control => control.TextContent.Contains("Test output"))
            .QuerySelector("input")!.GetAttribute("value");
}
