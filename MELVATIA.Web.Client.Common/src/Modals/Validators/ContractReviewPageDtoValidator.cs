using FluentValidation;
using MELVATIA.Infrastructure.Dtos.Gateway.ChangeLogs;

namespace MELVATIA.Web.Client.Common.Modals.Validators
{
    /// <summary>
    /// The contract review form (ContractReviewDialog): the review box must be checked, and a
    /// project that uses TPAC needs a schedule type.
    /// </summary>
    public class ContractReviewPageDtoValidator : AbstractValidator<ContractReviewPageDto>
    {
        public ContractReviewPageDtoValidator()
        {
            RuleFor(x => x.ReviewAndAgree).Equal(true).WithMessage("Please check the box to continue.");
            // The schedule type can be picked only once UseTPAC is switched on in the TPAC panel.
            When(x => x.TPACProjectDto != null && x.TPACProjectDto.UseTPAC, () =>
                RuleFor(x => x.TPACProjectDto.SinglePointOfReviewScheduleTypeLookupId).NotNull().WithMessage("Please choose a schedule type."));
        }
    }
}
