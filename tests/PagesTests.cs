/*
 * Drives the page list, create and update pages through their rendered markup and checks each
 * outcome twice: on screen, and in the CmsKitStore or the navigation URI the registered services
 * hold. Each test renders one page against the test seed, acts through the base class's helpers,
 * and waits wherever MudBlazor renders asynchronously. The seeded store holds exactly two pages,
 * Home and Contact, which the counts below rely on.
 */
using Ixtetor.CmsKit.Admin.Pages;
using Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor.Pages.CmsKit;
using Ixtetor.CmsKit.Server;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;

namespace Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor.Tests;

public class PagesTests : PageTestContext
{
    /// <summary>
    /// These ids must equal the ones the seed file gives Home and Contact, because the tests look
    /// the pages up in the store by id.
    /// </summary>
    private static readonly Guid Home = Guid.Parse("00000000-0000-0000-0000-000000000401");
    private static readonly Guid Contact = Guid.Parse("00000000-0000-0000-0000-000000000402");

    /// <summary>
    /// Reads the store directly rather than through the app service, so it sees what was really
    /// saved; Single throws if the page is gone.
    /// </summary>
    private Page Stored(Guid id) => Server<CmsKitStore>().Pages.Single(page => page.Id == id);

    [Fact]
    public void Lists_the_pages_that_match_the_search_text()
    {
        var cut = RenderPage<PageManagement>();
        var search = Element(cut, "input[placeholder='Search']", _ => true);
        // Input sets the text, and Enter runs the search; the second half runs it with the Search
        // button instead.
        search.Input("cont");
        search.KeyDown(new KeyboardEventArgs { Key = "Enter" });
        // The list reloads asynchronously, so the test waits for Home to leave before checking
        // that Contact stayed.
        cut.WaitForAssertion(() => Assert.DoesNotContain("Home", cut.Find("tbody").TextContent));
        Assert.Contains("Contact", cut.Find("tbody").TextContent);

        Element(cut, "input[placeholder='Search']", _ => true).Input("home");
        Click(cut, "Search");
        cut.WaitForAssertion(() => Assert.DoesNotContain("Contact", cut.Find("tbody").TextContent));
        Assert.Contains("Home", cut.Find("tbody").TextContent);
    }

    [Fact]
    public void Deletes_a_page_through_the_dialog()
    {
        var cut = RenderPage<PageManagement>();
        ClickRowAction(cut, "Contact", "Delete");
        // The confirmation text is checked first, so the Delete that follows is the dialog's
        // button.
        cut.WaitForAssertion(() => Assert.Contains("Are you sure you want to delete this page?", cut.Find(".mud-dialog").TextContent));
        Click(cut, "Delete");

        cut.WaitForAssertion(() => Assert.DoesNotContain("Contact", cut.Find("tbody").TextContent));
        // Checks the store as well as the table, so a row merely hidden on screen would fail.
        Assert.DoesNotContain(Server<CmsKitStore>().Pages, page => page.Id == Contact);
    }

    [Fact]
    public void Creates_a_page_and_goes_back_to_the_list()
    {
        var cut = RenderPage<PageCreate>();
        Fill(cut, "Title", "About");
        Fill(cut, "Slug", "about");
        Click(cut, "Submit");

        // bUnit's NavigationManager uses the localhost base, so reaching the list route means the
        // create succeeded.
        cut.WaitForAssertion(() => Assert.Equal("http://localhost/Cms/Pages", Uri));
        Assert.Contains(Server<CmsKitStore>().Pages, page => page.Title == "About" && page.Slug == "about");
    }

    [Fact]
    public void An_empty_title_stops_the_save_on_the_form()
    {
        var cut = RenderPage<PageCreate>();
        Fill(cut, "Slug", "about");
        Click(cut, "Submit");

        // The form's own validation stops the save: no error dialog opens, the store still holds
        // the two seeded pages, and the URI stays at bUnit's start address.
        cut.WaitForAssertion(() => Assert.Contains("This field is required.", cut.Markup));
        Assert.Empty(cut.FindAll(".mud-dialog"));
        Assert.Equal(2, Server<CmsKitStore>().Pages.Count);
        Assert.Equal("http://localhost/", Uri);
    }

    [Fact]
    public void Saving_a_page_sends_back_its_extra_properties()
    {
        // The tuple becomes the page's Id parameter, which it uses to load Home.
        var cut = RenderPage<PageUpdate>(("Id", Home));
        Assert.Equal("Home", cut.Find("input").GetAttribute("value"));
        // The stand-in merges extra properties, so forget them on the server to see that the page sends them back.
        Stored(Home).ExtraProperties.Clear();
        Fill(cut, "Title", "Start");
        Click(cut, "Submit");

        cut.WaitForAssertion(() => Assert.Equal("http://localhost/Cms/Pages", Uri));
        Assert.Equal(("Start", "home"), (Stored(Home).Title, Stored(Home).Slug));
        // Color comes from the seed; it survives only if the page loaded it and sent it back.
        Assert.Equal("blue", Stored(Home).ExtraProperties["Color"]);
    }

    [Fact]
    public async Task A_stale_concurrency_stamp_is_refused_with_the_message_shown()
    {
        var cut = RenderPage<PageUpdate>(("Id", Home));
        // Another writer saves first with the stamp the page also loaded, so the page's stamp is
        // now stale.
        await Server<IPageAdminAppService>().UpdateAsync(Home, new UpdatePageInputDto { Title = "Theirs", Slug = "home", ConcurrencyStamp = "s1" });
        Fill(cut, "Title", "Mine");
        Click(cut, "Submit");

        // The refusal is shown in a dialog, the stored title stays theirs and no navigation
        // happens.
        cut.WaitForAssertion(() => Assert.Contains(cut.FindAll(".mud-dialog"), box => box.TextContent.Contains("The page was changed by someone else")));
        Assert.Equal("Theirs", Stored(Home).Title);
        Assert.Equal("http://localhost/", Uri);
    }
}
