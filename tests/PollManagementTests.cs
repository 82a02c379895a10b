/*
 * Drives the poll dialog of the management page: creating a poll with its options, editing,
 * deleting, showing results and copying the widget code. Each test acts on the rendered dialog and
 * then asks the poll app service what was stored. The seed holds one poll, Tea or coffee?, with
 * four votes split one to three, and the expected counts and percentages below follow from it.
 */
using Ixtetor.CmsKit.Admin.Polls;
using Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor.Pages.CmsKit;

namespace Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor.Tests;

public class PollManagementTests : PageTestContext
{
    /// <summary>
    /// Id of the seeded Tea or coffee? poll, fetched directly after it is edited.
    /// </summary>
    private static readonly Guid Drinks = Guid.Parse("00000000-0000-0000-0000-000000000a01");

    [Fact]
    public async Task Creates_a_poll_named_from_its_question_with_options_added_reordered_and_removed()
    {
        var cut = RenderPage<PollManagement>();
        Click(cut, "New poll");
        Fill(cut, "Question", "Best Pet Ever");
        // The name is derived from the question by lower-casing it and joining the words with
        // hyphens, as Best Pet Ever becomes best-pet-ever; the wait covers the asynchronous
        // update.
        cut.WaitForAssertion(() => Assert.Equal("best-pet-ever", Input(cut, "Name").GetAttribute("value")));
        foreach (var option in new[] { "Cat", "Dog", "Fish" })
        {
            // Each option is typed into the New option field and then added, so three rows build
            // up in order: Cat, Dog, Fish.
            Fill(cut, "New option", option);
            Click(cut, "Add new");
        }

        // In each option row, button 0 moves the option up, 1 moves it down and 2 removes it.
        OptionButton(cut, "Fish", 0).Click(); // up: Cat, Fish, Dog
        OptionButton(cut, "Cat", 1).Click(); // down: Fish, Cat, Dog
        OptionButton(cut, "Dog", 2).Click(); // remove
        Click(cut, "Save");

        cut.WaitForAssertion(() => Assert.Contains("best-pet-ever", cut.Find("tbody").TextContent));
        var polls = Server<IPollAdminAppService>();
        // Filtering on Pet matches only the new poll; Single fails if it was saved twice or not at
        // all.
        var id = (await polls.GetListAsync(new GetPollListInput { Filter = "Pet" })).Items.Single().Id;
        // The stored options keep the order set in the dialog.
        Assert.Equal(["Fish", "Cat"], (await polls.GetAsync(id)).PollOptions.Select(option => option.Text));
    }

    [Fact]
    public async Task A_poll_with_fewer_than_two_options_gives_the_warning_and_saves_nothing()
    {
        var cut = RenderPage<PollManagement>();
        Click(cut, "New poll");
        Fill(cut, "Question", "Lonely?");
        Fill(cut, "New option", "Yes");
        Click(cut, "Add new");
        Click(cut, "Save");

        // One option is below the minimum of two, so the warning shows and the store still holds
        // only the seeded poll.
        cut.WaitForAssertion(() => Assert.Contains("A poll needs at least two options.", cut.Markup));
        Assert.Equal(1, (await Server<IPollAdminAppService>().GetListAsync(new GetPollListInput())).TotalCount);
    }

    [Fact]
    public async Task Edits_and_deletes_a_poll()
    {
        var cut = RenderPage<PollManagement>();
        ClickRowAction(cut, "Tea or coffee?", "Edit");
        // Waits until the dialog has loaded the existing question, so Fill overwrites it rather
        // than an empty field.
        cut.WaitForAssertion(() => Assert.Equal("Tea or coffee?", Input(cut, "Question").GetAttribute("value")));
        Fill(cut, "Question", "Tea or juice?");
        Click(cut, "Save");
        cut.WaitForAssertion(() => Assert.Contains("Tea or juice?", cut.Find("tbody").TextContent));
        var polls = Server<IPollAdminAppService>();
        // Deriving keeps punctuation, so Tea or juice? gives tea-or-juice? with the question mark.
        Assert.Equal("tea-or-juice?", (await polls.GetAsync(Drinks)).Name);

        ClickRowAction(cut, "Tea or juice?", "Delete");
        Click(cut, "Delete");
        cut.WaitForAssertion(() => Assert.DoesNotContain("Tea or juice?", cut.Find("tbody").TextContent));
        // Deleting the seeded poll leaves none.
        Assert.Equal(0, (await polls.GetListAsync(new GetPollListInput())).TotalCount);
    }

    [Fact]
    public void Shows_results_with_counts_and_percentages_and_copies_the_widget_code()
    {
        var cut = RenderPage<PollManagement>();
        ClickRowAction(cut, "Tea or coffee?", "Show results");
        // Four votes split one and three give 1/4 = 25% and 3/4 = 75%.
        cut.WaitForAssertion(() => Assert.Contains("4 votes", cut.Find(".mud-dialog").TextContent));
        Assert.Contains("25% (1)", cut.Find(".mud-dialog").TextContent);
        Assert.Contains("75% (3)", cut.Find(".mud-dialog").TextContent);
        Click(cut, "Close");

        ClickRowAction(cut, "Tea or coffee?", "Copy widget code");
        cut.WaitForAssertion(() => Assert.Contains("The widget code is copied to the clipboard.", cut.Markup));
        // Loose JS interop records the call, so VerifyInvoke can read the text handed to the
        // clipboard: a widget tag holding the poll's code.
        Assert.Equal("[Widget Type=\"Poll\" Code=\"drinks01\"]", JSInterop.VerifyInvoke("navigator.clipboard.writeText").Arguments[0]);
    }

    // It doesn't wait for the field, so that WaitForAssertion can retry it.
    private static AngleSharp.Dom.IElement Input(IRenderedComponent<ContainerFragment> cut, string label) =>
        cut.FindAll(".mud-dialog .mud-input-control").Last(control => control.QuerySelector("label")?.TextContent.StartsWith(label) == true)
            .QuerySelector("input")!;

    /// <summary>
    /// The row must equal the option's text exactly, so Cat never matches another row; the index
    /// then picks the button.
    /// </summary>
    private static AngleSharp.Dom.IElement OptionButton(IRenderedComponent<ContainerFragment> cut, string option, int index) =>
        Element(cut, ".mud-dialog tr", row => row.TextContent.Trim() == option).QuerySelectorAll("button")[index];
}
