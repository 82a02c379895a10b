/*
 * Drives the tag dialog of the management page through create, edit and delete, and checks that a
 * request the server refuses leaves the dialog open with what was typed. The seed holds two tags,
 * so that is the total once a test has put back whatever it added.
 */
using Ixtetor.CmsKit.Admin.Tags;
using Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor.Pages.CmsKit;

namespace Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor.Tests;

public class TagManagementTests : PageTestContext
{
    [Fact]
    public async Task Creates_a_tag_for_an_entity_type_from_the_definitions_edits_and_deletes_it()
    {
        var cut = RenderPage<TagManagement>();
        Click(cut, "New tag");
        // The entity type comes from a select whose items are the entity definitions; Choose waits
        // until Page is shown.
        Choose(cut, ".mud-dialog .mud-select", _ => true, "Page");
        Fill(cut, "Name", "blue");
        Click(cut, "Save");
        cut.WaitForAssertion(() => Assert.Contains("blue", cut.Find("tbody").TextContent));
        var tags = Server<ITagAdminAppService>();
        // The stored tag carries the chosen entity type.
        Assert.Equal("Page", (await tags.GetListAsync(new TagGetListInput { Filter = "blue" })).Items.Single().EntityType);

        ClickRowAction(cut, "blue", "Edit");
        Fill(cut, "Name", "navy");
        Click(cut, "Save");
        cut.WaitForAssertion(() => Assert.Contains("navy", cut.Find("tbody").TextContent));

        ClickRowAction(cut, "navy", "Delete");
        // The confirmation names the tag before its Delete button is clicked.
        cut.WaitForAssertion(() => Assert.Contains("navy", cut.Find(".mud-dialog").TextContent));
        Click(cut, "Delete");
        cut.WaitForAssertion(() => Assert.DoesNotContain("navy", cut.Find("tbody").TextContent));
        // Back to the two seeded tags after creating and deleting one.
        Assert.Equal(2, (await tags.GetListAsync(new TagGetListInput())).TotalCount);
    }

    [Fact]
    public async Task A_refused_save_shows_the_failed_member_and_keeps_the_dialog_with_its_input()
    {
        var cut = RenderPage<TagManagement>();
        Click(cut, "New tag");
        // A lone space gets past the form but not the server, which names the Name member in its
        // refusal.
        Fill(cut, "Name", " ");
        Click(cut, "Save");

        cut.WaitForAssertion(() => Assert.Contains("The Name field is required.", cut.Markup));
        Assert.Contains("The request is not valid.", cut.Markup);
        // OK closes the message box only; the New tag dialog stays underneath.
        Click(cut, "OK");
        cut.WaitForAssertion(() => Assert.Contains("New tag", cut.Find(".mud-dialog").TextContent));
        // Read-only inputs are excluded, so the value read is the editable Name box's, still a
        // single space.
        Assert.Equal(" ", cut.Find(".mud-dialog input[type=text]:not([readonly])").GetAttribute("value"));
        Assert.Equal(2, (await Server<ITagAdminAppService>().GetListAsync(new TagGetListInput())).TotalCount);
    }
}
