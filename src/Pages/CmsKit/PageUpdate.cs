/*
 * Renders an edit form for one CMS page and saves it back. It is routed by a guid Id, with or
 * without a culture prefix. On initialization the page is fetched and copied into EditingPage, and
 * nothing renders until that copy exists. Each text field writes straight back into EditingPage
 * through its ValueChanged callback. The Submit button runs UpdatePageAsync, which validates the
 * form through the captured MudForm reference, sends Id and EditingPage to the service, and
 * navigates to the page list; any exception goes to HandleErrorAsync.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Ixtetor.CmsKit.Admin.Pages;
using MudBlazor;
using Ixtetor.Vcp.AspNetCore.Components;
using Ixtetor.Vcp.AspNetCore.Components.Messages;
using Ixtetor.Vcp.ObjectExtending;

namespace Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor.Pages.CmsKit
{
    /// <summary>
    /// The guid route constraint means a request whose last segment is not a guid matches neither
    /// route, so Id is always a parsed value. Culture is only bound by the second route and stays
    /// null otherwise.
    /// </summary>
    [Authorize("CmsKit.Pages.Update")]
    [Route("/Cms/Pages/Update/{Id:guid}")]
    [Route("/{culture}/Cms/Pages/Update/{Id:guid}")]
    public class PageUpdate : CmsKitProMudBlazorComponentBase
    {
        /// <summary>
        /// Assigned by the reference capture in BuildRenderTree, so it stays null until the form
        /// has rendered once.
        /// </summary>
        private MudForm _form;

        [Parameter]
        public string Culture { get; set; }

        [Parameter]
        public Guid Id { get; set; }

        [Inject]
        protected IPageAdminAppService PageAdminAppService { get; set; }

        [Inject]
        protected NavigationManager NavigationManager { get; set; }

        /// <summary>
        /// Null until GetEditingPageAsync completes; BuildRenderTree and UpdatePageAsync both
        /// return early on null. Every editor mutates this one instance.
        /// </summary>
        protected UpdatePageInputDto EditingPage { get; set; }

        protected override async Task OnInitializedAsync()
        {
            await GetEditingPageAsync();
        }

        /// <summary>
        /// ConcurrencyStamp is copied along with the editable fields, so the update sends back the
        /// stamp read at load time.
        /// </summary>
        protected virtual async Task GetEditingPageAsync()
        {
            var page = await PageAdminAppService.GetAsync(Id);
            EditingPage = new UpdatePageInputDto
            {
                ConcurrencyStamp = page.ConcurrencyStamp,
                Content = page.Content,
                Script = page.Script,
                Style = page.Style,
                Title = page.Title,
                Slug = page.Slug
            };

            // Runs after the object initializer, so extra properties are added onto the already
            // populated DTO.
            page.MapExtraPropertiesTo(EditingPage);
        }

        protected virtual async Task UpdatePageAsync()
        {
            if (EditingPage == null)
            {
                return;
            }

            try
            {
                // If the form has not been captured yet, validation is skipped and the save
                // proceeds unchecked.
                if (_form != null)
                {
                    await _form.Validate();
                    // Validate runs the Required checks on Title and Slug; a blank field
                    // stops the save here and the form shows RequiredError instead.
                    if (!_form.IsValid)
                    {
                        return;
                    }
                }

                // Navigation comes only after a successful update; if UpdateAsync throws, the user
                // stays on the form and the catch handles the error.
                await PageAdminAppService.UpdateAsync(Id, EditingPage);
                // A relative URI without a leading slash resolves against the app's base URI, so
                // any culture prefix from the current route is not carried over.
                NavigationManager.NavigateTo("Cms/Pages");
            }
            catch (Exception ex)
            {
                await HandleErrorAsync(ex);
            }
        }

        /// <summary>
        /// Each RenderFragment lambda gets its own builder, so sequence numbers restart at 0 inside
        /// every nested fragment. MudCardContent and MudCardActions use 0–1 and 2–3 so they stay
        /// distinct within the card builder.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (EditingPage == null)
            {
                return;
            }

            builder.OpenComponent<MudCard>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(cardBuilder =>
            {
                cardBuilder.OpenComponent<MudCardContent>(0);
                cardBuilder.AddAttribute(1, "ChildContent", (RenderFragment)(contentBuilder =>
                {
                    contentBuilder.OpenComponent<MudForm>(0);
                    contentBuilder.AddAttribute(1, "ChildContent", (RenderFragment)BuildFormContent);
                    // The reference capture is added after the component's attributes, because
                    // Blazor requires attribute frames to come first.
                    contentBuilder.AddComponentReferenceCapture(2, form => _form = (MudForm)form);
                    contentBuilder.CloseComponent();
                }));
                cardBuilder.CloseComponent();

                cardBuilder.OpenComponent<MudCardActions>(2);
                cardBuilder.AddAttribute(3, "ChildContent", (RenderFragment)(actionsBuilder =>
                {
                    actionsBuilder.OpenComponent<MudButton>(0);
                    actionsBuilder.AddAttribute(1, "Color", Color.Primary);
                    actionsBuilder.AddAttribute(2, "Variant", Variant.Filled);
                    // Passing this as receiver makes the component re-render after the handler
                    // finishes. UpdatePageAsync binds to the overload that ignores the
                    // MouseEventArgs.
                    actionsBuilder.AddAttribute(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, UpdatePageAsync));
                    actionsBuilder.AddAttribute(4, "ChildContent", (RenderFragment)(buttonBuilder =>
                    {
                        buttonBuilder.AddContent(0, L["Submit"].Value);
                    }));
                    actionsBuilder.CloseComponent();
                }));
                cardBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void BuildFormContent(RenderTreeBuilder builder)
        {
            // The asterisk is appended to the label text only. The required rule itself comes from
            // the Required attribute set in AddRequiredTextField.
            AddRequiredTextField(builder, 0, $"{L["Title"]} *", EditingPage.Title, value => EditingPage.Title = value);

            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "d-flex align-center gap-2");
            // Placed in a flex row so the info icon tooltip sits beside the slug field.
            AddRequiredTextField(builder, 3, $"{L["Slug"]} *", EditingPage.Slug, value => EditingPage.Slug = value);
            builder.OpenComponent<MudTooltip>(4);
            builder.AddAttribute(5, "Text", L["PageSlugInformation"].Value);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(tooltipBuilder =>
            {
                tooltipBuilder.OpenComponent<MudIcon>(0);
                tooltipBuilder.AddAttribute(1, "Icon", Icons.Material.Filled.Info);
                tooltipBuilder.AddAttribute(2, "Size", Size.Small);
                tooltipBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenComponent<MudTabs>(7);
            builder.AddAttribute(8, "Class", "mt-4");
            builder.AddAttribute(9, "Elevation", 0);
            builder.AddAttribute(10, "Outlined", true);
            builder.AddAttribute(11, "Rounded", true);
            builder.AddAttribute(12, "ApplyEffectsToContainer", true);
            builder.AddAttribute(13, "ChildContent", (RenderFragment)(tabsBuilder =>
            {
                // The three panels take region sequences 0, 1 and 2 inside the tabs fragment. Each
                // setter lambda writes its own property of EditingPage.
                AddCodeTabPanel(tabsBuilder, 0, L["Content"].Value, EditingPage.Content, value => EditingPage.Content = value);
                AddCodeTabPanel(tabsBuilder, 1, L["Script"].Value, EditingPage.Script, value => EditingPage.Script = value);
                AddCodeTabPanel(tabsBuilder, 2, L["Style"].Value, EditingPage.Style, value => EditingPage.Style = value);
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// OpenRegion gives each call its own sequence space, so the inner numbers 0–6 can repeat
        /// across calls with different outer sequence values without clashing.
        /// </summary>
        private void AddRequiredTextField(RenderTreeBuilder builder, int sequence, string label, string value, Action<string> valueChanged)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudTextField<string>>(0);
            builder.AddAttribute(1, "Margin", Margin.Dense);
            builder.AddAttribute(2, "Label", label);
            builder.AddAttribute(3, "Required", true);
            builder.AddAttribute(4, "RequiredError", L["ThisFieldIsRequired."].Value);
            builder.AddAttribute(5, "Value", value);
            // The value is captured at render time; after a change the component re-renders and
            // passes the updated value in.
            builder.AddAttribute(6, "ValueChanged", EventCallback.Factory.Create<string>(this, valueChanged));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Unlike the title and slug fields, these multiline fields have no Required attribute, so
        /// Content, Script and Style may be saved empty.
        /// </summary>
        private void AddCodeTabPanel(RenderTreeBuilder builder, int sequence, string text, string value, Action<string> valueChanged)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudTabPanel>(0);
            builder.AddAttribute(1, "Text", text);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(panelBuilder =>
            {
                panelBuilder.OpenComponent<MudTextField<string>>(0);
                panelBuilder.AddAttribute(1, "Margin", Margin.Dense);
                panelBuilder.AddAttribute(2, "Lines", 15);
                panelBuilder.AddAttribute(3, "Class", "mt-2");
                panelBuilder.AddAttribute(4, "Value", value);
                panelBuilder.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<string>(this, valueChanged));
                panelBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }
    }
}
