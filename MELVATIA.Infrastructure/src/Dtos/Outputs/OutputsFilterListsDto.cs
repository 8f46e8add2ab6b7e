/*
 * Lists the single point of review options offered to that outputs filter.
 */
using MELVATIA.Infrastructure.Dtos.Helpers;

namespace MELVATIA.Infrastructure.Dtos.Outputs;

public class OutputsFilterListsDto
{
    public List<SelectOptionDto<int>> SinglePointOfReviews { get; set; }
}
