// Stand-in for the CMS module's blog, blog feature and blog post admin services, kept in memory.
using Ixtetor.CmsKit.Admin.Blogs;
using Ixtetor.CmsKit.Blogs;
using Ixtetor.Vcp.Application.Dtos;
using static Ixtetor.CmsKit.Server.ServerChecks;

namespace Ixtetor.CmsKit.Server;

public class BlogAdminAppService(CmsKitStore store) : IBlogAdminAppService
{
    public Task<PagedResultDto<BlogDto>> GetListAsync(BlogGetListInput input) => store.RunAsync(() =>
    {
        Validate(input);
        return store.Blogs.Select(ToDto).ToPagedResult(input, "Name");
    });

    public Task<ListResultDto<BlogDto>> GetAllListAsync() => store.RunAsync(() =>
        new ListResultDto<BlogDto> { Items = store.Blogs.Select(ToDto).OrderBy(blog => blog.Name).ToList() });

    public Task<BlogDto> GetAsync(Guid id) => store.RunAsync(() => ToDto(store.Blogs.Get(id, "blog")));

    public Task<BlogDto> CreateAsync(CreateBlogDto input) => store.RunAsync(() =>
    {
        Validate(input);
        var blog = new Blog { Id = Guid.NewGuid(), Name = input.Name, Slug = input.Slug };
        store.Blogs.Add(blog);
        return ToDto(blog);
    });

    public Task<BlogDto> UpdateAsync(Guid id, UpdateBlogDto input) => store.RunAsync(() =>
    {
        Validate(input);
        var blog = store.Blogs.Get(id, "blog");
        blog.Name = input.Name;
        blog.Slug = input.Slug;
        return ToDto(blog);
    });

    /// <summary>
    /// Deletes the blog with the posts it still has.
    /// </summary>
    public Task DeleteAsync(Guid id) => store.RunAsync(() =>
    {
        store.Blogs.Remove(store.Blogs.Get(id, "blog"));
        store.BlogPosts.RemoveAll(post => post.BlogId == id);
    });

    public Task MoveAllBlogPostsAsync(Guid blogId, Guid? assignToBlogId) => store.RunAsync(() =>
    {
        store.Blogs.Get(blogId, "blog");
        if (assignToBlogId == null)
        {
            store.BlogPosts.RemoveAll(post => post.BlogId == blogId);
            return;
        }

        store.Blogs.Get(assignToBlogId.Value, "blog");
        foreach (var post in store.BlogPosts.Where(post => post.BlogId == blogId))
        {
            post.BlogId = assignToBlogId.Value;
        }
    });

    private BlogDto ToDto(Blog blog) => new()
    {
        Id = blog.Id,
        Name = blog.Name,
        Slug = blog.Slug,
        BlogPostCount = store.BlogPosts.Count(post => post.BlogId == blog.Id)
    };
}

public class BlogFeatureAdminAppService(CmsKitStore store, CmsKitDefinitions definitions) : IBlogFeatureAdminAppService
{
    public Task<List<BlogFeatureDto>> GetListAsync(Guid blogId) => store.RunAsync(() =>
    {
        var blog = store.Blogs.Get(blogId, "blog");
        return definitions.BlogFeatures
            .Select(name => new BlogFeatureDto { FeatureName = name, IsEnabled = blog.Features.GetValueOrDefault(name, true) })
            .ToList();
    });

    public Task SetAsync(Guid blogId, BlogFeatureInputDto dto) => store.RunAsync(() =>
    {
        Validate(dto);
        var blog = store.Blogs.Get(blogId, "blog");
        if (!definitions.BlogFeatures.Contains(dto.FeatureName))
        {
            throw new KeyNotFoundException($"There is no blog feature named {dto.FeatureName}.");
        }

        blog.Features[dto.FeatureName] = dto.IsEnabled;
    });
}

public class BlogPostAdminAppService(CmsKitStore store) : IBlogPostAdminAppService
{
    public Task<PagedResultDto<BlogPostListDto>> GetListAsync(BlogPostGetListInput input) => store.RunAsync(() =>
    {
        Validate(input);
        return store.BlogPosts
            .Where(post => input.Filter.Matches(post.Title, post.Slug) && (input.Status == null || post.Status == input.Status))
            .Select(post => new BlogPostListDto
            {
                Id = post.Id,
                BlogName = store.Blogs.Find(blog => blog.Id == post.BlogId)?.Name ?? string.Empty,
                Title = post.Title,
                Slug = post.Slug,
                CreationTime = post.CreationTime,
                Status = post.Status
            })
            .ToPagedResult(input, "CreationTime DESC");
    });

    public Task<BlogPostDto> GetAsync(Guid id) => store.RunAsync(() => ToDto(store.BlogPosts.Get(id, "blog post")));

    public Task<BlogPostDto> CreateAsync(CreateBlogPostDto input) => store.RunAsync(() =>
    {
        Validate(input);
        store.Blogs.Get(input.BlogId, "blog");
        var post = new BlogPost
        {
            Id = Guid.NewGuid(),
            BlogId = input.BlogId,
            Title = input.Title,
            Slug = input.Slug,
            ShortDescription = input.ShortDescription,
            Content = input.Content,
            CoverImageMediaId = input.CoverImageMediaId,
            Status = BlogPostStatus.Draft,
            CreationTime = DateTime.Now
        };
        store.BlogPosts.Add(post);
        return ToDto(post);
    });

    public Task<BlogPostDto> UpdateAsync(Guid id, UpdateBlogPostDto input) => store.RunAsync(() =>
    {
        Validate(input);
        var post = store.BlogPosts.Get(id, "blog post");
        post.Title = input.Title;
        post.Slug = input.Slug;
        post.ShortDescription = input.ShortDescription;
        post.Content = input.Content;
        post.CoverImageMediaId = input.CoverImageMediaId;
        return ToDto(post);
    });

    public Task DeleteAsync(Guid id) => store.RunAsync(() => { store.BlogPosts.Remove(store.BlogPosts.Get(id, "blog post")); });

    public Task PublishAsync(Guid id) => SetStatusAsync(id, BlogPostStatus.Active);

    public Task SendToReviewAsync(Guid id) => SetStatusAsync(id, BlogPostStatus.WaitingForReview);

    public Task DraftAsync(Guid id) => SetStatusAsync(id, BlogPostStatus.Draft);

    private Task SetStatusAsync(Guid id, BlogPostStatus status) =>
        store.RunAsync(() => { store.BlogPosts.Get(id, "blog post").Status = status; });

    private static BlogPostDto ToDto(BlogPost post) => new()
    {
        Id = post.Id,
        BlogId = post.BlogId,
        Title = post.Title,
        Slug = post.Slug,
        ShortDescription = post.ShortDescription,
        Content = post.Content,
        CoverImageMediaId = post.CoverImageMediaId,
        Status = post.Status,
        CreationTime = post.CreationTime
    };
}
