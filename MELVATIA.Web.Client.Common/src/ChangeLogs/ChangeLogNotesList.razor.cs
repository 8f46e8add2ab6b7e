/*
 * Displays a parameter-supplied list of change log notes and lets the user edit or delete them.
 * Edit and delete each open a modal, wait for its result, call the authorized client, and on a
 * positive result change the matching note in the shared list in place, so getList reflects the
 * change on the next render. getList hides soft-deleted notes, then applies the search text and
 * the results limit.
 */
using Blazored.Modal;
using Blazored.Modal.Services;
using Blazored.Toast.Services;
using MELVATIA.Infrastructure.Dtos.ChangeLog;
using MELVATIA.Web.Client.Common.Modals;
using MELVATIA.Web.Client.Common.Services;
using Microsoft.AspNetCore.Components;
using SmartishTable;

namespace MELVATIA.Web.Client.Common.ChangeLogs;
public partial class ChangeLogNotesList : ComponentBase
{
    [Inject]
    private IModalService modalService { get; set; }
    [Inject]
    private IToastService toastService { get; set; }
    [Inject]
    private CommonAuthorizedClient authorizedClient { get; set; }
    /// <summary>
    /// Owned by the parent; delete and edit change its items directly rather than replacing the
    /// list.
    /// </summary>
    [Parameter]
    public List<ChangeLogNoteDto> list { get; set; }

    [Parameter]
    public int? ResultsLimit { get; set; }

    private Root<ChangeLogNoteDto> smartishTable;
    private string listSearch;

    private async Task DeleteNote(int id)
    {
        ModalParameters parameters = new ModalParameters();
        parameters.Add(nameof(ConfirmDialog.MainText), "Are you sure you want to delete this note?  It will be deleted immediately and cannot be recovered");
        var dialog = modalService.Show<ConfirmDialog>("Delete Note", parameters, new ModalOptions() { UseCustomLayout = true });
        var modalResult = await dialog.Result;

        // A cancelled confirmation makes no server call.
        if (modalResult.Cancelled) return;

        var result = await authorizedClient.DeleteChangeLogNote(id);
        // Any result above zero counts as success; zero or less shows the error toast and leaves
        // the note unchanged.
        if (result > 0)
        {
            var thisDto = list.Where(x => x.ChangeLogNoteId == id).FirstOrDefault();
            // Setting the deletion time locally hides the note through getList's filter without
            // removing it from the list.
            thisDto.AuditFieldsDto.DeletedDateTime = DateTime.UtcNow;
            toastService.ShowSuccess("Delete Note Successful");
        }
        else
        {
            toastService.ShowError("There was an error deleting this note.  Please try again");
        }
    }

    private async Task EditNote(int id)
    {
        var thisDto = list.Where(x => x.ChangeLogNoteId == id).FirstOrDefault();

        if (thisDto == null) return;

        ModalParameters parameters = new ModalParameters();
        parameters.Add(nameof(InputDialog.MainText), "Edit Note Text");
        // The current description pre-fills the dialog so the user edits it rather than retyping
        // it.
        parameters.Add(nameof(InputDialog.PromptText), thisDto.Description);

        var dialog = modalService.Show<InputDialog>("Update Note", parameters, new ModalOptions() { UseCustomLayout = true });
        var modalResult = await dialog.Result;
        if (modalResult.Cancelled) return;

        var result = await authorizedClient.EditChangeLogNote(id, (string)modalResult.Data);
        if (result > 0)
        {
            thisDto.Description = (string)modalResult.Data;
            toastService.ShowSuccess("Edit Note Successful");
        }
        else
        {
            toastService.ShowError("There was an error editing this note.  Please try again");
        }
    }

    private List<ChangeLogNoteDto> getList()
    {
        if (list == null) return null;

        var returnList = list.Where(x => !x.AuditFieldsDto.DeletedDateTime.HasValue);

        if (!string.IsNullOrWhiteSpace(listSearch))
        {
            // Matches on either field, ignoring case: searching "fix" finds a note described as
            // "Bug FIX".
            returnList = returnList.Where(w => w.DateTimeAndName.Contains(listSearch, StringComparison.InvariantCultureIgnoreCase) || w.Description.Contains(listSearch, StringComparison.InvariantCultureIgnoreCase));
        }

        // ResultsLimit is applied after filtering, so it counts only visible notes that match the
        // search.
        return returnList.TakeOrAll(ResultsLimit).ToList();
    }
}
