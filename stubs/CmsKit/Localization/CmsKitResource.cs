// Stand-in for the CMS module's localization resource; its English texts are in CmsKitResource.resx beside it.
namespace Ixtetor.CmsKit.Localization;

public class CmsKitResource
{
}
