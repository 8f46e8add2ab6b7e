/*
 * One project type choice, with whether it is checked.
 */
namespace MELVATIA.Model.SerializedObjects;

public class ProjectTypeData
{
    public bool IsChecked { get; set; }
}
