/*
 * Holds shared client values: the page sizes offered for lists, a default size, a focus-out delay
 * and a resource string rendered as markup.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using MELVATIA.Common.Resources;

namespace MELVATIA.Web.Client.Common
{
    public static class Constants
    {
        public static readonly List<int> PageSizes = new() { 10, 15, 20, 30, 50 };

        public static readonly int DefaultPageSize = 10;

        public static readonly int FocusOutDelayMS = 200;

        public static MarkupString SPR = new(SharedResource.SPR);
    }
}
