using Ixtetor.CmsKit.Server;
using Ixtetor.Vcp;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using MudBlazor.Services;

namespace Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor.Tests;

/// <summary>
/// Renders one of the library's pages inside MudBlazor's providers, with the services registered through the
/// entry points the host calls, the host's settings and the tests' seed.
/// </summary>
public abstract class PageTestContext : BunitContext, IAsyncLifetime
{
    protected PageTestContext()
    {
        JSInterop.Mode = JSRuntimeMode.Loose;
        // A loaded machine renders MudBlazor's asynchronous popovers and dialogs slower than bUnit's default second.
        DefaultWaitTimeout = TimeSpan.FromSeconds(10);
    }

    protected IRenderedComponent<ContainerFragment> RenderPage<TPage>(params (string Name, object? Value)[] parameters) where TPage : IComponent =>
        RenderPage<TPage>([], parameters);

    /// <summary>
    /// Renders the page with the services added as AddServices adds them.
    /// </summary>
    protected IRenderedComponent<ContainerFragment> RenderPage<TPage>(string[] refusedPermissions, params (string Name, object? Value)[] parameters)
        where TPage : IComponent
    {
        AddServices(refusedPermissions);
        return Render(builder =>
        {
            builder.OpenComponent<MudPopoverProvider>(0);
            builder.CloseComponent();
            builder.OpenComponent<MudDialogProvider>(1);
            builder.CloseComponent();
            builder.OpenComponent<MudSnackbarProvider>(2);
            builder.CloseComponent();
            builder.OpenComponent<TPage>(3);
            foreach (var (name, value) in parameters)
            {
                builder.AddComponentParameter(4, name, value);
            }

            builder.CloseComponent();
        });
    }

    /// <summary>
    /// Registers the services as the host does, granting every permission of its settings but the refused ones.
    /// </summary>
    protected void AddServices(params string[] refusedPermissions)
    {
        var settings = new ConfigurationBuilder().AddJsonFile(Path.Combine(AppContext.BaseDirectory, "appsettings.json")).Build()
            .AsEnumerable().Where(setting => !refusedPermissions.Contains(setting.Value)).ToDictionary();
        settings["CmsKit:SeedFile"] = "TestSeed.json";
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(settings).Build();

        Services.AddMudServices();
        Services.AddLocalization();
        Services.AddVcpStandIns(configuration);
        Services.AddCmsKitServerStandIn(configuration);
        Services.AddCmsKitProAdminBlazorMudBlazor();
    }

    Task IAsyncLifetime.InitializeAsync() => Task.CompletedTask;

    // MudBlazor's services dispose only asynchronously.
    Task IAsyncLifetime.DisposeAsync() => DisposeAsync().AsTask();

    protected T Server<T>() where T : notnull => Services.GetRequiredService<T>();

    /// <summary>
    /// Where the page has navigated to.
    /// </summary>
    protected string Uri => Services.GetRequiredService<NavigationManager>().Uri;

    /// <summary>
    /// Clicks the button, or menu item once its menu is open, whose text is the given one.
    /// </summary>
    protected static void Click(IRenderedComponent<ContainerFragment> cut, string text) =>
        Element(cut, "button, .mud-menu-item, .mud-list-item", element => element.TextContent.Trim() == text).Click();

    /// <summary>
    /// Opens the actions menu of the table row that holds the text, then clicks the item.
    /// </summary>
    protected static void ClickRowAction(IRenderedComponent<ContainerFragment> cut, string rowText, string item)
    {
        Element(cut, "tr", row => row.TextContent.Contains(rowText)).QuerySelector("button")!.Click();
        Click(cut, item);
        // The menu closes asynchronously: until it has, its items would be found before what the item opens.
        cut.WaitForState(() => cut.FindAll(".mud-popover-open").Count == 0);
    }

    /// <summary>
    /// Picks the item of the select that matches, and waits until the select shows the picked value, which
    /// MudBlazor sets asynchronously.
    /// </summary>
    protected static void Choose(IRenderedComponent<ContainerFragment> cut, string selector, Func<AngleSharp.Dom.IElement, bool> match, string item)
    {
        string? Shown() => cut.FindAll(selector).Last(match).QuerySelector("input")!.GetAttribute("value");
        Element(cut, selector, match).MouseDown();
        var before = Shown();
        Click(cut, item);
        cut.WaitForAssertion(() => Assert.NotEqual(before, Shown()));
    }

    /// <summary>
    /// Types into the text field whose label starts with the given text, in the open dialog when there is one.
    /// </summary>
    protected static void Fill(IRenderedComponent<ContainerFragment> cut, string label, string value)
    {
        var inDialog = cut.FindAll(".mud-dialog").Any();
        Element(cut, inDialog ? ".mud-dialog .mud-input-control" : ".mud-input-control",
                control => control.QuerySelector("label")?.TextContent.Trim().StartsWith(label) == true)
            .QuerySelector("input, textarea")!.Change(value);
    }

    /// <summary>
    /// The last element that matches, once the page has rendered one: MudBlazor opens menus and dialogs
    /// asynchronously.
    /// </summary>
    protected static AngleSharp.Dom.IElement Element(IRenderedComponent<ContainerFragment> cut, string selector, Func<AngleSharp.Dom.IElement, bool> match)
    {
        AngleSharp.Dom.IElement? found = null;
        cut.WaitForState(() => (found = cut.FindAll(selector).LastOrDefault(match)) != null);
        return found!;
    }
}
