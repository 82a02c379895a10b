// Stand-in for the CMS module's URL forwarding contracts: the admin service, its DTOs and the public options.
using System.ComponentModel.DataAnnotations;
using Ixtetor.Vcp.Application.Dtos;

namespace Ixtetor.CmsKit.Public.UrlShorting
{
    public class UrlShortingOptions
    {
        public bool RegexIgnoreCase { get; set; }
    }
}

namespace Ixtetor.CmsKit.Admin.UrlShorting
{
    public interface IUrlShortingAdminAppService
    {
        Task<PagedResultDto<ShortenedUrlDto>> GetListAsync(GetShortenedUrlListInput input);

        Task<ShortenedUrlDto> CreateAsync(CreateShortenedUrlDto input);

        Task<ShortenedUrlDto> UpdateAsync(Guid id, UpdateShortenedUrlDto input);

        Task DeleteAsync(Guid id);
    }

    public class GetShortenedUrlListInput : PagedAndSortedResultRequestDto
    {
        public string? ShortenedUrlFilter { get; set; }
    }

    public class ShortenedUrlDto : EntityDto<Guid>
    {
        public string Source { get; set; } = string.Empty;

        public string Target { get; set; } = string.Empty;

        public bool IsRegex { get; set; }
    }

    public class CreateShortenedUrlDto
    {
        [Required]
        public string Source { get; set; } = string.Empty;

        [Required]
        public string Target { get; set; } = string.Empty;

        public bool IsRegex { get; set; }
    }

    public class UpdateShortenedUrlDto
    {
        [Required]
        public string Target { get; set; } = string.Empty;
    }
}
