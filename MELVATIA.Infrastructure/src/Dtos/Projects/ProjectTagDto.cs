namespace MELVATIA.Infrastructure.Dtos.Projects;

/// <summary>
/// A tag on a change log; TagId 0 until saved.
/// </summary>
public class ProjectTagDto
{
    public int TagId { get; set; }
    public int ProjectId { get; set; }
    public int ChangeLogId { get; set; }
    public string Name { get; set; }
}
