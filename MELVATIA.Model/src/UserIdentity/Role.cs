namespace MELVATIA.Model.UserIdentity;

public class Role
{
    /// <summary>
    /// JSON of MELVATIA.Common.SerializedObjects.RoleData.
    /// </summary>
    public string? Data { get; set; }

    /// <summary>
    /// Lower levels take precedence.
    /// </summary>
    public int Level { get; set; }
}
