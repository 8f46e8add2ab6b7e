namespace MELVATIA.Model.Enums;

/// <summary>
/// The first rate is the IECR; RECRs revise it, and an FRECR is measured against the latest RECR.
/// </summary>
public enum CompositeRateStatusEnum
{
    IECR,
    RECR,
    FRECR,
}
