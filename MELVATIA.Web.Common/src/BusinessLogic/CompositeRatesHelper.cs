/*
 * Computes relative deviations for a list of composite rates and writes them into the list's own
 * items. Every entry after the first gets its deviation from the first entry, which must have IECR
 * status. RECR and FRECR entries also get a deviation from the most recent RECR before them.
 */
using MELVATIA.Infrastructure.Dtos.CompositeRates;
using MELVATIA.Model.Enums;

namespace MELVATIA.Web.Common.BusinessLogic
{
    public static class CompositeRatesHelper
    {
        public static void SetDeviations(List<CompositeRateDto> compositeRates)
        {
            // A null or empty list is left unchanged and raises no error.
            if (compositeRates == null || compositeRates.Count == 0)
                return;

            var baseRate = compositeRates[0];

            if (baseRate.Status != CompositeRateStatusEnum.IECR)
                throw new Exception("First composite rate should have IECR status");

            decimal? recrBaseRate = null;

            // The loop starts at index 1, so the IECR base entry gets no deviation of its own.
            for (var i = 1; i < compositeRates.Count; ++i)
            {
                var compositeRate = compositeRates[i];
                // A zero base rate skips the IECR deviation, which avoids dividing by zero. For
                // example, a base of 200 and a current rate of 210 give (210-200)/200 = 0.05.
                if (baseRate != null && baseRate.CompositeRate != 0)
                    compositeRate.IECRDeviation = (compositeRate.CompositeRate - baseRate.CompositeRate) / baseRate.CompositeRate;

                // Each RECR entry is measured against the previous RECR and then becomes the new
                // reference, even when its own rate is zero. For example, RECRs of 100 and then
                // 120 give the second one 0.2.
                if (compositeRate.Status == CompositeRateStatusEnum.RECR)
                {
                    if (recrBaseRate.HasValue && recrBaseRate.Value != 0 && compositeRate.CompositeRate != 0)
                    {
                        compositeRate.RECRDeviation = (compositeRate.CompositeRate - recrBaseRate.Value) / recrBaseRate.Value;
                    }

                    //recr deviation: (current_value - base_value) / base_value
                    recrBaseRate = compositeRate.CompositeRate;
                }
                else if (compositeRate.Status == CompositeRateStatusEnum.FRECR)
                {
                    // An FRECR entry is measured against the last RECR but does not replace it as
                    // the reference.
                    if (recrBaseRate.HasValue && recrBaseRate.Value != 0 && compositeRate.CompositeRate != 0)
                    {
                        compositeRate.RECRDeviation = (compositeRate.CompositeRate - recrBaseRate.Value) / recrBaseRate.Value;
                    }
                }
            }
        }
    }
}
