using MELVATIA.Infrastructure.Dtos.Gateway.JPAC;
using System.Linq;

namespace MELVATIA.Web.Common.BusinessLogic;

/// <summary>
/// Helper methods for operations surrounding the WBSPageDto
/// </summary>
public static class WBSPageDtoHelpers
{
    public static void AssignWBSChangeTaskIds(this WBSPageDto dto)
    {
        // This is an inner join on task number. Tasks without changes are dropped, and a task
        // number shared by several changes gives one pair per change.
        dto.Dto.WBSTasks
            .Join(dto.ChangeDto.Data.Changes,
                wbsTask => wbsTask.WBSTaskNumber, wbsChange => wbsChange.WBSTaskNumber,
                (wbsTask, wbsChange) => new { wbsTask, wbsChange })
            .Where(l => l.wbsChange.WBSTaskId == 0)
            .Select(l => new { l.wbsTask, l.wbsChange })
            .ToList();
    }
}
