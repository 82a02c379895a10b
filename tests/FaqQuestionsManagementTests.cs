/*
 * Covers the question page of one FAQ section: creating, editing and deleting questions, and
 * moving a question up or down. It also covers the refusal when the first question is moved up and
 * form validation of an empty field. Billing starts with questions One and Two at orders 1 and 2.
 * The move test takes Shipping's three questions to share one order value, so their place comes
 * from list position.
 */
using Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor.Pages.CmsKit;
using Ixtetor.CmsKit.Server;

namespace Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor.Tests;

public class FaqQuestionsManagementTests : PageTestContext
{
    private static readonly Guid Billing = Guid.Parse("00000000-0000-0000-0000-000000000601");
    private static readonly Guid Shipping = Guid.Parse("00000000-0000-0000-0000-000000000602");
    private static readonly Guid One = Guid.Parse("00000000-0000-0000-0000-000000000701");
    private static readonly Guid Two = Guid.Parse("00000000-0000-0000-0000-000000000702");

    /// <summary>
    /// The section id is passed as a route parameter.
    /// </summary>
    private IRenderedComponent<ContainerFragment> RenderBilling() => RenderPage<FaqQuestionsManagement>(("SectionId", Billing));

    /// <summary>
    /// Reads a question from the store by id; Single throws if the question is gone.
    /// </summary>
    private FaqQuestion Stored(Guid id) => Server<CmsKitStore>().FaqQuestions.Single(question => question.Id == id);

    private List<FaqQuestion> InBilling() => Server<CmsKitStore>().FaqQuestions.Where(question => question.SectionId == Billing).ToList();

    /// <summary>
    /// Reads the Title cells in row order, so the tests can check moves as a sequence.
    /// </summary>
    private static List<string> Titles(IRenderedComponent<ContainerFragment> cut) =>
        cut.FindAll("tbody tr td[data-label=Title]").Select(cell => cell.TextContent).ToList();

    [Fact]
    public void Creates_a_question_in_the_section()
    {
        var cut = RenderBilling();
        Click(cut, "New question");
        Fill(cut, "Title", "Q three");
        Fill(cut, "Order", "3");
        Fill(cut, "Text", "A three");
        Click(cut, "Save");

        cut.WaitForAssertion(() => Assert.Contains("Q three", cut.Find("tbody").TextContent));
        var question = Server<CmsKitStore>().FaqQuestions.Single(q => q.Title == "Q three");
        // The question is stored in the page's section with the typed text and order.
        Assert.Equal((Billing, "A three", 3), (question.SectionId, question.Text, question.Order));
    }

    [Fact]
    public void Edit_dialog_shows_the_question_and_saves_it()
    {
        var cut = RenderBilling();
        ClickRowAction(cut, "Q one", "Edit");
        Assert.Equal("Q one", Element(cut, ".mud-dialog", _ => true).QuerySelector("input")!.GetAttribute("value"));
        // In the markup, a textarea holds its value as text content, unlike an input's value
        // attribute.
        Assert.Equal("A one", Element(cut, ".mud-dialog textarea", _ => true).TextContent);
        Fill(cut, "Title", "Q first");
        Click(cut, "Save");

        cut.WaitForAssertion(() => Assert.Contains("Q first", cut.Find("tbody").TextContent));
        // Only the title changes; the text and the order of 1 are kept.
        Assert.Equal(("Q first", "A one", 1), (Stored(One).Title, Stored(One).Text, Stored(One).Order));
    }

    [Fact]
    public void Deletes_a_question()
    {
        var cut = RenderBilling();
        ClickRowAction(cut, "Q two", "Delete");
        Click(cut, "Delete");

        cut.WaitForAssertion(() => Assert.DoesNotContain("Q two", cut.Find("tbody").TextContent));
        // One is the only question left in Billing.
        Assert.Equal(One, Assert.Single(InBilling()).Id);
    }

    [Fact]
    public void Moves_a_question_up_and_down_one_place_among_equal_orders()
    {
        var cut = RenderPage<FaqQuestionsManagement>(("SectionId", Shipping));
        ClickRowAction(cut, "S three", "Move up");

        // Moving the third question up swaps it with its neighbour, so one, two, three becomes
        // one, three, two. Moving the first one down then gives three, one, two. Each move shifts
        // a question one place even though the orders are equal.
        cut.WaitForAssertion(() => Assert.Equal(["S one", "S three", "S two"], Titles(cut)));
        Assert.Contains("Moved up.", cut.Find(".mud-snackbar").TextContent);

        ClickRowAction(cut, "S one", "Move down");
        cut.WaitForAssertion(() => Assert.Equal(["S three", "S one", "S two"], Titles(cut)));
        // The earlier snackbar may still be shown, so the check accepts any snackbar with the new
        // message.
        Assert.Contains(cut.FindAll(".mud-snackbar"), snackbar => snackbar.TextContent.Contains("Moved down."));
    }

    [Fact]
    public void Moving_the_first_question_up_shows_the_refusal()
    {
        var cut = RenderBilling();
        ClickRowAction(cut, "Q one", "Move up");

        // The refusal appears as a dialog with no success snackbar, and the stored orders stay 1
        // and 2.
        cut.WaitForAssertion(() => Assert.Contains(cut.FindAll(".mud-dialog"), box => box.TextContent.Contains("The first question of a section can't move up.")));
        Assert.Empty(cut.FindAll(".mud-snackbar"));
        Assert.Equal((1, 2), (Stored(One).Order, Stored(Two).Order));
    }

    [Fact]
    public void A_save_with_an_empty_field_is_stopped_by_the_form_and_keeps_the_input()
    {
        var cut = RenderBilling();
        Click(cut, "New question");
        Fill(cut, "Title", "Q three");
        Click(cut, "Save");

        // Exactly one dialog field is flagged invalid, and the form stops the request, so no
        // server message appears.
        cut.WaitForAssertion(() => Assert.Single(cut.FindAll(".mud-dialog [aria-invalid=true]")));
        Assert.DoesNotContain("The request is not valid.", cut.Markup);
        Assert.Contains(cut.FindAll(".mud-dialog input"), input => input.GetAttribute("value") == "Q three");
        // Billing still has only its two seeded questions.
        Assert.Equal(2, InBilling().Count);
    }
}
