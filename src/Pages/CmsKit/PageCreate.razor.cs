/*
 * Renders a page-creation form inside a card. On Submit it validates the form, sends the input to
 * the page admin service and navigates to the pages list. BuildRenderTree builds the card by hand,
 * hands the form body to BuildFormContent, and that method hands the tab panels to BuildTabs.
 * Every text field binds to a property of the one Page input object through Value and
 * ValueChanged, so edits are already in Page when CreatePageAsync sends it. The MudForm reference
 * is captured during rendering and read later by CreatePageAsync for validation.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Ixtetor.CmsKit.Admin.Pages;

namespace Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor.Pages.CmsKit;

/// <summary>
/// Requires the CmsKit.Pages.Create policy and answers both the plain route and one prefixed by a
/// culture segment.
/// </summary>
[Authorize("CmsKit.Pages.Create")]
[Route("/Cms/Pages/Create")]
[Route("/{culture}/Cms/Pages/Create")]
public class PageCreate : CmsKitProMudBlazorComponentBase
{
    /// <summary>
    /// Filled from the {culture} route segment; stays null on the unprefixed route.
    /// </summary>
    [Parameter]
    public string? Culture { get; set; }

    [Inject]
    protected IPageAdminAppService PageAdminAppService { get; set; } = default!;

    [Inject]
    protected NavigationManager NavigationManager { get; set; } = default!;

    /// <summary>
    /// Single input object that every field edits in place and that CreatePageAsync sends as it
    /// stands.
    /// </summary>
    protected CreatePageInputDto Page { get; set; } = new();

    /// <summary>
    /// Set by the reference capture in BuildRenderTree; null until the form has rendered.
    /// </summary>
    private MudForm? _form;

    /// <summary>
    /// An invalid form returns without calling the service. Any exception from validation, creation
    /// or navigation goes to HandleErrorAsync instead of propagating.
    /// </summary>
    protected virtual async Task CreatePageAsync()
    {
        try
        {
            // With no captured form, validation is skipped and Page is sent unchecked.
            if (_form is not null)
            {
                // Runs the fields' Required checks; IsValid is read only after this completes.
                await _form.Validate();
                if (!_form.IsValid)
                {
                    return;
                }
            }

            await PageAdminAppService.CreateAsync(Page);
            // Relative path, resolved against the app's base URI, so any culture prefix from the
            // current route is dropped.
            NavigationManager.NavigateTo("Cms/Pages");
        }
        catch (Exception ex)
        {
            await HandleErrorAsync(ex);
        }
    }

    /// <summary>
    /// Builds a MudCard with the form in MudCardContent and the Submit button in MudCardActions.
    /// Sequence numbers are fixed literals per call site so the renderer can match frames between
    /// renders; they run from 0 to 76 across this method and its two helpers.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudCard>(0);
        builder.AddAttribute(1, "ChildContent", new RenderFragment(cardBuilder =>
        {
            cardBuilder.OpenComponent<MudCardContent>(2);
            cardBuilder.AddAttribute(3, "ChildContent", new RenderFragment(contentBuilder =>
            {
                contentBuilder.OpenComponent<MudForm>(4);
                contentBuilder.AddAttribute(5, "ChildContent", new RenderFragment(BuildFormContent));
                // Must come after the form's attributes and before CloseComponent. It stores the
                // rendered MudForm so CreatePageAsync can validate it.
                contentBuilder.AddComponentReferenceCapture(67, form => { _form = (MudForm)form; });
                contentBuilder.CloseComponent();
            }));
            cardBuilder.CloseComponent();
            cardBuilder.AddMarkupContent(68, "\n    ");
            cardBuilder.OpenComponent<MudCardActions>(69);
            cardBuilder.AddAttribute(70, "ChildContent", new RenderFragment(actionsBuilder =>
            {
                actionsBuilder.OpenComponent<MudButton>(71);
                actionsBuilder.AddComponentParameter(72, "Color", Color.Primary);
                actionsBuilder.AddComponentParameter(73, "Variant", Variant.Filled);
                // Created with this as receiver, so the component rerenders once CreatePageAsync
                // finishes.
                actionsBuilder.AddComponentParameter(74, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CreatePageAsync));
                actionsBuilder.AddAttribute(75, "ChildContent", new RenderFragment(buttonBuilder =>
                {
                    buttonBuilder.AddContent(76, L["Submit"].Value);
                }));
                actionsBuilder.CloseComponent();
            }));
            cardBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Adds the required Title field, a row holding the required Slug field and an info tooltip,
    /// then the tab strip built by BuildTabs.
    /// </summary>
    private void BuildFormContent(RenderTreeBuilder formBuilder)
    {
        formBuilder.OpenComponent<MudTextField<string>>(6);
        formBuilder.AddComponentParameter(7, "Margin", Margin.Dense);
        // The asterisk only marks the label; Required and RequiredError drive the check that
        // Validate performs.
        formBuilder.AddComponentParameter(8, "Label", $"{L["Title"]} *");
        formBuilder.AddComponentParameter(9, "Required", true);
        formBuilder.AddComponentParameter(10, "RequiredError", L["ThisFieldIsRequired."].Value);
        formBuilder.AddComponentParameter(11, "Value", Page.Title);
        // Writes each change straight into Page.Title; without this callback the edit would never
        // reach the object CreatePageAsync sends.
        formBuilder.AddComponentParameter(12, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { Page.Title = value; }));
        formBuilder.CloseComponent();
        formBuilder.AddMarkupContent(13, "\n\n            ");

        formBuilder.OpenElement(14, "div");
        formBuilder.AddAttribute(15, "class", "d-flex align-center gap-2");
        formBuilder.OpenComponent<MudTextField<string>>(16);
        formBuilder.AddComponentParameter(17, "Margin", Margin.Dense);
        formBuilder.AddComponentParameter(18, "Label", $"{L["Slug"]} *");
        formBuilder.AddComponentParameter(19, "Required", true);
        formBuilder.AddComponentParameter(20, "RequiredError", L["ThisFieldIsRequired."].Value);
        formBuilder.AddComponentParameter(21, "Value", Page.Slug);
        formBuilder.AddComponentParameter(22, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { Page.Slug = value; }));
        formBuilder.CloseComponent();
        formBuilder.AddMarkupContent(23, "\n                ");
        formBuilder.OpenComponent<MudTooltip>(24);
        // Text from the PageSlugInformation key, shown for the small info icon placed inside the
        // tooltip.
        formBuilder.AddComponentParameter(25, "Text", L["PageSlugInformation"].Value);
        formBuilder.AddAttribute(26, "ChildContent", new RenderFragment(tooltipBuilder =>
        {
            tooltipBuilder.OpenComponent<MudIcon>(27);
            tooltipBuilder.AddComponentParameter(28, "Icon", Icons.Material.Filled.Info);
            tooltipBuilder.AddComponentParameter(29, "Size", Size.Small);
            tooltipBuilder.CloseComponent();
        }));
        formBuilder.CloseComponent();
        formBuilder.CloseElement();
        formBuilder.AddMarkupContent(30, "\n\n            ");

        formBuilder.OpenComponent<MudTabs>(31);
        formBuilder.AddComponentParameter(32, "Class", "mt-4");
        formBuilder.AddComponentParameter(33, "Elevation", 0);
        formBuilder.AddComponentParameter(34, "Outlined", true);
        formBuilder.AddComponentParameter(35, "Rounded", true);
        formBuilder.AddComponentParameter(36, "ApplyEffectsToContainer", true);
        formBuilder.AddAttribute(37, "ChildContent", new RenderFragment(BuildTabs));
        formBuilder.CloseComponent();
    }

    /// <summary>
    /// Adds three panels, Content, Script and Style, each a 15-line text field bound to its Page
    /// property the same way as Title. None sets Required, so Validate never fails because of them.
    /// </summary>
    private void BuildTabs(RenderTreeBuilder tabsBuilder)
    {
        tabsBuilder.OpenComponent<MudTabPanel>(38);
        tabsBuilder.AddComponentParameter(39, "Text", L["Content"].Value);
        tabsBuilder.AddAttribute(40, "ChildContent", new RenderFragment(panelBuilder =>
        {
            panelBuilder.OpenComponent<MudTextField<string>>(41);
            panelBuilder.AddComponentParameter(42, "Margin", Margin.Dense);
            panelBuilder.AddComponentParameter(43, "Lines", 15);
            panelBuilder.AddComponentParameter(44, "Class", "mt-2");
            panelBuilder.AddComponentParameter(45, "Value", Page.Content);
            panelBuilder.AddComponentParameter(46, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { Page.Content = value; }));
            panelBuilder.CloseComponent();
        }));
        tabsBuilder.CloseComponent();
        tabsBuilder.AddMarkupContent(47, "\n                ");

        tabsBuilder.OpenComponent<MudTabPanel>(48);
        tabsBuilder.AddComponentParameter(49, "Text", L["Script"].Value);
        tabsBuilder.AddAttribute(50, "ChildContent", new RenderFragment(panelBuilder =>
        {
            panelBuilder.OpenComponent<MudTextField<string>>(51);
            panelBuilder.AddComponentParameter(52, "Margin", Margin.Dense);
            panelBuilder.AddComponentParameter(53, "Lines", 15);
            panelBuilder.AddComponentParameter(54, "Class", "mt-2");
            panelBuilder.AddComponentParameter(55, "Value", Page.Script);
            panelBuilder.AddComponentParameter(56, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { Page.Script = value; }));
            panelBuilder.CloseComponent();
        }));
        tabsBuilder.CloseComponent();
        tabsBuilder.AddMarkupContent(57, "\n                ");

        tabsBuilder.OpenComponent<MudTabPanel>(58);
        tabsBuilder.AddComponentParameter(59, "Text", L["Style"].Value);
        tabsBuilder.AddAttribute(60, "ChildContent", new RenderFragment(panelBuilder =>
        {
            panelBuilder.OpenComponent<MudTextField<string>>(61);
            panelBuilder.AddComponentParameter(62, "Margin", Margin.Dense);
            panelBuilder.AddComponentParameter(63, "Lines", 15);
            panelBuilder.AddComponentParameter(64, "Class", "mt-2");
            panelBuilder.AddComponentParameter(65, "Value", Page.Style);
            panelBuilder.AddComponentParameter(66, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { Page.Style = value; }));
            panelBuilder.CloseComponent();
        }));
        tabsBuilder.CloseComponent();
    }
}
