// Stand-in for the framework's extension-property modal kind: which dialog the editor sits in.
namespace Ixtetor.Vcp.MudBlazorUI.Components.ObjectExtending;

public enum ExtensionPropertyModalType
{
    CreateModal,
    EditModal
}
