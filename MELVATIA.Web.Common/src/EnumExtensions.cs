using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace MELVATIA.Web.Common;

public static class EnumExtensions
{
    /// <summary>
    /// The member's Display Name, else its name.
    /// </summary>
    public static string GetDisplayName(this Enum value) =>
        value.GetType().GetField(value.ToString())?.GetCustomAttribute<DisplayAttribute>()?.GetName() ?? value.ToString();

    /// <summary>
    /// Every member of anyValue's enum, in declaration order.
    /// </summary>
    public static IEnumerable<T> GetList<T>(T anyValue) where T : struct, Enum => Enum.GetValues<T>();
}
