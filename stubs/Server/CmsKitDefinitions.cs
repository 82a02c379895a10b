// Stand-in for the CMS module's definitions (tag definitions, page feedback entity types, poll widgets, blog features), read from configuration section "CmsKit".
namespace Ixtetor.CmsKit.Server;

public class CmsKitDefinitions
{
    public List<TagDefinition> TagDefinitions { get; set; } = [];

    public List<string> PageFeedbackEntityTypes { get; set; } = [];

    public List<string> PollWidgets { get; set; } = [];

    public List<string> BlogFeatures { get; set; } = [];
}

public class TagDefinition
{
    public string EntityType { get; set; } = string.Empty;

    public string DisplayName { get; set; } = string.Empty;
}
