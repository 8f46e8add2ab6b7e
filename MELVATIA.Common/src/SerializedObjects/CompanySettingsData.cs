using MELVATIA.Common.Enums;

namespace MELVATIA.Common.SerializedObjects;

/// <summary>
/// The JSON held in a company's settings.
/// </summary>
public class CompanySettingsData
{
    public Dictionary<ModulesEnum, ModuleData> Modules { get; set; }

    public ChangeLogCalculationTypeEnum ChangeLogCalculationType { get; set; }
}
