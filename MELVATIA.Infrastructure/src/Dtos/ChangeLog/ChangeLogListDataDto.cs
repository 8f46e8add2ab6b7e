/*
 * Bundles the lookups a change log list loads once. SetupChangeLogChangeTracking uses them to turn
 * the lookup ids stored in history back into names.
 */
using MELVATIA.Infrastructure.Dtos.ChangeOrders;
using MELVATIA.Infrastructure.Dtos.Helpers;
using MELVATIA.Infrastructure.Dtos.Projects;

namespace MELVATIA.Infrastructure.Dtos.ChangeLog;

/// <summary>
/// The lookups the change log cards choose from, shared by all cards of a list.
/// </summary>
public class ChangeLogListDataDto
{
    /// <summary>
    /// When this is null, status ids in the history stay unmapped and show as stored.
    /// </summary>
    public List<ChangeLogStatusTypeLookupDto>? ChangeLogStatusTypeLookups { get; set; }
    public List<SelectOptionDto<int>> ChangeLogStatusTypeLookupsForSelection { get; set; }
    public List<WorkTypeLookupDto> ProjectTypes { get; set; }
    public List<ChangeOrderDto> ChangeOrders { get; set; }
    public List<ProjectTagDto> Tags { get; set; }
    public List<SelectOptionDto<int>> ChangeLogReasons { get; set; }
    public List<SelectOptionDto<int>> ChangeLogImpacts { get; set; }
    public List<SelectOptionDto<int>> ChangeLogRequestedBys { get; set; }
    public List<SelectOptionDto<int>> CostCodes { get; set; }
}
