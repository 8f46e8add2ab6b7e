/*
 * Declares a burn-down report item type with no members.
 */
namespace MELVATIA.Infrastructure.Dtos.Reports;

public class BurnDownReportItemDto
{
}
