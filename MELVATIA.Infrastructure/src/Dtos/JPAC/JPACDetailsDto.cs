namespace MELVATIA.Infrastructure.Dtos.JPAC;

/// <summary>
/// How a project is connected to JPAC.
/// </summary>
public class JPACDetailsDto
{
    public int JpacProjectID { get; set; }
    public bool JpacProjectNotInJPAC { get; set; }
}
