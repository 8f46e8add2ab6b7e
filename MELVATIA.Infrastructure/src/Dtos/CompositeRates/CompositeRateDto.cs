using MELVATIA.Model.Enums;

namespace MELVATIA.Infrastructure.Dtos.CompositeRates;

public class CompositeRateDto
{
    public CompositeRateStatusEnum Status { get; set; }
    public decimal CompositeRate { get; set; }

    /// <summary>
    /// Change against the IECR as a fraction; null for none.
    /// </summary>
    public decimal? IECRDeviation { get; set; }

    /// <summary>
    /// Change against the latest earlier RECR as a fraction; null for none.
    /// </summary>
    public decimal? RECRDeviation { get; set; }
}
