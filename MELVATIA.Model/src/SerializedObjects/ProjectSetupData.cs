/*
 * Lists project types, each with a checked flag; may be null.
 */
namespace MELVATIA.Model.SerializedObjects;

public class ProjectSetupData
{
    public List<ProjectTypeData>? ProjectTypes { get; set; }
}
