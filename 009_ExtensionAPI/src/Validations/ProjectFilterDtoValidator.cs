/*
 * Rejects a ProjectFilterDto unless both IdProject and IdExtension are non-null.
 */
using Extension.API.DTO;
using FluentValidation;

namespace Extension.API.Validations;

public class ProjectFilterDtoValidator : AbstractValidator<ProjectFilterDto>
{
    public ProjectFilterDtoValidator()
    {
        RuleFor(x => x.IdProject).NotNull();
        RuleFor(x => x.IdExtension).NotNull();
    }
}
