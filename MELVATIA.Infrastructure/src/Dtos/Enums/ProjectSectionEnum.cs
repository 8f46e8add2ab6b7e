namespace MELVATIA.Infrastructure.Dtos.Enums;

/// <summary>
/// The sections of a project's pages.
/// </summary>
public enum ProjectSectionEnum
{
    ProjectSetup,
    PursuitInformation,
    ProjectProfile,
    JPAC,
    TPAC,
    ProjectTeam,
    PSP,
    Location,
}
