/*
 * Checks that NewslettersManagementState is resolved once per scope. Resolving it twice from the
 * test's services yields the state that holds the callback set earlier, so DataGridChangedAsync
 * invokes it once. A new scope instead gets its own state, whose callback is null.
 */
using Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor.Pages.CmsKit;
using Microsoft.Extensions.DependencyInjection;

namespace Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor.Tests;

public class NewslettersManagementStateTests : PageTestContext
{
    [Fact]
    public async Task Components_of_one_scope_share_the_callback_and_another_scope_has_its_own()
    {
        AddServices();
        var calls = 0;
        Services.GetRequiredService<NewslettersManagementState>().OnDataGridChanged = () => Task.FromResult(++calls);

        await Services.GetRequiredService<NewslettersManagementState>().DataGridChangedAsync();

        Assert.Equal(1, calls);
        using var otherScope = Services.CreateScope();
        Assert.Null(otherScope.ServiceProvider.GetRequiredService<NewslettersManagementState>().OnDataGridChanged);
    }
}
