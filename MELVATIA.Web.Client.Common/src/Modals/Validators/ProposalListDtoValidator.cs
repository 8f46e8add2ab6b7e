using FluentValidation;
using MELVATIA.Common.Enums;
using MELVATIA.Infrastructure.Dtos.PnB.Proposals;

namespace MELVATIA.Web.Client.Common.Modals.Validators
{
    /// <summary>
    /// The proposal version change form (ProposalVersionChangeDialog): each proposal it shows must
    /// be reviewed and given a revision name and bid due date.
    /// </summary>
    public class ProposalListDtoValidator : AbstractValidator<ProposalListDto>
    {
        public ProposalListDtoValidator()
        {
            // Only submitted proposals whose financials have changed are shown, so only they are checked.
            RuleForEach(x => x.ProposalDtos)
                .Where(p => p.FinancialsHaveChanged && p.StatusTypeId == ProjectStatusTypeEnum.Submitted)
                .ChildRules(p =>
                {
                    p.RuleFor(x => x.ChangesReviewed).Equal(true).WithMessage("Please check the box to confirm you reviewed the changes.");
                    p.RuleFor(x => x.RevisionName).NotEmpty();
                    p.RuleFor(x => x.BidDueDate).NotNull();
                });
        }
    }
}
