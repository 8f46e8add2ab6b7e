/*
 * Renders one logo component for each flag set in Logos, always in the same order, and follows
 * each with a spacer span. It renders nothing when Logos is null. Each logo receives the shared
 * LogoSize.
 */
using MELVATIA.Web.Client.Common.Enums;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace MELVATIA.Web.Client.Common.Helpers.Logos
{
    public class ShowLogos : ComponentBase
    {
        [Parameter] public LogosEnum? Logos { get; set; }
        [Parameter] public LogoSizeEnum LogoSize { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!Logos.HasValue)
                return;

            // Each logo uses three sequence numbers: the component, its LogoSize attribute and the
            // spacer. That is why the starting numbers step by three and must not overlap.
            RenderLogo<MELVATIALogo>(builder, 0, LogosEnum.MELVATIA);
            RenderLogo<ChangeLogLogo>(builder, 3, LogosEnum.ChangeLog);
            RenderLogo<JPACLogo>(builder, 6, LogosEnum.JPAC);
            RenderLogo<TPACLogo>(builder, 9, LogosEnum.TPAC);
        }

        private void RenderLogo<TLogo>(RenderTreeBuilder builder, int sequence, LogosEnum logo) where TLogo : IComponent
        {
            // For example, MELVATIA combined with JPAC renders only those two logos. Logos.Value
            // is read here only after BuildRenderTree has checked that it is not null.
            if (!Logos.Value.HasFlag(logo))
                return;

            builder.OpenComponent<TLogo>(sequence);
            builder.AddAttribute(sequence + 1, "LogoSize", LogoSize);
            builder.CloseComponent();
            builder.AddMarkupContent(sequence + 2, "\n    <span class=\"me-1\"></span>");
        }
    }
}
