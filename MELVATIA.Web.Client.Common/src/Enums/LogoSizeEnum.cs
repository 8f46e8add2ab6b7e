/*
 * The sizes a logo can be drawn at: default or line item.
 */
namespace MELVATIA.Web.Client.Common.Enums
{
    public enum LogoSizeEnum
    {
        Default,
        LineItem
    }
}
