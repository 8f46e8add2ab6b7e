/*
 * A project's JPAC settings: the weekdays on which updates are due, and an optional grace period.
 */
using System.ComponentModel.DataAnnotations;

namespace MELVATIA.Model.JPAC.SerializedObjects;

public class ProjectData
{
    [Display(Name = "Update Cycle")]
    public List<UpdateCycleData> UpdateCycle { get; set; }

    [Display(Name = "Grace Period")]
    public int? GracePeriod { get; set; }
}
