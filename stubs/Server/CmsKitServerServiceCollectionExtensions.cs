// Stand-in for the CMS module's server registration: the in-memory store, its definitions and the app services.
using Ixtetor.CmsKit.Admin.Blogs;
using Ixtetor.CmsKit.Admin.Comments;
using Ixtetor.CmsKit.Admin.Faqs;
using Ixtetor.CmsKit.Admin.MediaDescriptors;
using Ixtetor.CmsKit.Admin.PageFeedbacks;
using Ixtetor.CmsKit.Admin.Pages;
using Ixtetor.CmsKit.Admin.Polls;
using Ixtetor.CmsKit.Admin.Tags;
using Ixtetor.CmsKit.Admin.UrlShorting;
using Ixtetor.CmsKit.Public.UrlShorting;
using Ixtetor.CmsKit.Tags;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Ixtetor.CmsKit.Server;

public static class CmsKitServerServiceCollectionExtensions
{
    /// <summary>
    /// Registers the in-memory CMS server: definitions from "CmsKit" (TagDefinitions, PageFeedbackEntityTypes,
    /// PollWidgets, BlogFeatures), starting content from the JSON file named by "CmsKit:SeedFile", the app
    /// services, and <see cref="UrlShortingOptions"/> from "UrlShorting".
    /// </summary>
    public static IServiceCollection AddCmsKitServerStandIn(this IServiceCollection services, IConfiguration configuration)
    {
        services.AddSingleton(configuration.GetSection("CmsKit").Get<CmsKitDefinitions>() ?? new CmsKitDefinitions());
        services.AddSingleton(CmsKitStore.Load(configuration["CmsKit:SeedFile"]));

        services.AddSingleton<IBlogAdminAppService, BlogAdminAppService>();
        services.AddSingleton<IBlogFeatureAdminAppService, BlogFeatureAdminAppService>();
        services.AddSingleton<IBlogPostAdminAppService, BlogPostAdminAppService>();
        services.AddSingleton<MediaDescriptorAdminAppService>();
        services.AddSingleton<IMediaDescriptorAdminAppService>(provider => provider.GetRequiredService<MediaDescriptorAdminAppService>());
        services.AddSingleton<ITagAdminAppService, TagAdminAppService>();
        services.AddSingleton<IEntityTagAdminAppService, EntityTagAdminAppService>();
        services.AddSingleton<ITagAppService, TagAppService>();
        services.AddSingleton<ICommentAdminAppService, CommentAdminAppService>();
        services.AddSingleton<IPageAdminAppService, PageAdminAppService>();
        services.AddSingleton<IFaqGroupAdminAppService, FaqGroupAdminAppService>();
        services.AddSingleton<IFaqSectionAdminAppService, FaqSectionAdminAppService>();
        services.AddSingleton<IFaqQuestionAdminAppService, FaqQuestionAdminAppService>();
        services.AddSingleton<IPageFeedbackAdminAppService, PageFeedbackAdminAppService>();
        services.AddSingleton<IPollAdminAppService, PollAdminAppService>();
        services.AddSingleton<IUrlShortingAdminAppService, UrlShortingAdminAppService>();

        services.Configure<UrlShortingOptions>(configuration.GetSection("UrlShorting"));
        return services;
    }
}
