using System.ComponentModel.DataAnnotations;
using MELVATIA.Infrastructure.Dtos.ChangeLog;

namespace MELVATIA.Infrastructure.Dtos.Gateway.ChangeLogs;

/// <summary>
/// The contract review of a project: its pre-contract change logs, the contract financials and
/// the TPAC settings.
/// </summary>
public class ContractReviewPageDto
{
    public ProjectChangeLogsDto ProjectChangeLogsDto { get; set; }
    public ChangeLogListDataDto ChangeLogListDataDto { get; set; }
    public FinancialsDto ContractFinancials { get; set; } = new();

    [Display(Name = "I have reviewed the items above and agree they make up the contract")]
    public bool ReviewAndAgree { get; set; }

    public TPAC.ProjectDto TPACProjectDto { get; set; }
    public TPAC.TPACProjectListsDto TPACProjectLists { get; set; }
}
