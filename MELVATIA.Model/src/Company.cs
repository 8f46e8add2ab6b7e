/*
 * A company record whose settings are kept as a JSON string.
 */
namespace MELVATIA.Model;

public class Company
{
    public int Id { get; set; }
    public string? Name { get; set; }

    /// <summary>
    /// JSON of MELVATIA.Common.SerializedObjects.CompanySettingsData.
    /// </summary>
    public string? CompanySettingsData { get; set; }
}
