/*
 * Pending WBS changes, held as one WBSChangeData object.
 */
using MELVATIA.Model.JPAC.SerializedObjects;

namespace MELVATIA.Infrastructure.Dtos.JPAC;

public class WBSChangeDto
{
    public WBSChangeData Data { get; set; }
}
