/*
 * Converts a MenuItemDto into a MenuItemUpdateInput, taking types from both the admin and shared
 * menu namespaces.
 */
using Riok.Mapperly.Abstractions;
using Ixtetor.CmsKit.Admin.Menus;
using Ixtetor.CmsKit.Menus;
using Ixtetor.Vcp.Mapperly;

namespace Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor;

[Mapper]
public partial class MenuItemDtoToMenuItemUpdateInputMapper
        : MapperBase<MenuItemDto, MenuItemUpdateInput>
{
    /// <summary>
    /// Mapperly generates this method, matching members by name.
    /// </summary>
    public override partial MenuItemUpdateInput Map(MenuItemDto source);
}
