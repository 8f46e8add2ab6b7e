namespace MELVATIA.Common.SerializedObjects;

/// <summary>
/// The JSON held in a role's Data.
/// </summary>
public class RoleData
{
}
