/*
 * Declares one fixed string constant, NullSelectionValue, on an otherwise empty class.
 */
namespace Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor.Pages.CmsKit;

public class NewsletterSearchViewModel
{
    public const string NullSelectionValue = "empty_value";
}
