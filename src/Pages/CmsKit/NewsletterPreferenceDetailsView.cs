/*
 * Holds one preference value, the text shown for it, and whether it is selected.
 */
namespace Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor.Pages.CmsKit;

public class NewsletterPreferenceDetailsView
{
    public bool IsSelected { get; set; }

    public string Preference { get; set; } = string.Empty;

    public string DisplayPreference { get; set; } = string.Empty;
}
