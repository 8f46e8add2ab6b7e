namespace MELVATIA.Infrastructure.Dtos.Reports;

public class ProjectListingDto
{
}
