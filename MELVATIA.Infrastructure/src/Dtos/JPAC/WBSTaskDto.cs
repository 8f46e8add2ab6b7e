namespace MELVATIA.Infrastructure.Dtos.JPAC;

public class WBSTaskDto
{
    public int WBSTaskId { get; set; }
    public string WBSTaskNumber { get; set; }
    public int CostCodeLookupId { get; set; }

    /// <summary>
    /// Baseline labor hours budget.
    /// </summary>
    public decimal? BLHB { get; set; }
}
