/*
 * Tests the FAQ section page: filtering sections by group, creating and editing sections, and
 * deleting a section with its questions. It also covers navigating to a section's questions and
 * copying a section's widget code. Checks use the table, the store held on the server side, the
 * navigation URI, and the JS interop calls recorded by the test context. In the seed, Billing
 * belongs to Main and Shipping belongs to Other.
 */
using Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor.Pages.CmsKit;
using Ixtetor.CmsKit.Server;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor.Tests;

public class FaqManagementTests : PageTestContext
{
    private static readonly Guid Main = Guid.Parse("00000000-0000-0000-0000-000000000501");
    private static readonly Guid Other = Guid.Parse("00000000-0000-0000-0000-000000000502");
    private static readonly Guid Billing = Guid.Parse("00000000-0000-0000-0000-000000000601");

    [Fact]
    public void Filters_the_sections_by_group()
    {
        var cut = RenderPage<FaqManagement>();
        // Waits for the initial load, so the later DoesNotContain check cannot pass on an empty
        // table.
        cut.WaitForAssertion(() => Assert.Contains("Billing", cut.Find("tbody").TextContent));
        // Picks the select whose text contains its label. Choosing Other leaves only Other's
        // Shipping section.
        Choose(cut, ".mud-select", select => select.TextContent.Contains("Group name"), "Other");

        cut.WaitForAssertion(() => Assert.DoesNotContain("Billing", cut.Find("tbody").TextContent));
        Assert.Contains("Shipping", cut.Find("tbody").TextContent);
    }

    [Fact]
    public void Creates_a_section_in_the_chosen_group()
    {
        var cut = RenderPage<FaqManagement>();
        Click(cut, "New FAQ section");
        Choose(cut, ".mud-dialog .mud-select", _ => true, "Other");
        Fill(cut, "Name", "Returns");
        Fill(cut, "Order", "3");
        Click(cut, "Save");

        cut.WaitForAssertion(() => Assert.Contains("Returns", cut.Find("tbody").TextContent));
        var section = Server<CmsKitStore>().FaqSections.Single(s => s.Name == "Returns");
        // The order typed as text is stored as the number 3, in the group chosen in the dialog.
        Assert.Equal((Other, 3), (section.GroupId, section.Order));
    }

    [Fact]
    public void Edit_dialog_shows_the_section_and_saves_it_in_its_group()
    {
        var cut = RenderPage<FaqManagement>();
        ClickRowAction(cut, "Billing", "Edit");
        // Collects the values of all dialog inputs, so name and order are checked without
        // depending on the inputs' positions.
        var inputs = Element(cut, ".mud-dialog", _ => true).QuerySelectorAll("input").Select(input => input.GetAttribute("value")).ToList();
        Assert.Contains("Billing", inputs);
        Assert.Contains("1", inputs);
        Fill(cut, "Name", "Invoices");
        Click(cut, "Save");

        cut.WaitForAssertion(() => Assert.Contains("Invoices", cut.Find("tbody").TextContent));
        var section = Server<CmsKitStore>().FaqSections.Single(s => s.Id == Billing);
        // Only the name changes; the group and the order of 1 are kept.
        Assert.Equal(("Invoices", Main, 1), (section.Name, section.GroupId, section.Order));
    }

    [Fact]
    public void Deletes_a_section_with_its_questions()
    {
        var cut = RenderPage<FaqManagement>();
        ClickRowAction(cut, "Billing", "Delete");
        cut.WaitForAssertion(() => Assert.Contains("delete the FAQ section 'Billing'?", cut.Find(".mud-dialog").TextContent));
        Click(cut, "Delete");

        cut.WaitForAssertion(() => Assert.DoesNotContain("Billing", cut.Find("tbody").TextContent));
        Assert.DoesNotContain(Server<CmsKitStore>().FaqSections, s => s.Id == Billing);
        // The deleted section's questions are removed from the store as well.
        Assert.DoesNotContain(Server<CmsKitStore>().FaqQuestions, q => q.SectionId == Billing);
    }

    [Fact]
    public void Manage_questions_opens_the_questions_of_the_section()
    {
        var cut = RenderPage<FaqManagement>();
        ClickRowAction(cut, "Billing", "Manage questions");

        // Manage questions navigates to the questions page with the section id in the path.
        cut.WaitForAssertion(() => Assert.Equal($"http://localhost/Cms/Faqs/Questions/{Billing}", Uri));
    }

    [Fact]
    public void Copies_the_widget_code_of_the_section()
    {
        var cut = RenderPage<FaqManagement>();
        ClickRowAction(cut, "Shipping", "Copy widget code");

        // Copying goes through JS interop to the browser clipboard, and the test context records
        // that call. Its single argument is the widget tag naming both the group and the section.
        cut.WaitForAssertion(() => Assert.Contains("The widget code is copied to the clipboard.", cut.Find(".mud-snackbar").TextContent));
        Assert.Equal("[Widget Type=\"Faq\" groupName=\"Other\" sectionName=\"Shipping\"]",
            JSInterop.VerifyInvoke("navigator.clipboard.writeText").Arguments.Single());
    }
}
