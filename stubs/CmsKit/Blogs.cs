// Stand-in for the CMS module's blog and blog post contracts: app service interfaces and their DTOs.
using System.ComponentModel.DataAnnotations;
using Ixtetor.CmsKit.Blogs;
using Ixtetor.Vcp.Application.Dtos;

namespace Ixtetor.CmsKit.Blogs
{
    public enum BlogPostStatus
    {
        Draft,
        Active,
        WaitingForReview,
        Archived
    }

    public class BlogFeatureDto
    {
        public string FeatureName { get; set; } = string.Empty;

        public bool IsEnabled { get; set; }
    }
}

namespace Ixtetor.CmsKit.Admin.Blogs
{
    public interface IBlogAdminAppService
    {
        Task<PagedResultDto<BlogDto>> GetListAsync(BlogGetListInput input);

        Task<ListResultDto<BlogDto>> GetAllListAsync();

        Task<BlogDto> GetAsync(Guid id);

        Task<BlogDto> CreateAsync(CreateBlogDto input);

        Task<BlogDto> UpdateAsync(Guid id, UpdateBlogDto input);

        Task DeleteAsync(Guid id);

        /// <summary>
        /// Moves the blog's posts to the target blog, or deletes them when the target is null.
        /// </summary>
        Task MoveAllBlogPostsAsync(Guid blogId, Guid? assignToBlogId);
    }

    public interface IBlogFeatureAdminAppService
    {
        Task<List<BlogFeatureDto>> GetListAsync(Guid blogId);

        Task SetAsync(Guid blogId, BlogFeatureInputDto dto);
    }

    public interface IBlogPostAdminAppService
    {
        Task<PagedResultDto<BlogPostListDto>> GetListAsync(BlogPostGetListInput input);

        Task<BlogPostDto> GetAsync(Guid id);

        Task<BlogPostDto> CreateAsync(CreateBlogPostDto input);

        Task<BlogPostDto> UpdateAsync(Guid id, UpdateBlogPostDto input);

        Task DeleteAsync(Guid id);

        Task PublishAsync(Guid id);

        Task SendToReviewAsync(Guid id);

        Task DraftAsync(Guid id);
    }

    public class BlogGetListInput : PagedAndSortedResultRequestDto
    {
    }

    public class BlogDto : EntityDto<Guid>
    {
        public string Name { get; set; } = string.Empty;

        public string Slug { get; set; } = string.Empty;

        public long BlogPostCount { get; set; }
    }

    public class CreateBlogDto
    {
        [Required]
        public string Name { get; set; } = string.Empty;

        [Required]
        public string Slug { get; set; } = string.Empty;
    }

    public class UpdateBlogDto
    {
        [Required]
        public string Name { get; set; } = string.Empty;

        [Required]
        public string Slug { get; set; } = string.Empty;
    }

    public class BlogFeatureInputDto
    {
        [Required]
        public string FeatureName { get; set; } = string.Empty;

        public bool IsEnabled { get; set; }
    }

    public class BlogPostGetListInput : PagedAndSortedResultRequestDto
    {
        public string? Filter { get; set; }

        public BlogPostStatus? Status { get; set; }
    }

    public class BlogPostListDto : EntityDto<Guid>
    {
        public string BlogName { get; set; } = string.Empty;

        public string Title { get; set; } = string.Empty;

        public string Slug { get; set; } = string.Empty;

        public DateTime CreationTime { get; set; }

        public BlogPostStatus Status { get; set; }
    }

    public class BlogPostDto : EntityDto<Guid>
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

    public class CreateBlogPostDto : UpdateBlogPostDto
    {
        public Guid BlogId { get; set; }
    }

    public class UpdateBlogPostDto
    {
        [Required]
        public string Title { get; set; } = string.Empty;

        [Required]
        public string Slug { get; set; } = string.Empty;

        public string? ShortDescription { get; set; }

        public string? Content { get; set; }

        public Guid? CoverImageMediaId { get; set; }
    }
}
