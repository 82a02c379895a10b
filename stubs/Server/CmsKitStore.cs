// Stand-in for the CMS module's database: the server's records, kept in memory, loaded from the seed file and guarded by one lock.
using System.Text.Json;
using System.Text.Json.Serialization;
using Ixtetor.CmsKit.Blogs;

namespace Ixtetor.CmsKit.Server;

public abstract class Entity
{
    public Guid Id { get; set; }
}

public abstract class ExtensibleEntity : Entity
{
    public Dictionary<string, object?> ExtraProperties { get; set; } = new();
}

public class Blog : Entity
{
    public string Name { get; set; } = string.Empty;

    public string Slug { get; set; } = string.Empty;

    /// <summary>
    /// The stored state of each blog feature that was set; a feature never set is enabled.
    /// </summary>
    public Dictionary<string, bool> Features { get; set; } = new();
}

public class BlogPost : Entity
{
    public Guid BlogId { get; set; }

    public string Title { get; set; } = string.Empty;

    public string Slug { get; set; } = string.Empty;

    public string? ShortDescription { get; set; }

    public string? Content { get; set; }

    public Guid? CoverImageMediaId { get; set; }

    public BlogPostStatus Status { get; set; }

    public DateTime CreationTime { get; set; }
}

public class MediaFile : Entity
{
    public string EntityType { get; set; } = string.Empty;

    public string Name { get; set; } = string.Empty;

    public string ContentType { get; set; } = string.Empty;

    public byte[] Content { get; set; } = [];
}

public class Tag : ExtensibleEntity
{
    public string EntityType { get; set; } = string.Empty;

    public string Name { get; set; } = string.Empty;
}

public class EntityTag
{
    public Guid TagId { get; set; }

    public string EntityId { get; set; } = string.Empty;
}

public class Comment : Entity
{
    public string EntityType { get; set; } = string.Empty;

    public string EntityId { get; set; } = string.Empty;

    public string Text { get; set; } = string.Empty;

    public Guid? RepliedCommentId { get; set; }

    public DateTime CreationTime { get; set; }

    public string Author { get; set; } = string.Empty;
}

public class Page : ExtensibleEntity
{
    public string Title { get; set; } = string.Empty;

    public string Slug { get; set; } = string.Empty;

    public string? Content { get; set; }

    public string? Script { get; set; }

    public string? Style { get; set; }

    public string ConcurrencyStamp { get; set; } = string.Empty;

    public DateTime CreationTime { get; set; }

    public DateTime? LastModificationTime { get; set; }
}

public class FaqGroup : Entity
{
    public string Name { get; set; } = string.Empty;

    public DateTime CreationTime { get; set; }
}

public class FaqSection : ExtensibleEntity
{
    public Guid GroupId { get; set; }

    public string Name { get; set; } = string.Empty;

    public int Order { get; set; }

    public DateTime CreationTime { get; set; }
}

public class FaqQuestion : ExtensibleEntity
{
    public Guid SectionId { get; set; }

    public string Title { get; set; } = string.Empty;

    public string Text { get; set; } = string.Empty;

    public int Order { get; set; }

    public DateTime CreationTime { get; set; }
}

public class PageFeedback : Entity
{
    public string EntityType { get; set; } = string.Empty;

    public string EntityId { get; set; } = string.Empty;

    public string Url { get; set; } = string.Empty;

    public bool IsUseful { get; set; }

    public string UserNote { get; set; } = string.Empty;

    public bool IsHandled { get; set; }

    public string AdminNote { get; set; } = string.Empty;

    public DateTime CreationTime { get; set; }
}

public class PageFeedbackSetting
{
    /// <summary>
    /// Null for the default setting.
    /// </summary>
    public string? EntityType { get; set; }

    public string? EmailAddresses { get; set; }
}

public class Poll : Entity
{
    public string Question { get; set; } = string.Empty;

    public string? Name { get; set; }

    public string Code { get; set; } = string.Empty;

    public string? Widget { get; set; }

    public DateTime StartDate { get; set; }

    public DateTime? EndDate { get; set; }

    public DateTime? ResultShowingEndDate { get; set; }

    public bool ShowHoursLeft { get; set; }

    public bool AllowMultipleVote { get; set; }

    public bool ShowVoteCount { get; set; }

    public bool ShowResultWithoutGivingVote { get; set; }

    public List<PollOption> Options { get; set; } = [];
}

public class PollOption : Entity
{
    public string Text { get; set; } = string.Empty;

    public int Order { get; set; }

    public int VoteCount { get; set; }
}

public class ShortenedUrl : Entity
{
    public string Source { get; set; } = string.Empty;

    public string Target { get; set; } = string.Empty;

    public bool IsRegex { get; set; }
}

/// <summary>
/// Everything the server holds. Its lists are read and changed only inside <see cref="Run{T}"/>, which holds
/// the one lock.
/// </summary>
public class CmsKitStore
{
    private static readonly JsonSerializerOptions SeedOptions = new()
    {
        ReadCommentHandling = JsonCommentHandling.Skip,
        PropertyNameCaseInsensitive = true,
        Converters = { new JsonStringEnumConverter() }
    };

    private readonly Lock _sync = new();

    public List<Blog> Blogs { get; set; } = [];

    public List<BlogPost> BlogPosts { get; set; } = [];

    public List<MediaFile> MediaFiles { get; set; } = [];

    public List<Tag> Tags { get; set; } = [];

    public List<EntityTag> EntityTags { get; set; } = [];

    public List<Comment> Comments { get; set; } = [];

    public List<Page> Pages { get; set; } = [];

    public List<FaqGroup> FaqGroups { get; set; } = [];

    public List<FaqSection> FaqSections { get; set; } = [];

    public List<FaqQuestion> FaqQuestions { get; set; } = [];

    public List<PageFeedback> PageFeedbacks { get; set; } = [];

    public List<PageFeedbackSetting> PageFeedbackSettings { get; set; } = [];

    public List<Poll> Polls { get; set; } = [];

    public List<ShortenedUrl> ShortenedUrls { get; set; } = [];

    /// <summary>
    /// Reads the seed file; a relative path is taken from the application's base directory. No file name
    /// gives an empty store.
    /// </summary>
    public static CmsKitStore Load(string? seedFile)
    {
        if (string.IsNullOrWhiteSpace(seedFile))
        {
            return new CmsKitStore();
        }

        var path = Path.Combine(AppContext.BaseDirectory, seedFile);
        if (!File.Exists(path))
        {
            throw new FileNotFoundException($"The CMS seed file {path} does not exist.", path);
        }

        var store = JsonSerializer.Deserialize<CmsKitStore>(File.ReadAllText(path), SeedOptions) ?? new CmsKitStore();
        foreach (var entity in store.Tags.Concat<ExtensibleEntity>(store.Pages).Concat(store.FaqSections).Concat(store.FaqQuestions))
        {
            foreach (var key in entity.ExtraProperties.Keys.ToList())
            {
                entity.ExtraProperties[key] = ToPlainValue(entity.ExtraProperties[key]);
            }
        }

        return store;
    }

    public T Run<T>(Func<T> action)
    {
        lock (_sync)
        {
            return action();
        }
    }

    /// <summary>
    /// Runs the action under the lock; what it throws comes back as a faulted task.
    /// </summary>
    public Task<T> RunAsync<T>(Func<T> action)
    {
        try
        {
            return Task.FromResult(Run(action));
        }
        catch (Exception exception)
        {
            return Task.FromException<T>(exception);
        }
    }

    public Task RunAsync(Action action) => RunAsync(() =>
    {
        action();
        return true;
    });

    private static object? ToPlainValue(object? value) => value is not JsonElement element
        ? value
        : element.ValueKind switch
        {
            JsonValueKind.String => element.GetString(),
            JsonValueKind.Number => element.TryGetInt64(out var number) ? number : element.GetDouble(),
            JsonValueKind.True => true,
            JsonValueKind.False => false,
            JsonValueKind.Null or JsonValueKind.Undefined => null,
            _ => element.GetRawText()
        };
}
