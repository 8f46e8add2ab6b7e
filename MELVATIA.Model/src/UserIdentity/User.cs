namespace MELVATIA.Model.UserIdentity;

public class User
{
    public int UserId { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public int? CompanyId { get; set; }
    public Company? Company { get; set; }

    /// <summary>
    /// The company a user without one of their own acts for.
    /// </summary>
    public Company? ImpersonateCompany { get; set; }
}
