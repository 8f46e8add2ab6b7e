/*
 * Holds a list of WBS task changes, each naming its task by number.
 */
namespace MELVATIA.Model.JPAC.SerializedObjects;

public class WBSChangeData
{
    public List<WBSTaskChange> Changes { get; set; }
}
