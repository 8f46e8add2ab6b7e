/*
 * One cost code row of a change log; a non-null EstimatedCost here makes ChangeLogDto.IsBlankLine
 * false.
 */
using System.ComponentModel.DataAnnotations;

namespace MELVATIA.Infrastructure.Dtos.ChangeLog;

public class ChangeLogCostCodeDto
{
    public int CostCodeLookupId { get; set; }
    public string Name { get; set; }
    public int SortOrder { get; set; }

    [Display(Name = "Estimated Cost")]
    public decimal? EstimatedCost { get; set; }
}
