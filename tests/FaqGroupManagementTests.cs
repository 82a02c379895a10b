/*
 * Covers the FAQ group page: creating and renaming groups, deleting a group with its sections and
 * their questions, cancelling a delete, and showing the server's validation message. Results are
 * checked both in the table and directly in the CmsKitStore collections. The seed has two groups
 * and two sections: Billing belongs to Main, and Shipping belongs to the other group.
 */
using Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor.Pages.CmsKit;
using Ixtetor.CmsKit.Server;

namespace Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor.Tests;

public class FaqGroupManagementTests : PageTestContext
{
    private static readonly Guid Main = Guid.Parse("00000000-0000-0000-0000-000000000501");
    /// <summary>
    /// Billing is used only to check that its questions are removed together with the group.
    /// </summary>
    private static readonly Guid Billing = Guid.Parse("00000000-0000-0000-0000-000000000601");

    [Fact]
    public void Creates_a_group()
    {
        var cut = RenderPage<FaqGroupManagement>();
        Click(cut, "New FAQ group");
        Fill(cut, "Name", "Returns");
        Click(cut, "Save");

        cut.WaitForAssertion(() => Assert.Contains("Returns", cut.Find("tbody").TextContent));
        Assert.Empty(cut.FindAll(".mud-dialog"));
        // Reading the store directly checks the saved group itself, not only the table.
        Assert.Contains(Server<CmsKitStore>().FaqGroups, group => group.Name == "Returns");
    }

    [Fact]
    public void Edit_dialog_shows_the_current_name_and_saves_the_new_one()
    {
        var cut = RenderPage<FaqGroupManagement>();
        ClickRowAction(cut, "Main", "Edit");
        // The edit dialog opens with the current name already filled in.
        Assert.Equal("Main", Element(cut, ".mud-dialog input", _ => true).GetAttribute("value"));
        Fill(cut, "Name", "Primary");
        Click(cut, "Save");

        cut.WaitForAssertion(() => Assert.Contains("Primary", cut.Find("tbody").TextContent));
        Assert.Equal("Primary", Server<CmsKitStore>().FaqGroups.Single(group => group.Id == Main).Name);
    }

    [Fact]
    public void Deleting_a_group_deletes_its_sections_and_their_questions()
    {
        var cut = RenderPage<FaqGroupManagement>();
        ClickRowAction(cut, "Main", "Delete");
        cut.WaitForAssertion(() => Assert.Contains("This item will be deleted.", cut.Find(".mud-dialog").TextContent));
        Click(cut, "Delete");

        cut.WaitForAssertion(() => Assert.DoesNotContain("Main", cut.Find("tbody").TextContent));
        var store = Server<CmsKitStore>();
        Assert.DoesNotContain(store.FaqGroups, group => group.Id == Main);
        // Deleting Main removes its Billing section, which leaves only Shipping.
        Assert.Equal("Shipping", Assert.Single(store.FaqSections).Name);
        Assert.DoesNotContain(store.FaqQuestions, question => question.SectionId == Billing);
    }

    [Fact]
    public void Cancelling_the_delete_closes_the_dialog_and_keeps_the_group()
    {
        var cut = RenderPage<FaqGroupManagement>();
        ClickRowAction(cut, "Main", "Delete");
        Click(cut, "Cancel");

        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll(".mud-dialog")));
        Assert.Contains("Main", cut.Find("tbody").TextContent);
        // Both groups and both sections remain after the cancel.
        Assert.Equal(2, Server<CmsKitStore>().FaqGroups.Count);
        Assert.Equal(2, Server<CmsKitStore>().FaqSections.Count);
    }

    [Fact]
    public void A_refused_save_shows_the_server_message_and_keeps_the_dialog_open()
    {
        var cut = RenderPage<FaqGroupManagement>();
        ClickRowAction(cut, "Main", "Edit");
        // The empty name reaches the server, which refuses it; both the general message and the
        // field message come from that response.
        Fill(cut, "Name", "");
        Click(cut, "Save");

        cut.WaitForAssertion(() => Assert.Contains("The request is not valid.", cut.Markup));
        Assert.Contains("The Name field is required.", cut.Markup);
        // The edit dialog stays open with its input, so the user can correct the name.
        Assert.Contains(cut.FindAll(".mud-dialog"), dialog => dialog.TextContent.Contains("Edit") && dialog.QuerySelector("input") != null);
        Assert.Equal("Main", Server<CmsKitStore>().FaqGroups.Single(group => group.Id == Main).Name);
    }
}
