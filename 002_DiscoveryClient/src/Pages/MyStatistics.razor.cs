/*
 * Builds a statistics page of up to six charts about the signed-in user's activity, for users who
 * meet the authorization attributes on the class. On initialization it subscribes to media-query
 * changes, sets page header values in ViewBag according to whether the layout is desktop, and sets
 * up the breadcrumb. It then loads each chart's data in turn from IMyActivityService, keyed by the
 * user's PcfCode, and converts the records into chart data objects. The render tree is built by
 * hand: a title, an intro block and the charts, with a wrapper div only on non-desktop layouts.
 * Two charts are loaded and rendered only when IsRetailer is true.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Extensions.Head;
using Microsoft.Extensions.Localization;
using Discovery.BusinessLogic;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Charts;
using ZalnoMex.Blazor.MVVM;
using Discovery.BusinessLogic.Models;
using Privivan.Authentification.Dtos;

namespace Discovery.Client.Pages;

[Authorize]
[Authorize(Policy = "RvdOrExpertPolicy")]
[Route("/activite/mes-statistiques")]
public partial class MyStatistics : ComponentBase, IWithBreadcrumbPage, IDisposable
{
  /// <summary>
  /// Attribute name added with no value to every element this class opens, so that the same markup
  /// gets it whichever layout branch renders.
  /// </summary>
  private const string CssScopeAttribute = "b-glgpd5i1r3";

  [Inject] public INavigationService NavigationService { get; set; } = default!;
  [Inject] private IMyActivityService MyActivityService { get; set; } = default!;
  [Inject] private IUserService UserService { get; set; } = default!;
  [Inject] private IMediaQueriesService MediaQueriesService { get; set; } = default!;
  [Inject] private IStringLocalizer<MyStatistics> Loc { get; set; } = default!;

  private MediaQueries MediaQueries { get; set; } = default!;
  private ColumnChartData _annualTurnoverBySaleTypeData;
  private CircularChartData _annualTurnoverByProductRangeData;
  private CircularChartData _annualTurnoverByFunctionalLevelData;
  private CircularChartData _customerCountPerFunctionalLevelData;
  private CircularChartData _customerCountPerProductRangeData;
  private CircularChartData _licenseCountPerServiceTypeData;

  /// <summary>
  /// Checked both when loading data and when rendering, so the two functional-level fields are only
  /// read when they were loaded.
  /// </summary>
  private bool IsRetailer => UserService.TierType.IsRevendeur(false);

  protected override void OnInitialized()
  {
    MediaQueriesService.MediaQueriesChanged += MediaQueriesService_MediaQueriesChanged;

    MediaQueries = MediaQueriesService.GetMediaQueries();

    // Cleared first so that only the keys set below are present before Refresh is called.
    ViewBag.Clear();
    ViewBag.Set("Title", Loc["Title"].ToString());

    // Desktop gets a dark title and no content background; other layouts get a header image with a
    // light title.
    if (MediaQueries.IsDesktop)
    {
      ViewBag.Set("TitleClass", "title-dark");
      ViewBag.Set("ContentAdditionalClass", "without-bg");
    }
    else
    {
      ViewBag.Set("HeaderClass", "img");
      ViewBag.Set("TitleClass", "title-light");
      ViewBag.Set("ImageUrl", "/images/header-my-activity.jpg");
    }

    ViewBag.Refresh();
  }

  /// <summary>
  /// Stores the latest media queries so the next render picks the desktop or non-desktop branch
  /// from them.
  /// </summary>
  private void MediaQueriesService_MediaQueriesChanged(MediaQueries mediaQueries)
  {
    MediaQueries = mediaQueries;
  }

  public void Dispose()
  {
    // Removes the handler added in OnInitialized so the service no longer holds a reference to
    // this page after it is disposed.
    MediaQueriesService.MediaQueriesChanged -= MediaQueriesService_MediaQueriesChanged;
  }

  /// <summary>
  /// The loads run one after another, not in parallel. Blazor renders once when this method first
  /// yields, so the chart components can first receive null Data and get the loaded data on the
  /// render after this method completes. When IsRetailer is false, the two functional-level fields
  /// stay null.
  /// </summary>
  protected override async Task OnInitializedAsync()
  {
    await (this as IWithBreadcrumbPage).SetupBreadcrumb();

    _annualTurnoverBySaleTypeData = await GetAnnualTurnoverBySaleTypeData();
    _annualTurnoverByProductRangeData = await GetAnnualTurnoverByProductRangeData();
    if (IsRetailer)
    {
      _annualTurnoverByFunctionalLevelData = await GetAnnualTurnoverByFunctionalLevelData();
      _customerCountPerFunctionalLevelData = await GetCustomerCountPerFunctionalLevelData();
    }
    _customerCountPerProductRangeData = await GetCustomerCountPerProductRangeData();
    _licenseCountPerServiceTypeData = await GetLicenseCountPerServiceTypeData();
  }

  /// <summary>
  /// Returns an empty ColumnChartData when the service gives no rows. Otherwise each row becomes
  /// one column group labelled with its year, holding recurring, conquest and total values in that
  /// order. For example, two years give two series of three values each, and the line is drawn
  /// through the total values.
  /// </summary>
  private async Task<ColumnChartData> GetAnnualTurnoverBySaleTypeData()
  {
    var data = await MyActivityService.GetAnnualTurnoverBySaleType(UserService.PcfCode);
    if (!data.Any())
    {
      return new();
    }

    // These three node objects are reused in every series value, in the line and in the tooltips,
    // so each value, the line and its tooltip all refer to the same node instance.
    var annualTurnoverRecurentAxeY = new ColumnChartYAxisNode { Label = Loc["AnnualTurnoverBySaleTypeRecurentLabel"] };
    var annualTurnoverConqueteAxeY = new ColumnChartYAxisNode { Label = Loc["AnnualTurnoverBySaleTypeConqueteLabel"] };
    var annualTurnoverTotalAxeY = new ColumnChartYAxisNode { Label = Loc["AnnualTurnoverBySaleTypeTotalLabel"] };

    var chartDto = new ColumnChartData
    {
      Title = Loc["AnnualTurnoverBySaleTypeTitle"],
      Line = new()
      {
        Enabled = true,
        YAxisNode = annualTurnoverTotalAxeY
      }
    };

    var series = new List<ColumnChartSerieData>();
    foreach (var item in data)
    {
      series.Add(new ColumnChartSerieData
      {
        XAxisLabel = item.Year.Year.ToString(),
        Values = new List<ColumnChartSerieValueData>
        {
          new()
          {
            Value = (double)item.AnnualTurnoverRecurent,
            YAxisNode = annualTurnoverRecurentAxeY
          },
          new()
          {
            Value = (double)item.AnnualTurnoverConquete,
            YAxisNode = annualTurnoverConqueteAxeY
          },
          new()
          {
            Value = (double)item.AnnualTurnoverTotal,
            YAxisNode = annualTurnoverTotalAxeY
          }
        }
      });
    }

    // Each tooltip shows the value followed by its percent change from the previous column.
    chartDto.Tooltips = new List<ColumnChartTooltipData>
    {
      new()
      {
        YAxisNode = annualTurnoverRecurentAxeY,
        Content = "{valueY}<br/><b>{valueY.previousChangePercent.formatNumber('+###.00|###.00|###.00')}% vs N-1</b>"
      },
      new()
      {
        YAxisNode = annualTurnoverConqueteAxeY,
        Content = "{valueY}<br/><b>{valueY.previousChangePercent.formatNumber('+###.00|###.00|###.00')}% vs N-1</b>"
      },
      new()
      {
        YAxisNode = annualTurnoverTotalAxeY,
        Content = "{valueY}<br/><b>{valueY.previousChangePercent.formatNumber('+###.00|###.00|###.00')}% vs N-1</b>"
      }
    };

    chartDto.Series = series;

    return chartDto;
  }

  /// <summary>
  /// One slice per returned row: the turnover as a double, with label and legend looked up from the
  /// product range text. An empty result gives an empty chart object.
  /// </summary>
  private async Task<CircularChartData> GetAnnualTurnoverByProductRangeData()
  {
    var data = await MyActivityService.GetAnnualTurnoverByProductRange(UserService.PcfCode);
    if (!data.Any())
    {
      return new();
    }

    var chartDto = new CircularChartData
    {
      Title = Loc["AnnualTurnoverByProductRangeTitle"],
      Tooltip = "<b>{value}€</b>"
    };

    var slices = new List<CircularChartSliceData>();
    foreach (var item in data)
    {
      slices.Add(new CircularChartSliceData
      {
        Value = (double)item.AnnualTurnover,
        Label = GetProductRangeLabel(item.ProductRange),
        Legend = GetProductRangeLegend(item.ProductRange)
      });
    }

    chartDto.Slices = slices;

    return chartDto;
  }

  /// <summary>
  /// Same shape as the product-range chart, but the functional-level label is used as both slice
  /// label and legend.
  /// </summary>
  private async Task<CircularChartData> GetAnnualTurnoverByFunctionalLevelData()
  {
    var data = await MyActivityService.GetAnnualTurnoverByFunctionalLevel(UserService.PcfCode);
    if (!data.Any())
    {
      return new();
    }

    var chartDto = new CircularChartData
    {
      Title = Loc["AnnualTurnoverByFunctionalLevelTitle"],
      Tooltip = "<b>{value}€</b>"
    };

    var slices = new List<CircularChartSliceData>();
    foreach (var item in data)
    {
      slices.Add(new CircularChartSliceData
      {
        Value = (double)item.AnnualTurnover,
        Label = GetFunctionalLevelLabel(item.FunctionalLevel),
        Legend = GetFunctionalLevelLabel(item.FunctionalLevel)
      });
    }

    chartDto.Slices = slices;

    return chartDto;
  }

  /// <summary>
  /// The doubled braces in the interpolated string yield a literal {value} placeholder, so a
  /// localized word W gives the tooltip "&lt;b&gt;{value} W&lt;/b&gt;". The centre label shows the
  /// sum of the slice values.
  /// </summary>
  private async Task<CircularChartData> GetCustomerCountPerFunctionalLevelData()
  {
    var data = await MyActivityService.GetCustomerCountPerFunctionalLevel(UserService.PcfCode);
    if (!data.Any())
    {
      return new();
    }

    var chartDto = new CircularChartData
    {
      Title = Loc["CustomerCountPerFunctionalLevelTitle"],
      Tooltip = $"<b>{{value}} {Loc["Customers"]}</b>",
      CentralLabel = "{value.sum}"
    };

    var slices = new List<CircularChartSliceData>();
    foreach (var item in data)
    {
      slices.Add(new CircularChartSliceData
      {
        Value = item.CustomerCount,
        Label = GetFunctionalLevelLabel(item.FunctionalLevel),
        Legend = GetFunctionalLevelLabel(item.FunctionalLevel)
      });
    }

    chartDto.Slices = slices;

    return chartDto;
  }

  /// <summary>
  /// One slice per row with its customer count; the tooltip and centre label are built the same way
  /// as in the functional-level count chart.
  /// </summary>
  private async Task<CircularChartData> GetCustomerCountPerProductRangeData()
  {
    var data = await MyActivityService.GetCustomerCountPerProductRange(UserService.PcfCode);
    if (!data.Any())
    {
      return new();
    }

    var chartDto = new CircularChartData
    {
      Title = Loc["CustomerCountPerProductRangeTitle"],
      Tooltip = $"<b>{{value}} {Loc["Licenses"]}</b>",
      CentralLabel = "{value.sum}"
    };

    var slices = new List<CircularChartSliceData>();
    foreach (var item in data)
    {
      slices.Add(new CircularChartSliceData
      {
        Value = item.CustomerCount,
        Label = GetProductRangeLabel(item.ProductRange),
        Legend = GetProductRangeLegend(item.ProductRange)
      });
    }

    chartDto.Slices = slices;

    return chartDto;
  }

  /// <summary>
  /// Only the first returned row is read, and it is split into exactly two slices: active and
  /// inactive service counts. The title is formatted with yesterday's date in the current culture's
  /// short date pattern.
  /// </summary>
  private async Task<CircularChartData> GetLicenseCountPerServiceTypeData()
  {
    var data = await MyActivityService.GetLicenseCountPerServiceType(UserService.PcfCode);
    if (!data.Any())
    {
      return new();
    }

    var chartDto = new CircularChartData
    {
      Title = string.Format(Loc["LicenseCountPerServiceTypeTitle"], DateTime.Now.AddDays(-1).ToString("d")),
      Tooltip = $"<b>{{value}} {Loc["Customers"]}</b>",
      CentralLabel = ""
    };

    var slices = new List<CircularChartSliceData>
    {
      new()
      {
        Value = data.First().ActiveServiceCount,
        Label = Loc["ActiveServiceLabel"],
        Legend = Loc["ActiveServiceLabel"]
      },
      new()
      {
        Value = data.First().InactiveServiceCount,
        Label = Loc["InactiveServiceLabel"],
        Legend = Loc["InactiveServiceLabel"]
      }
    };

    chartDto.Slices = slices;

    return chartDto;
  }

  /// <summary>
  /// Lower-cases the input with the current culture before matching, so "Horizontale" and
  /// "horizontale" both match. Any other range gives an empty label.
  /// </summary>
  private string GetProductRangeLabel(string productRange)
  {
    return productRange.ToLower() switch
    {
      "horizontale" => Loc["ProductRangeLabelHorizontale"],
      "verticale" => Loc["ProductRangeLabelVerticale"],
      "grand public" => Loc["ProductRangeLabelGrandPublic"],
      "intégré" => Loc["ProductRangeLabelGrandIntegre"],
      _ => string.Empty,
    };
  }

  /// <summary>
  /// Uses the same matching as GetProductRangeLabel but returns the legend text; unmatched ranges
  /// give an empty legend.
  /// </summary>
  private string GetProductRangeLegend(string productRange)
  {
    return productRange.ToLower() switch
    {
      "horizontale" => Loc["ProductRangeLegendHorizontale"],
      "verticale" => Loc["ProductRangeLegendVerticale"],
      "grand public" => Loc["ProductRangeLegendGrandPublic"],
      "intégré" => Loc["ProductRangeLegendIntegre"],
      _ => string.Empty,
    };
  }

  /// <summary>
  /// Unlike the product-range lookups, this match is exact and case-sensitive; "pro" would give an
  /// empty string.
  /// </summary>
  private string GetFunctionalLevelLabel(string functionalLevel)
  {
    return functionalLevel switch
    {
      "ACTIV" => Loc["FunctionalLevelLegendActiv"],
      "PRO" => Loc["FunctionalLevelLegendPro"],
      "ELITE" => Loc["FunctionalLevelLegendElite"],
      "AUTONOME" => Loc["FunctionalLevelLegendPayroll"],
      _ => string.Empty,
    };
  }

  public Task<string> Url => Task.FromResult(PageUrls.MyStatistics);

  public Task<string> Title => Task.FromResult(Loc["BreadcrumbTitle"].Value);

  /// <summary>
  /// Only the home page is yielded as an allowed ancestor for the breadcrumb.
  /// </summary>
  public IEnumerable<string> AllowedAncestorUrls
  {
    get
    {
      yield return PageUrls.Home;
    }
  }

  /// <summary>
  /// Sequence numbers are fixed per source position: 0 to 4 here, 10 to 18 in BuildIntro, 30 to 32
  /// in BuildCharts, and blocks of ten from 40 to 90 for the charts, so no two source positions
  /// share a number. The desktop branch returns early without the wrapper div.
  /// </summary>
  protected override void BuildRenderTree(RenderTreeBuilder builder)
  {
    builder.OpenComponent<Title>(0);
    builder.AddAttribute(1, "Value", (string)Loc["PageTitle"]);
    builder.CloseComponent();

    if (MediaQueries.IsDesktop)
    {
      BuildIntro(builder);
      BuildCharts(builder, true);
      return;
    }

    builder.OpenElement(2, "div");
    builder.AddAttribute(3, "class", "main-ctn");
    builder.AddAttribute(4, CssScopeAttribute);
    BuildIntro(builder);
    BuildCharts(builder, false);
    builder.CloseElement();
  }

  private void BuildIntro(RenderTreeBuilder builder)
  {
    builder.OpenElement(10, "div");
    builder.AddAttribute(11, CssScopeAttribute);
    builder.OpenElement(12, "div");
    builder.AddAttribute(13, "class", "sub-title");
    builder.AddAttribute(14, CssScopeAttribute);
    builder.AddContent(15, (string)Loc["Text1"]);
    builder.CloseElement();
    builder.OpenElement(16, "p");
    builder.AddAttribute(17, CssScopeAttribute);
    builder.AddContent(18, new MarkupString(Loc["Text2"]));
    builder.CloseElement();
    builder.CloseElement();
  }

  /// <summary>
  /// Every chart is 600px high on desktop, while on other layouts each has its own height. The
  /// column chart is the only one rendered without blur. The retailer-only charts keep their
  /// sequence blocks 60 and 70 even when skipped, so the later charts keep the same numbers.
  /// </summary>
  private void BuildCharts(RenderTreeBuilder builder, bool isDesktop)
  {
    builder.OpenElement(30, "div");
    builder.AddAttribute(31, "class", "chart-ctn");
    builder.AddAttribute(32, CssScopeAttribute);

    AddChart<ColumnChart>(builder, 40, _annualTurnoverBySaleTypeData, false, isDesktop ? "600px" : "580px", isDesktop);
    AddChart<CircularChart>(builder, 50, _annualTurnoverByProductRangeData, true, isDesktop ? "600px" : "606px", isDesktop);
    if (IsRetailer)
    {
      AddChart<CircularChart>(builder, 60, _annualTurnoverByFunctionalLevelData, true, isDesktop ? "600px" : "563px", isDesktop);
      AddChart<CircularChart>(builder, 70, _customerCountPerFunctionalLevelData, true, isDesktop ? "600px" : "586px", isDesktop);
    }
    AddChart<CircularChart>(builder, 80, _customerCountPerProductRangeData, true, isDesktop ? "600px" : "597px", isDesktop);
    AddChart<CircularChart>(builder, 90, _licenseCountPerServiceTypeData, true, isDesktop ? "600px" : "477px", isDesktop);

    builder.CloseElement();
  }

  /// <summary>
  /// Each optional attribute has its own offset from the base sequence, whichever branch runs. For
  /// example, base 50, blurred, desktop gives 50 for the component, 51 IsBlurred, 52 Data, 53
  /// Height, 54 MinWidth and 55 MaxWidth. On other layouts it gives 56 Width instead of 54 and 55.
  /// Offsets stay below 10, so one chart's numbers never overlap the next chart's block.
  /// </summary>
  private static void AddChart<TChart>(RenderTreeBuilder builder, int sequence, object data, bool isBlurred, string height, bool isDesktop)
    where TChart : IComponent
  {
    builder.OpenComponent<TChart>(sequence);
    if (isBlurred)
    {
      builder.AddAttribute(sequence + 1, "IsBlurred", true);
    }
    builder.AddAttribute(sequence + 2, "Data", data);
    builder.AddAttribute(sequence + 3, "Height", height);
    if (isDesktop)
    {
      builder.AddAttribute(sequence + 4, "MinWidth", "338px");
      builder.AddAttribute(sequence + 5, "MaxWidth", "768px");
    }
    else
    {
      builder.AddAttribute(sequence + 6, "Width", "100%");
    }
    builder.CloseComponent();
  }
}
