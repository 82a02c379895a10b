/*
 * Holds a settable async callback and a method that simply awaits it. OnDataGridChanged must be
 * assigned before DataGridChangedAsync is called, or the call throws.
 */
using System;
using System.Threading.Tasks;
using Ixtetor.Vcp.DependencyInjection;

namespace Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor.Pages.CmsKit;

public class NewslettersManagementState : IScopedDependency
{
    public Func<Task> OnDataGridChanged { get; set; }

    public async Task DataGridChangedAsync()
    {
        await OnDataGridChanged();
    }
}
