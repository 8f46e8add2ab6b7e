namespace MELVATIA.Web.Client.Common.Enums
{
    /// <summary>
    /// The logos ShowLogos can draw; values combine, so each is its own bit.
    /// </summary>
    [Flags]
    public enum LogosEnum
    {
        MELVATIA = 1,
        ChangeLog = 2,
        JPAC = 4,
        TPAC = 8
    }
}
