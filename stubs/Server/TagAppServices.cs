// Stand-in for the CMS module's tag services (admin tags, entity tags and the public related-tags query), kept in memory.
using Ixtetor.CmsKit.Admin.Tags;
using Ixtetor.CmsKit.Tags;
using Ixtetor.Vcp.Application.Dtos;
using Ixtetor.Vcp.ObjectExtending;
using static Ixtetor.CmsKit.Server.ServerChecks;

namespace Ixtetor.CmsKit.Server;

public class TagAdminAppService(CmsKitStore store, CmsKitDefinitions definitions) : ITagAdminAppService
{
    public Task<PagedResultDto<TagDto>> GetListAsync(TagGetListInput input) => store.RunAsync(() =>
    {
        Validate(input);
        return store.Tags.Where(tag => input.Filter.Matches(tag.Name)).Select(ToDto).ToPagedResult(input, "Name");
    });

    public Task<TagDto> CreateAsync(TagCreateDto input) => store.RunAsync(() =>
    {
        Validate(input);
        EnsureNameIsFree(input.EntityType, input.Name, null);
        var tag = new Tag { Id = Guid.NewGuid(), EntityType = input.EntityType, Name = input.Name };
        input.ExtraProperties.CopyExtraPropertiesTo(tag.ExtraProperties);
        store.Tags.Add(tag);
        return ToDto(tag);
    });

    public Task<TagDto> UpdateAsync(Guid id, TagUpdateDto input) => store.RunAsync(() =>
    {
        Validate(input);
        var tag = store.Tags.Get(id, "tag");
        EnsureNameIsFree(tag.EntityType, input.Name, id);
        tag.Name = input.Name;
        input.ExtraProperties.CopyExtraPropertiesTo(tag.ExtraProperties);
        return ToDto(tag);
    });

    public Task DeleteAsync(Guid id) => store.RunAsync(() =>
    {
        store.Tags.Remove(store.Tags.Get(id, "tag"));
        store.EntityTags.RemoveAll(link => link.TagId == id);
    });

    public Task<List<TagDefinitionDto>> GetTagDefinitionsAsync() => Task.FromResult(definitions.TagDefinitions
        .Select(definition => new TagDefinitionDto { EntityType = definition.EntityType, DisplayName = definition.DisplayName })
        .ToList());

    internal static TagDto ToDto(Tag tag)
    {
        var dto = new TagDto { Id = tag.Id, EntityType = tag.EntityType, Name = tag.Name };
        tag.ExtraProperties.CopyExtraPropertiesTo(dto.ExtraProperties);
        return dto;
    }

    private void EnsureNameIsFree(string entityType, string name, Guid? exceptId)
    {
        if (store.Tags.Any(tag => tag.Id != exceptId && tag.EntityType == entityType && string.Equals(tag.Name, name, StringComparison.OrdinalIgnoreCase)))
        {
            throw new InvalidOperationException($"There is already a tag named {name} for {entityType}.");
        }
    }
}

public class EntityTagAdminAppService(CmsKitStore store) : IEntityTagAdminAppService
{
    public Task SetEntityTagsAsync(EntityTagSetDto input) => store.RunAsync(() =>
    {
        Validate(input);
        var tagIds = (input.Tags ?? [])
            .Where(name => !string.IsNullOrWhiteSpace(name))
            .Select(name => name.Trim())
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .Select(name => FindOrCreate(input.EntityType, name).Id)
            .ToList();
        store.EntityTags.RemoveAll(link => link.EntityId == input.EntityId &&
                                           store.Tags.Any(tag => tag.Id == link.TagId && tag.EntityType == input.EntityType));
        store.EntityTags.AddRange(tagIds.Select(tagId => new EntityTag { TagId = tagId, EntityId = input.EntityId }));
    });

    private Tag FindOrCreate(string entityType, string name)
    {
        var tag = store.Tags.Find(tag => tag.EntityType == entityType && string.Equals(tag.Name, name, StringComparison.OrdinalIgnoreCase));
        if (tag == null)
        {
            tag = new Tag { Id = Guid.NewGuid(), EntityType = entityType, Name = name };
            store.Tags.Add(tag);
        }

        return tag;
    }
}

public class TagAppService(CmsKitStore store) : ITagAppService
{
    public Task<List<TagDto>> GetAllRelatedTagsAsync(string entityType, string entityId) => store.RunAsync(() => store.EntityTags
        .Where(link => link.EntityId == entityId)
        .Select(link => store.Tags.Find(tag => tag.Id == link.TagId && tag.EntityType == entityType))
        .OfType<Tag>()
        .Select(TagAdminAppService.ToDto)
        .ToList());
}
