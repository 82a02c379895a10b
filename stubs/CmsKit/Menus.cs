// Stand-in for the CMS module's menu contracts: the two DTOs that the menu item mapper joins.
namespace Ixtetor.CmsKit.Menus
{
    public class MenuItemDto
    {
    }
}

namespace Ixtetor.CmsKit.Admin.Menus
{
    public class MenuItemUpdateInput
    {
    }
}
