/*
 * The on/off state of one module, stored per ModulesEnum key in CompanySettingsData.Modules.
 */
namespace MELVATIA.Common.SerializedObjects;

public class ModuleData
{
    public bool IsActive { get; set; }
}
