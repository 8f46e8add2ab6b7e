/*
 * Carries a project's JPAC switch, its first update date and its serialized ProjectData settings
 * between the back end and the pages.
 */
using System.ComponentModel.DataAnnotations;
using MELVATIA.Model.JPAC.SerializedObjects;

namespace MELVATIA.Infrastructure.Dtos.JPAC;

/// <summary>
/// A project's JPAC settings.
/// </summary>
public class ProjectDto
{
    [Display(Name = "Use JPAC")]
    public bool UseJPAC { get; set; }

    [Display(Name = "First Update Date")]
    public DateTime? FirstUpdateDate { get; set; }

    public ProjectData Data { get; set; }
}
