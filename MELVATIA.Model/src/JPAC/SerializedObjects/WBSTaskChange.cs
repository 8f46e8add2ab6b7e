namespace MELVATIA.Model.JPAC.SerializedObjects;

public class WBSTaskChange
{
    public string WBSTaskNumber { get; set; }

    /// <summary>
    /// 0 until matched to its task.
    /// </summary>
    public int WBSTaskId { get; set; }
}
