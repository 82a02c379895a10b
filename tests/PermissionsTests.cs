/*
 * Checks refused permissions at two levels: the tag page hides the matching button, menu items and
 * dialogs, and the authorization service denies the policy. Refusal works by dropping each setting
 * whose value equals a refused name before the services are registered, so anything left in the
 * settings is granted.
 */
using Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor.Pages.CmsKit;
using Ixtetor.Vcp.Authorization;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor.Tests;

public class PermissionsTests : PageTestContext
{
    [Fact]
    public void Without_create_update_and_delete_permissions_their_button_menu_items_and_dialogs_are_absent()
    {
        var cut = RenderPage<TagManagement>(["CmsKit.Tags.Create", "CmsKit.Tags.Update", "CmsKit.Tags.Delete"]);
        // Waits for the seeded red tag, so the absence checks run against a loaded list.
        cut.WaitForAssertion(() => Assert.Contains("red", cut.Find("tbody").TextContent));
        Assert.DoesNotContain(cut.FindAll("button"), button => button.TextContent.Trim() == "New tag");

        // Opens the row menu by hand rather than with ClickRowAction, which would go on to click
        // an item.
        cut.FindAll("tr").First(row => row.TextContent.Contains("red")).QuerySelector("button")!.Click();
        // Waiting for the open popover makes sure the menu items have rendered, so their absence
        // means something.
        Element(cut, ".mud-popover-open", _ => true);
        Assert.DoesNotContain(cut.FindAll(".mud-menu-item"), item => item.TextContent.Trim() is "Edit" or "Delete");
        Assert.Empty(cut.FindComponents<global::MudBlazor.MudDialog>());
    }

    [Fact]
    public async Task A_page_permission_is_a_policy_granted_only_when_the_settings_list_it()
    {
        Services.RemoveAll<IAuthorizationService>(); // bUnit's placeholder, which the host doesn't have
        // Registers the services without rendering, refusing the whole CmsKit.Tags setting.
        AddServices("CmsKit.Tags");
        var authorization = Services.GetRequiredService<IAuthorizationService>();

        // The empty principal shows that the result depends only on the settings, not on the user.
        Assert.False((await authorization.AuthorizeAsync(new(), "CmsKit.Tags")).Succeeded);
        Assert.True((await authorization.AuthorizeAsync(new(), "CmsKit.Blogs")).Succeeded);
        // A name the settings never list is not granted.
        Assert.False(await Services.GetRequiredService<IPermissionChecker>().IsGrantedAsync("CmsKit.Unknown"));
    }
}
