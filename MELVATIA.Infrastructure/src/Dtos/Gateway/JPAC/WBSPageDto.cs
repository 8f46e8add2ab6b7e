using MELVATIA.Infrastructure.Dtos.JPAC;

namespace MELVATIA.Infrastructure.Dtos.Gateway.JPAC;

/// <summary>
/// The WBS with its pending changes.
/// </summary>
public class WBSPageDto
{
    public WBSDto Dto { get; set; }
    public WBSChangeDto ChangeDto { get; set; }
}
