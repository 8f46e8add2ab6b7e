/*
 * Wraps a review's serialized data, which may be null.
 */
using MELVATIA.Model.TPAC.SerializedObjects;

namespace MELVATIA.Infrastructure.Dtos.TPAC;

public class ProjectSinglePointOfReviewDto
{
    public SinglePointOfReviewData? Data { get; set; }
}
