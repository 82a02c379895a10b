// Stand-in for the CMS module's media descriptor admin service: uploaded files kept in memory, readable by the host by id.
using Ixtetor.CmsKit.Admin.MediaDescriptors;
using static Ixtetor.CmsKit.Server.ServerChecks;

namespace Ixtetor.CmsKit.Server;

public class MediaDescriptorAdminAppService(CmsKitStore store) : IMediaDescriptorAdminAppService
{
    public Task<MediaDescriptorDto> CreateAsync(string entityType, CreateMediaInputWithStream inputStream) => store.RunAsync(() =>
    {
        Validate(inputStream);
        if (string.IsNullOrWhiteSpace(entityType))
        {
            throw new ArgumentException("A media file needs the type of the entity it belongs to.");
        }

        using var content = new MemoryStream();
        inputStream.File.GetStream().CopyTo(content);
        var media = new MediaFile
        {
            Id = Guid.NewGuid(),
            EntityType = entityType,
            Name = inputStream.Name,
            ContentType = inputStream.File.ContentType,
            Content = content.ToArray()
        };
        store.MediaFiles.Add(media);
        return new MediaDescriptorDto { Id = media.Id };
    });

    /// <summary>
    /// A copy of the stored file's bytes and its content type, or null when there is no file with that id.
    /// </summary>
    public (byte[] Content, string ContentType)? GetContent(Guid id) => store.Run<(byte[], string)?>(() =>
        store.MediaFiles.Find(media => media.Id == id) is { } media ? (media.Content.ToArray(), media.ContentType) : null);
}
