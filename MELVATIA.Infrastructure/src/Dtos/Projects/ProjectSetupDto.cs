/*
 * Gathers a project's setup: its serialized setup data, market classification ids, minority goal
 * flag, address, status and contract. Every part but the status may be null. The status is a plain
 * enum, so it always holds a value, its default when unset.
 */
using MELVATIA.Common.Enums;
using MELVATIA.Infrastructure.Dtos.Contracts;
using MELVATIA.Model.SerializedObjects;

namespace MELVATIA.Infrastructure.Dtos.Projects;

public class ProjectSetupDto
{
    public ProjectSetupData? Data { get; set; }
    public int? MarketSectorId { get; set; }
    public bool? IsMinorityParticipationGoal { get; set; }
    public int? MarketSegmentId { get; set; }
    public int? MarketCategoryId { get; set; }
    public int? MarketSubcategoryId { get; set; }
    public AddressObjDto? AddressObjDto { get; set; }
    public ProjectStatusTypeEnum ProjectStatusTypeId { get; set; }
    public ContractDto? ContractDto { get; set; }
}
