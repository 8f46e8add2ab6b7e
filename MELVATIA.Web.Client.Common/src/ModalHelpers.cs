/*
 * Opens a centered project-listing dialog through Blazored.Modal with a custom layout. The
 * projects and display settings are passed as named parameters, and the call finishes only once
 * the dialog closes.
 */
using Blazored.Modal;
using Blazored.Modal.Services;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web;
using Blazored.Typeahead;
using MELVATIA.Infrastructure.Dtos.Reports;
using MELVATIA.Web.Client.Common.Modals;

namespace MELVATIA.Web.Client.Common
{
    public static class ModalHelpers
    {
        public static async Task OpenProjectListing(IModalService modalService, string title, bool showMoneyColumns, List<ProjectListingDto> projects, string numberFormat = "c0", string numberFormatSuffix = "")
        {
            // Each key must match a parameter name on ProjectListingDialog.
            var parameters = new ModalParameters();
            parameters.Add("ShowMoneyColumns", showMoneyColumns);
            parameters.Add("Projects", projects);
            parameters.Add("NumberFormat", numberFormat);
            parameters.Add("NumberFormatSuffix", numberFormatSuffix);
            
            // Awaiting Result suspends the caller until the user closes the dialog, and its
            // outcome is discarded.
            await modalService.Show<ProjectListingDialog>(title, parameters, new ModalOptions() { UseCustomLayout = true, Position = ModalPosition.Middle }).Result;
        }
    }
}
