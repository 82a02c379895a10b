// Stand-in for the CMS module's tag contracts: the admin tag and entity-tag services, the public tag service, their DTOs.
using System.ComponentModel.DataAnnotations;
using Ixtetor.CmsKit.Tags;
using Ixtetor.Vcp.Application.Dtos;
using Ixtetor.Vcp.ObjectExtending;

namespace Ixtetor.CmsKit.Tags
{
    public interface ITagAppService
    {
        Task<List<TagDto>> GetAllRelatedTagsAsync(string entityType, string entityId);
    }

    public class TagDto : ExtensibleEntityDto<Guid>
    {
        public string EntityType { get; set; } = string.Empty;

        public string Name { get; set; } = string.Empty;
    }
}

namespace Ixtetor.CmsKit.Admin.Tags
{
    public interface ITagAdminAppService
    {
        Task<PagedResultDto<TagDto>> GetListAsync(TagGetListInput input);

        Task<TagDto> CreateAsync(TagCreateDto input);

        Task<TagDto> UpdateAsync(Guid id, TagUpdateDto input);

        Task DeleteAsync(Guid id);

        Task<List<TagDefinitionDto>> GetTagDefinitionsAsync();
    }

    public interface IEntityTagAdminAppService
    {
        /// <summary>
        /// Makes the entity's tags exactly the given names, creating tags of that entity type as needed.
        /// </summary>
        Task SetEntityTagsAsync(EntityTagSetDto input);
    }

    public class TagGetListInput : PagedAndSortedResultRequestDto
    {
        public string? Filter { get; set; }
    }

    public class TagCreateDto : ExtensibleObject
    {
        [Required]
        public string EntityType { get; set; } = string.Empty;

        [Required]
        public string Name { get; set; } = string.Empty;
    }

    public class TagUpdateDto : ExtensibleObject
    {
        [Required]
        public string Name { get; set; } = string.Empty;
    }

    public class TagDefinitionDto
    {
        public string EntityType { get; set; } = string.Empty;

        public string DisplayName { get; set; } = string.Empty;
    }

    public class EntityTagSetDto
    {
        [Required]
        public string EntityId { get; set; } = string.Empty;

        [Required]
        public string EntityType { get; set; } = string.Empty;

        public List<string> Tags { get; set; } = [];
    }
}
