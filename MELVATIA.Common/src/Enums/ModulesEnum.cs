/*
 * The modules a company can switch on, as keys of CompanySettingsData.Modules.
 */
namespace MELVATIA.Common.Enums;

public enum ModulesEnum
{
    JPAC,
    TPAC,
}
