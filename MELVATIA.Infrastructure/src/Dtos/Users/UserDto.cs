/*
 * A user's id, names and optional job types; team comparisons match users by UserId only.
 */
using MELVATIA.Model.Enums;

namespace MELVATIA.Infrastructure.Dtos.Users;

public class UserDto
{
    public int UserId { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public List<JobTypeEnum>? JobTypeIds { get; set; }
}
