// Stand-in for the CMS module's media descriptor contracts: uploading a file that a page refers to by id.
using System.ComponentModel.DataAnnotations;
using Ixtetor.Vcp.Application.Dtos;
using Ixtetor.Vcp.Content;

namespace Ixtetor.CmsKit.Admin.MediaDescriptors;

public interface IMediaDescriptorAdminAppService
{
    Task<MediaDescriptorDto> CreateAsync(string entityType, CreateMediaInputWithStream inputStream);
}

public class CreateMediaInputWithStream
{
    [Required]
    public string Name { get; set; } = string.Empty;

    [Required]
    public IRemoteStreamContent File { get; set; } = default!;
}

public class MediaDescriptorDto : EntityDto<Guid>
{
}
