/*
 * A review's data; a ReportStatus listed in IsDoneStatuses marks the report as delivered.
 */
using MELVATIA.Model.TPAC.Enums;

namespace MELVATIA.Model.TPAC.SerializedObjects;

public class SinglePointOfReviewData
{
    public SinglePointOfReviewStatusEnum ReportStatus { get; set; }
}
