using System.ComponentModel.DataAnnotations;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using MELVATIA.Common.SerializedObjects;
using MELVATIA.Infrastructure.Dtos.ChangeLog;
using MELVATIA.Infrastructure.Dtos.Helpers;

namespace MELVATIA.Infrastructure.Dtos;

public class EntityChangeTrackerDto : EntityChangeTrackerBase
{
    private static readonly JsonSerializerOptions jsonOptions = new() { PropertyNameCaseInsensitive = true };

    /// <summary>
    /// Data read for display; built from Data by SetupChangeLogChangeTracking.
    /// </summary>
    [JsonIgnore]
    public EntityChangeTrackerData? DataObj { get; set; }

    public string DateTimeAndName => $"{CreatedDateTime.ToLocalTime():M/d/yyyy h:mm tt} - {CreatedByName}";

    /// <summary>
    /// Builds DataObj from Data for a change log: lookup ids become the names in listData, and
    /// property names become their labels.
    /// </summary>
    public void SetupChangeLogChangeTracking(ChangeLogListDataDto listData)
    {
        DataObj = string.IsNullOrEmpty(Data) ? new() : JsonSerializer.Deserialize<EntityChangeTrackerData>(Data, jsonOptions) ?? new();

        foreach (var change in DataObj.PropertyChanges)
        {
            IEnumerable<SelectOptionDto<int>>? lookup = change.Name switch
            {
                nameof(ChangeLogDto.WorkTypeLookupId) => listData?.ProjectTypes?.Select(x => new SelectOptionDto<int> { Value = x.WorkTypeLookupId, Text = x.Name }),
                nameof(ChangeLogDto.CurrentStatusLookupId) => listData?.ChangeLogStatusTypeLookups?.Select(x => new SelectOptionDto<int> { Value = x.ChangeLogStatusTypeLookupId, Text = x.Name }),
                nameof(ChangeLogDto.ChangeLogReasonLookupId) => listData?.ChangeLogReasons,
                nameof(ChangeLogDto.ChangeLogImpactLookupId) => listData?.ChangeLogImpacts,
                nameof(ChangeLogDto.ChangeLogRequestedByLookupId) => listData?.ChangeLogRequestedBys,
                _ => null
            };

            if (lookup != null)
            {
                change.From = LookupName(lookup, change.From);
                change.To = LookupName(lookup, change.To);
            }

            change.Name = typeof(ChangeLogDto).GetProperty(change.Name)?.GetCustomAttribute<DisplayAttribute>()?.Name ?? change.Name;
        }
    }

    /// <summary>
    /// An id found in the lookup becomes its name; any other value stays as it is.
    /// </summary>
    private static object? LookupName(IEnumerable<SelectOptionDto<int>> lookup, object? value) =>
        value is JsonElement { ValueKind: JsonValueKind.Number } element && element.TryGetInt32(out var id)
            ? lookup.FirstOrDefault(x => x.Value == id)?.Text ?? value
            : value;
}
