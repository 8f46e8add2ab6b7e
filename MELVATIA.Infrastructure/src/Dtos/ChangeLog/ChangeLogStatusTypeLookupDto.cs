using System.ComponentModel.DataAnnotations;
using MELVATIA.Common.Enums;

namespace MELVATIA.Infrastructure.Dtos.ChangeLog;

/// <summary>
/// A company's named status, of one status type.
/// </summary>
public class ChangeLogStatusTypeLookupDto
{
    public int ChangeLogStatusTypeLookupId { get; set; }
    public ChangeLogStatusTypeEnum ChangeLogStatusTypeId { get; set; }

    [Display(Name = "Status")]
    public string Name { get; set; }
}
