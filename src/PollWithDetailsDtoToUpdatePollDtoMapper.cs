/*
 * Reduces a PollWithDetailsDto to an UpdatePollDto, with Mapperly generating the assignments.
 */
using Riok.Mapperly.Abstractions;
using Ixtetor.CmsKit.Admin.Polls;
using Ixtetor.Vcp.Mapperly;

namespace Ixtetor.CmsKit.Pro.Admin.Blazor.MudBlazor;

[Mapper]
public partial class PollWithDetailsDtoToUpdatePollDtoMapper
        : MapperBase<PollWithDetailsDto, UpdatePollDto>
{
    /// <summary>
    /// Only members with a same-named target get copied.
    /// </summary>
    public override partial UpdatePollDto Map(PollWithDetailsDto source);
}
