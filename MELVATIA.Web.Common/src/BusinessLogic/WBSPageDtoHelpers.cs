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
        // Inner join on task number: each change still without a task id (0) takes the id of its
        // task. Changes whose number matches no task keep 0.
        dto.Dto.WBSTasks
            .Join(dto.ChangeDto.Data.Changes,
                wbsTask => wbsTask.WBSTaskNumber, wbsChange => wbsChange.WBSTaskNumber,
                (wbsTask, wbsChange) => new { wbsTask, wbsChange })
            .Where(l => l.wbsChange.WBSTaskId == 0)
            .ToList().ForEach(l => l.wbsChange.WBSTaskId = l.wbsTask.WBSTaskId);
    }
}
