/*
 * Declares the inputs of a contract-information Blazor component: two ContractDto values (Dto and
 * DtoOriginal), a contract-type list, a project status and an optional message, plus an injected
 * modal service.
 */
using MELVATIA.Infrastructure.Dtos.Contracts;
using Microsoft.AspNetCore.Components;
using Blazored.Modal.Services;
using MELVATIA.Web.Common;
using MELVATIA.Common.Enums;
using MELVATIA.Web.Client.Common.FormControls;

namespace MELVATIA.Web.Client.Common.Shared;

public partial class ContractInformation : ComponentBase
{
  [Parameter, EditorRequired]
  public ContractDto Dto { get; set; }

  [Parameter, EditorRequired]
  public ContractDto DtoOriginal { get; set; }

  [Parameter, EditorRequired]
  public List<ContractTypeDto> ContractTypes { get; set; }

  [Parameter, EditorRequired]
  public ProjectStatusTypeEnum ProjectStatusTypeId { get; set; }

  /// <summary>
  /// Not marked EditorRequired, so it may be left unset and stay null.
  /// </summary>
  [Parameter]
  public string UserMessage { get; set; }

  [Inject]
  IModalService modalService { get; set; }

  /// <summary>
  /// This override is empty, so initialization adds nothing.
  /// </summary>
  protected override void OnInitialized()
  {
    
  }

}
