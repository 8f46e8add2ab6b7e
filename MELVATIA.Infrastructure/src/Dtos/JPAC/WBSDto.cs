/*
 * A WBS as its list of tasks; the list may be null.
 */
namespace MELVATIA.Infrastructure.Dtos.JPAC;

public class WBSDto
{
    public List<WBSTaskDto> WBSTasks { get; set; }
}
