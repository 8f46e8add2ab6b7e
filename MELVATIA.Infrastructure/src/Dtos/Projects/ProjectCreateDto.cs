/*
 * Holds the required name and optional customer name of a new project, as CreateProject posts it.
 */
using System.ComponentModel.DataAnnotations;

namespace MELVATIA.Infrastructure.Dtos.Projects;

public class ProjectCreateDto
{
    [Required]
    [Display(Name = "Project Name")]
    public string Name { get; set; }

    [Display(Name = "Customer")]
    public string CustomerName { get; set; }
}
