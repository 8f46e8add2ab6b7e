using System.ComponentModel.DataAnnotations;

namespace MELVATIA.Common.Enums;

/// <summary>
/// A project's stage, in lifecycle order: bid (Draft, Submitted), then won (PrebackLog, Awarded)
/// or Lost, then the work (Active, Closeout, Complete).
/// </summary>
public enum ProjectStatusTypeEnum
{
    Draft,
    Submitted,
    [Display(Name = "Pre-Backlog")]
    PrebackLog,
    Awarded,
    Lost,
    Active,
    Closeout,
    Complete,
}
