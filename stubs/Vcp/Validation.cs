// Stand-in for the framework's validation error: the request's failed members, one result each.
using System.ComponentModel.DataAnnotations;

namespace Ixtetor.Vcp.Validation;

public class VcpValidationException(IReadOnlyList<ValidationResult> validationErrors)
    : Exception("The request is not valid.")
{
    public IReadOnlyList<ValidationResult> ValidationErrors { get; } = validationErrors;
}
