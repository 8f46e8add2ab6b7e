/*
 * Sets FluentValidation's global display-name resolver so validation messages name properties by
 * their DataAnnotations display names.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;

namespace MELVATIA.Web.Common;

public static class FluentValidationHelpers
{
    public static void SetupDisplayNameResolver()
    {
        // Uses the first DisplayAttribute name, inherited ones included, then the member's own
        // name, then "Unknown" when there is no member.
        FluentValidation.ValidatorOptions.Global.DisplayNameResolver = (_, memberInfo, _) => 
            memberInfo?.GetCustomAttributes<DisplayAttribute>(true)?.FirstOrDefault()?.GetName() 
            ?? memberInfo?.Name
            ?? "Unknown";
    }
}
