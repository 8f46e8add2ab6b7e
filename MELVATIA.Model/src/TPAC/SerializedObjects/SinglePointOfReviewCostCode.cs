/*
 * Declares a review cost code type with no members.
 */
namespace MELVATIA.Model.TPAC.SerializedObjects;

public class SinglePointOfReviewCostCode
{
}
