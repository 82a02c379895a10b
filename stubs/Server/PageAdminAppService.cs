// Stand-in for the CMS module's page admin service, kept in memory, with concurrency stamps.
using Ixtetor.CmsKit.Admin.Pages;
using Ixtetor.Vcp.Application.Dtos;
using Ixtetor.Vcp.ObjectExtending;
using static Ixtetor.CmsKit.Server.ServerChecks;

namespace Ixtetor.CmsKit.Server;

public class PageAdminAppService(CmsKitStore store) : IPageAdminAppService
{
    public Task<PagedResultDto<PageDto>> GetListAsync(GetPagesInputDto input) => store.RunAsync(() =>
    {
        Validate(input);
        return store.Pages.Where(page => input.Filter.Matches(page.Title, page.Slug)).Select(ToDto).ToPagedResult(input, "Title");
    });

    public Task<PageDto> GetAsync(Guid id) => store.RunAsync(() => ToDto(store.Pages.Get(id, "page")));

    public Task<PageDto> CreateAsync(CreatePageInputDto input) => store.RunAsync(() =>
    {
        Validate(input);
        var page = new Page
        {
            Id = Guid.NewGuid(),
            Title = input.Title,
            Slug = input.Slug,
            Content = input.Content,
            Script = input.Script,
            Style = input.Style,
            ConcurrencyStamp = NewStamp(),
            CreationTime = DateTime.Now
        };
        input.ExtraProperties.CopyExtraPropertiesTo(page.ExtraProperties);
        store.Pages.Add(page);
        return ToDto(page);
    });

    public Task<PageDto> UpdateAsync(Guid id, UpdatePageInputDto input) => store.RunAsync(() =>
    {
        Validate(input);
        var page = store.Pages.Get(id, "page");
        if (input.ConcurrencyStamp != page.ConcurrencyStamp)
        {
            throw new InvalidOperationException("The page was changed by someone else after you opened it. Reload it and make your changes again.");
        }

        page.Title = input.Title;
        page.Slug = input.Slug;
        page.Content = input.Content;
        page.Script = input.Script;
        page.Style = input.Style;
        input.ExtraProperties.CopyExtraPropertiesTo(page.ExtraProperties);
        page.ConcurrencyStamp = NewStamp();
        page.LastModificationTime = DateTime.Now;
        return ToDto(page);
    });

    public Task DeleteAsync(Guid id) => store.RunAsync(() => { store.Pages.Remove(store.Pages.Get(id, "page")); });

    private static string NewStamp() => Guid.NewGuid().ToString("N");

    private static PageDto ToDto(Page page)
    {
        var dto = new PageDto
        {
            Id = page.Id,
            Title = page.Title,
            Slug = page.Slug,
            Content = page.Content,
            Script = page.Script,
            Style = page.Style,
            ConcurrencyStamp = page.ConcurrencyStamp,
            CreationTime = page.CreationTime,
            LastModificationTime = page.LastModificationTime
        };
        page.ExtraProperties.CopyExtraPropertiesTo(dto.ExtraProperties);
        return dto;
    }
}
