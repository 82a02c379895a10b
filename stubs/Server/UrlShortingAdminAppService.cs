// Stand-in for the CMS module's URL forwarding admin service, kept in memory.
using System.Text.RegularExpressions;
using Ixtetor.CmsKit.Admin.UrlShorting;
using Ixtetor.Vcp.Application.Dtos;
using static Ixtetor.CmsKit.Server.ServerChecks;

namespace Ixtetor.CmsKit.Server;

public class UrlShortingAdminAppService(CmsKitStore store) : IUrlShortingAdminAppService
{
    public Task<PagedResultDto<ShortenedUrlDto>> GetListAsync(GetShortenedUrlListInput input) => store.RunAsync(() =>
    {
        Validate(input);
        return store.ShortenedUrls.Where(url => input.ShortenedUrlFilter.Matches(url.Source, url.Target)).Select(ToDto).ToPagedResult(input, "Source");
    });

    public Task<ShortenedUrlDto> CreateAsync(CreateShortenedUrlDto input) => store.RunAsync(() =>
    {
        Validate(input);
        if (store.ShortenedUrls.Any(url => url.Source == input.Source))
        {
            throw new InvalidOperationException($"There is already a forwarding for the source {input.Source}.");
        }

        if (input.IsRegex)
        {
            try
            {
                _ = new Regex(input.Source);
            }
            catch (ArgumentException exception)
            {
                throw new ArgumentException($"The source is not a valid regular expression: {exception.Message}");
            }
        }

        var url = new ShortenedUrl { Id = Guid.NewGuid(), Source = input.Source, Target = input.Target, IsRegex = input.IsRegex };
        store.ShortenedUrls.Add(url);
        return ToDto(url);
    });

    public Task<ShortenedUrlDto> UpdateAsync(Guid id, UpdateShortenedUrlDto input) => store.RunAsync(() =>
    {
        Validate(input);
        var url = store.ShortenedUrls.Get(id, "URL forwarding");
        url.Target = input.Target;
        return ToDto(url);
    });

    public Task DeleteAsync(Guid id) => store.RunAsync(() => { store.ShortenedUrls.Remove(store.ShortenedUrls.Get(id, "URL forwarding")); });

    private static ShortenedUrlDto ToDto(ShortenedUrl url) => new() { Id = url.Id, Source = url.Source, Target = url.Target, IsRegex = url.IsRegex };
}
