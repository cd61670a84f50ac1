/*
 * Renders a sized chart container whose inner div carries a per-instance GUID id that a page
 * script draws into. While Data is null it shows a Loader. When Data has no series it shows
 * EmptyDataMessage. Otherwise the inner div is left empty and, after renders other than the first,
 * setupColumnChart is called with the id and the JSON-ready form of the data. The container style
 * is built from the size parameters.
 */
using Discovery.Client.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using System.Text;

namespace Discovery.Client.Components.Charts
{
    public class ColumnChart : ComponentBase
    {
        [Inject] private IJSRuntime JSRuntime { get; set; }

        /// <summary>
        /// A fresh GUID per instance keeps several charts on one page from targeting the same
        /// element.
        /// </summary>
        private readonly string _id = Guid.NewGuid().ToString();
        private bool _firstRendered;
        private bool _dataSet;

        [Parameter] public ColumnChartData Data { get; set; }
        [Parameter] public string Width { get; set; }
        [Parameter] public string MinWidth { get; set; }
        [Parameter] public string MaxWidth { get; set; }
        [Parameter] public string Height { get; set; }
        [Parameter] public string MinHeight { get; set; }
        [Parameter] public string MaxHeight { get; set; }
        [Parameter] public string EmptyDataMessage { get; set; } = "Pas de donnée";

        /// <summary>
        /// An explicit width replaces the min and max width, and the same holds for height. Empty
        /// values are skipped. For example, Width unset, MinWidth "200px", MaxWidth "50%" and
        /// Height "300px" give "min-width:200px;max-width:50%;height:300px;".
        /// </summary>
        private string StyleString
        {
            get
            {
                var builder = new StringBuilder();

                if (string.IsNullOrEmpty(Width))
                {
                    if (!string.IsNullOrEmpty(MinWidth))
                    {
                        AppendStyle("min-width", MinWidth, builder);
                    }

                    if (!string.IsNullOrEmpty(MaxWidth))
                    {
                        AppendStyle("max-width", MaxWidth, builder);
                    }
                }
                else
                {
                    AppendStyle("width", Width, builder);
                }

                if (string.IsNullOrEmpty(Height))
                {
                    if (!string.IsNullOrEmpty(MinHeight))
                    {
                        AppendStyle("min-height", MinHeight, builder);
                    }

                    if (!string.IsNullOrEmpty(MaxHeight))
                    {
                        AppendStyle("max-height", MaxHeight, builder);
                    }
                }
                else
                {
                    AppendStyle("height", Height, builder);
                }

                return builder.ToString();
            }
        }

        /// <summary>
        /// The script is called on every later render with non-empty data, not once, so it receives
        /// the current data after each parameter change.
        /// </summary>
        protected override void OnAfterRender(bool firstRender)
        {
            if (!firstRender && Data is not null && !Data.IsEmpty())
            {
                (JSRuntime as IJSInProcessRuntime).InvokeVoid("setupColumnChart", _id, Data.ToJson());
            }
        }

        private static void AppendStyle(string key, string value, StringBuilder builder)
        {
            builder.Append(key);
            builder.Append(':');
            builder.Append(value);
            builder.Append(';');
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "disco-chart");
            builder.AddAttribute(2, "style", StyleString);
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "disco-chart-sub");
            builder.AddAttribute(5, "id", _id);

            // When there is data, neither branch runs and the inner div stays empty for the script
            // to fill.
            if (Data is null)
            {
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "center-wrapper");
                builder.OpenComponent<Loader>(8);
                builder.CloseComponent();
                builder.CloseElement();
            }
            else if (Data.IsEmpty())
            {
                builder.OpenElement(9, "div");
                builder.AddAttribute(10, "class", "center-wrapper");
                builder.OpenElement(11, "div");
                builder.AddContent(12, EmptyDataMessage);
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
