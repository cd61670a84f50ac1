/*
 * Renders a date-range picker that drills from a page of years, to one year's months, to one
 * month's day grid, covering the StartDate month through the EndDate month. SetupCalendar builds
 * one MonthInfo per month, each a 6x7 Monday-first grid. It numbers every cell with a running
 * index that adjacent grids share for the same day, so a range is just a pair of indices. Day
 * clicks move those indices, turn them into From and To through the Current* setters, and
 * RefreshSelection repaints every grid. On desktop the panel hides on a window click outside both
 * itself and its parent. On mobile, From and To are mirrored into the parent's mobile input.
 */
using System.Linq.Expressions;

using Discovery.Client.JsInterop;
using Privivan.Blazor.Components.Icon;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;

using IJSInProcessRuntime = Microsoft.JSInterop.IJSInProcessRuntime;

namespace Discovery.Client.Components.Inputs;

public partial class CalendarPanel : ComponentBase, IDisposable
{
    /// <summary>
    /// Drill levels stored in _level. A lower number is coarser, so OnLabelClicked decrements to
    /// zoom out and YearLevel is the floor.
    /// </summary>
    private const int YearLevel = 0;
    private const int MonthLevel = 1;
    private const int DayLevel = 2;

    /// <summary>
    /// Month picker layout: three rows of four months.
    /// </summary>
    private const int MonthPanelRowCount = 3;
    private const int MonthPanelColCount = 4;

    /// <summary>
    /// Year picker layout. Its 24 cells per page set both the page count and the page that holds a
    /// given year.
    /// </summary>
    private const int YearPanelRowCount = 6;
    private const int YearPanelColCount = 4;
    private const int YearPanelCellCount = YearPanelRowCount * YearPanelColCount;

    /// <summary>
    /// These are never assigned, so they keep their default value. FindMonth, FindDay and
    /// GetDayFromIndex return references to them as a not-found result, which callers detect with
    /// Equals.
    /// </summary>
    private static MonthInfo DefaultMonth;
    private static DayInfo DefaultDay;

    /// <summary>
    /// One entry per month from StartDate's month to EndDate's month inclusive, in order. Month
    /// positions used elsewhere in the class are indices into this array.
    /// </summary>
    private MonthInfo[] _calendar;

    /// <summary>
    /// Month shown at day level, as an index into _calendar rather than a month number.
    /// </summary>
    private int _currentCalendarMonthIndex;
    /// <summary>
    /// Year shown at month level. Previous/Next at month level change only this, leaving the
    /// day-level month index where it was.
    /// </summary>
    private int _currentCalendarYear;
    /// <summary>
    /// Number of 24-year pages, computed once from the calendar's year span.
    /// </summary>
    private int _yearPageCount;

    /// <summary>
    /// Zero-based page shown at year level.
    /// </summary>
    private int _currentYearPage;

    /// <summary>
    /// Global cell indices of the two range ends, -1 when unset. A start is always picked before an
    /// end, and CanApply requires both.
    /// </summary>
    private int _fromSelectionIndex = -1;
    private int _toSelectionIndex = -1;
    /// <summary>
    /// Set while OnDayClick drives the From/To setters. It makes their index refresh skip, so the
    /// indices set by the click are not recomputed from the dates mid-way.
    /// </summary>
    private bool _isPendingSelectionChange;

    private CalendarInput _input;

    /// <summary>
    /// True after From changed while no end has been confirmed yet. A further From change then
    /// keeps To, and the next CurrentTo assignment resets the flag.
    /// </summary>
    private bool _rangeHasChanged;

    /// <summary>
    /// Panel's on-screen rectangle, used to test whether a window click fell outside. It is only
    /// measured while the panel is shown.
    /// </summary>
    private DomRect _boundingRect;

    private ElementReference _domElementRef;

    /// <summary>
    /// Starts at 0, so the panel opens on the year picker.
    /// </summary>
    private int _level;

    private string IsShownCssClass => IsShown == false ? "hidden" : string.Empty;

    private string PreviousDisabledCssClass => !CanGoPrevious() ? "inactive" : string.Empty;

    private string NextDisabledCssClass => !CanGoNext() ? "inactive" : string.Empty;

    private bool CanApply => _fromSelectionIndex != -1 && _toSelectionIndex != -1;

    /// <summary>
    /// Day level shows the localized month name and year, and month level shows the browsed year.
    /// Year level shows the full StartDate-EndDate year span, not the current page.
    /// </summary>
    private string Label => _level switch
    {
        DayLevel => _calendar[_currentCalendarMonthIndex].Label(Loc),
        MonthLevel => _currentCalendarYear.ToString(),
        YearLevel => $"{StartDate.Year}-{EndDate.Year}",
        _ => string.Empty
    };

    private string StringFrom
    {
        get
        {
            // When From is unset, the field shows a placeholder built from the format. For
            // example, "dd/MM/yyyy" is lowercased and then becomes "jj/mm/aaaa".
            var format = FromFormat ?? "dd/MM/yyyy";

            return From != default ? From.ToString(format)
                : FriendlyDateFormat(format);
        }
    }

    private string StringTo
    {
        get
        {
            var format = ToFormat ?? "dd/MM/yyyy";

            return To != default ? To.ToString(format)
                : FriendlyDateFormat(format);
        }
    }

    private string StringRange => StringFrom + " - " + StringTo;

    #region Injected properties

    [Inject]
    private IStringLocalizer<DiscoveryInputCalendar> Loc { get; set; }

    [Inject]
    private IJSRuntime JSRuntime { get; set; }

    [Inject]
    private ZalnoMex.Blazor.MVVM.IMediaQueriesService MediaQueriesService { get; set; }

    #endregion

    #region Cascading parameters

    [CascadingParameter]
    private DiscoveryInputCalendar Parent { get; set; }

    #endregion

    #region Parameters

    [Parameter]
    public DateTime StartDate { get; set; }

    [Parameter]
    public DateTime EndDate { get; set; }

    [Parameter]
    public bool IsShown { get; set; }

    [Parameter]
    public EventCallback<bool> IsShownChanged { get; set; }

    [Parameter]
    public Expression<Func<bool>> IsShownExpression { get; set; }

    [Parameter]
    public DateTime From { get; set; }

    [Parameter]
    public EventCallback<DateTime> FromChanged { get; set; }

    [Parameter]
    public Expression<Func<DateTime>> FromExpression { get; set; }

    [Parameter]
    public DateTime To { get; set; }

    [Parameter]
    public EventCallback<DateTime> ToChanged { get; set; }

    [Parameter]
    public Expression<Func<DateTime>> ToExpression { get; set; }

    [Parameter]
    public string InputLabel { get; set; }

    [Parameter]
    public string FromFormat { get; set; }

    [Parameter]
    public string ToFormat { get; set; }

    [Parameter]
    public EventCallback<(DateTime start, DateTime end)> OnApply { get; set; }

    #endregion Parameters

    private ZalnoMex.Blazor.MVVM.MediaQueries MediaQueries { get; set; }

    /// <summary>
    /// Equal values are ignored, so IsShownChanged fires only on real changes, and its task is not
    /// awaited. Showing the panel re-measures its rectangle for the outside-click test;
    /// SetupBoundingRect sees the new value because IsShown is assigned first.
    /// </summary>
    private bool CurrentIsShown
    {
        get => IsShown;
        set
        {
            if (value == IsShown) return;

            IsShown = value;

            if (IsShown)
            {
                SetupBoundingRect();
            }

            if (IsShownChanged.HasDelegate)
            {
                IsShownChanged.InvokeAsync(IsShown);
            }
        }
    }

    private DateTime CurrentFrom
    {
        get => From;
        set
        {
            // A From change after a finished range starts a new one: To is cleared here without
            // raising ToChanged, and stays empty until CurrentTo runs.
            if (!_rangeHasChanged)
                To = default;

            _rangeHasChanged = true;

            From = value;
            // Re-derives _fromSelectionIndex from the date, unless a day click is already in
            // progress.
            RefreshFromIndexFromDateTime();

            if (MediaQueries.IsMobile)
                _input.SetFrom(From);

            if (FromChanged.HasDelegate)
                FromChanged.InvokeAsync(From);
        }
    }

    /// <summary>
    /// A new value is stored and reported. An unchanged value still completes a pending range after
    /// a From change, refreshing the index and the mobile input. Otherwise nothing happens.
    /// </summary>
    private DateTime CurrentTo
    {
        get => To;
        set
        {
            if (value != To)
            {
                To = value;

                if (ToChanged.HasDelegate)
                    ToChanged.InvokeAsync(To);
            }
            else if (_rangeHasChanged == false)
                return;

            RefreshToIndexFromDateTime();

            if (MediaQueries.IsMobile)
                _input.SetTo(To);

            // Closes the pending range, so the next From change clears To again.
            _rangeHasChanged = false;
        }
    }

    /// <summary>
    /// Entry points for the parent component; they run the same bookkeeping as day clicks.
    /// </summary>
    internal void SetFrom(DateTime from) => CurrentFrom = from;

    internal void SetTo(DateTime to) => CurrentTo = to;

    /// <summary>
    /// Assigns parameters itself and validates them before the base lifecycle runs. The base
    /// receives an empty view, so nothing is assigned twice. Only year and month are compared:
    /// StartDate 15 March 2020 with EndDate 1 March 2020 is accepted.
    /// </summary>
    public override Task SetParametersAsync(ParameterView parameters)
    {
        parameters.SetParameterProperties(this);

        if (StartDate.Year > EndDate.Year || StartDate.Year == EndDate.Year && StartDate.Month > EndDate.Month)
        {
            throw new InvalidOperationException("La date (mois et année) du paramètre 'StartDate' doit être antérieur ou égale à celle du paramètre 'EndDate'");
        }

        return base.SetParametersAsync(ParameterView.Empty);
    }

    /// <summary>
    /// Runs once, so the calendar grids and year pages reflect the first StartDate/EndDate only;
    /// later parameter changes do not rebuild them.
    /// </summary>
    protected override void OnInitialized()
    {
        MediaQueries = MediaQueriesService.GetMediaQueries();
        MediaQueriesService.MediaQueriesChanged += MediaQueriesService_MediaQueriesChanged;

        _calendar = SetupCalendar();

        // Opens on today's month, or on EndDate's month when EndDate is earlier. If that month is
        // not in the calendar, GetMonthIndex returns -1 and the last month is used.
        var calendarDate = EndDate > DateTime.Today ? DateTime.Today : EndDate;

        _currentCalendarMonthIndex = GetMonthIndex(calendarDate.Year, calendarDate.Month, out _);
        if (_currentCalendarMonthIndex == -1)
            _currentCalendarMonthIndex = _calendar.Length - 1;

        _currentCalendarYear = _calendar[_currentCalendarMonthIndex].Year;

        _yearPageCount = SetupYearPageCount();
        // For example, a calendar from 2000 to 2030 with current year 2026 gives page (2026 -
        // 2000) / 24 = 1.
        _currentYearPage = (_currentCalendarYear - GetMinYear()) / YearPanelCellCount;
    }

    /// <summary>
    /// Desktop measures the panel, subscribes to window clicks and resizes, then forces the panel
    /// hidden, raising IsShownChanged if it was shown. Mobile binds From and To to the parent's
    /// mobile input, whose edits come back through the Current* setters.
    /// </summary>
    protected override void OnAfterRender(bool firstRender)
    {
        if (firstRender)
        {
            if (MediaQueries.IsDesktop)
            {
                SetupBoundingRect();
                ClickHandler.WindowClick += ClickHandler_WindowClick;
                ResizeHandler.Resize += ResizeHandler_Resize;
                CurrentIsShown = false;
            }
            else if (MediaQueries.IsMobile)
            {
                _input = Parent?.MobileInput;

                _input.CreateMobileBindings(
                    this,
                    From, v => CurrentFrom = v,
                    To, v => CurrentTo = v);
            }
        }
    }

    /// <summary>
    /// Re-renders on breakpoint changes. The desktop or mobile wiring chosen on the first render is
    /// not redone here.
    /// </summary>
    private void MediaQueriesService_MediaQueriesChanged(ZalnoMex.Blazor.MVVM.MediaQueries mediaQueries)
    {
        MediaQueries = mediaQueries;
        StateHasChanged();
    }

    /// <summary>
    /// Removing a handler that was never added has no effect, so the same unsubscription serves the
    /// mobile path.
    /// </summary>
    public void Dispose()
    {
        MediaQueriesService.MediaQueriesChanged -= MediaQueriesService_MediaQueriesChanged;
        ClickHandler.WindowClick -= ClickHandler_WindowClick;
        ResizeHandler.Resize -= ResizeHandler_Resize;
    }

    private void ResizeHandler_Resize(DomRect _)
    {
        SetupBoundingRect();
    }

    /// <summary>
    /// Uses a synchronous in-process interop call so the rectangle is available at once. A hidden
    /// panel keeps its previous rectangle.
    /// </summary>
    private void SetupBoundingRect()
    {
        if (CurrentIsShown)
        {
            _boundingRect = (JSRuntime as IJSInProcessRuntime)
                .Invoke<DomRect>("getElementBoundingRect", _domElementRef);
        }
    }

    /// <summary>
    /// Takes an index into _calendar, not a month number.
    /// </summary>
    private string MonthSelectedCssClass(int monthIndex) => monthIndex == _currentCalendarMonthIndex ? "selected" : string.Empty;

    private string YearSelectedCssClass(int year) => year == _currentCalendarYear ? "selected" : string.Empty;

    private static string FriendlyDateFormat(string format)
        => format.ToLower().Replace('d', 'j').Replace('y', 'a');

    private int GetMinYear() => _calendar[0].Year;

    private int GetMaxYear() => _calendar[^1].Year;

    /// <summary>
    /// These mirror the guards in OnPreviousClick and OnNextClick, and feed the inactive CSS
    /// classes of the arrows.
    /// </summary>
    private bool CanGoPrevious()
    {
        if (_level == DayLevel)
            return _currentCalendarMonthIndex > 0;
        if (_level == MonthLevel)
            return _currentCalendarYear > GetMinYear();
        else if (_level == YearLevel)
            return _currentYearPage > 0;

        return false;
    }

    private bool CanGoNext()
    {
        if (_level == DayLevel)
            return _currentCalendarMonthIndex < _calendar.Length - 1;
        if (_level == MonthLevel)
            return _currentCalendarYear < GetMaxYear();
        else if (_level == YearLevel)
            return _currentYearPage < _yearPageCount - 1;

        return false;
    }

    /// <summary>
    /// A click inside the panel, or inside the parent's rectangle, keeps it open; only a click
    /// outside both hides it. Either rectangle is measured first if it is still empty.
    /// </summary>
    private void ClickHandler_WindowClick(MousePos mousePos)
    {
        if (_boundingRect == DomRect.Empty)
        {
            SetupBoundingRect();
        }

        if (ClickHandler.IsMouseOutOfElement(mousePos, _boundingRect)
            && Parent is not null)
        {
            if (Parent.BoundingRect == DomRect.Empty)
            {
                Parent.SetupBoundingRect();
            }

            if (ClickHandler.IsMouseOutOfElement(mousePos, Parent.BoundingRect))
            {
                CurrentIsShown = false;
                // Once a start date exists, closing the panel also calls the parent's ValidateTo.
                if (From != default)
                    Parent.ValidateTo();
            }
        }
    }

    /// <summary>
    /// Zooms out one level, from days to months or from months to years.
    /// </summary>
    private void OnLabelClicked(MouseEventArgs _)
    {
        if (_level != YearLevel)
            _level--;
    }

    /// <summary>
    /// Each level pages its own unit (a month, a year or a 24-year page), stopping at the
    /// calendar's first entry.
    /// </summary>
    private void OnPreviousClick(MouseEventArgs _)
    {
        if (_level == DayLevel)
        {
            if (_currentCalendarMonthIndex == 0)
                return;

            _currentCalendarMonthIndex--;
        }
        else if (_level == MonthLevel)
        {
            if (_currentCalendarYear == GetMinYear())
                return;

            _currentCalendarYear--;
        }
        else if (_level == YearLevel)
        {
            if (_currentYearPage == 0)
                return;

            _currentYearPage--;
        }
    }

    /// <summary>
    /// Same paging as OnPreviousClick, stopping at the last month, the last year or the last page.
    /// </summary>
    private void OnNextClick(MouseEventArgs _)
    {
        if (_level == DayLevel)
        {
            if (_currentCalendarMonthIndex == _calendar.Length - 1)
                return;

            _currentCalendarMonthIndex++;
        }
        else if (_level == MonthLevel)
        {
            if (_currentCalendarYear == GetMaxYear())
                return;

            _currentCalendarYear++;
        }
        else if (_level == YearLevel)
        {
            if (_currentYearPage == _yearPageCount - 1)
                return;

            _currentYearPage++;
        }
    }

    private void OnApplyButtonClick(MouseEventArgs args)
    {
        if (OnApply.HasDelegate)
            OnApply.InvokeAsync((From, To));
    }

    /// <summary>
    /// The first click sets the start. The second sets the end, swapping the two when it is
    /// earlier. A third click starts over with only a start. Example: clicks on indices 40 then 35
    /// give from 35 and to 40.
    /// </summary>
    private void OnDayClick(int index)
    {
        _isPendingSelectionChange = true;

        if (_fromSelectionIndex == -1)
        {
            _fromSelectionIndex = index;
            TranslateFromIndexToCurrentValue();
        }
        else if (_toSelectionIndex == -1)
        {
            // From is translated before To. Translating To first would close the pending range,
            // and CurrentFrom would then clear To.
            if (_fromSelectionIndex > index)
            {
                _toSelectionIndex = _fromSelectionIndex;
                _fromSelectionIndex = index;

                TranslateFromIndexToCurrentValue();
                TranslateToIndexToCurrentValue();
            }
            else
            {
                _toSelectionIndex = index;
                TranslateToIndexToCurrentValue();
            }
        }
        else
        {
            // Restarting clears the end index. CurrentFrom also clears To, because the previous
            // range was closed.
            _fromSelectionIndex = index;
            _toSelectionIndex = -1;

            TranslateFromIndexToCurrentValue();
        }

        // Repaints all months once, after the indices are final.
        RefreshSelection();

        _isPendingSelectionChange = false;
    }

    /// <summary>
    /// monthIndex is a position in _calendar, not a month number.
    /// </summary>
    private void OnMonthClick(int monthIndex)
    {
        if (monthIndex < 0 || monthIndex > _calendar.Length - 1)
            return;

        _currentCalendarMonthIndex = monthIndex;
        _level = DayLevel;
    }

    /// <summary>
    /// Clicking the year already browsed just opens its months. Otherwise the day view moves to
    /// January of that year, or to index 0 when the calendar starts later in that year (e.g. a
    /// calendar starting in March 2020).
    /// </summary>
    private void OnYearClick(int year)
    {
        if (year == _currentCalendarYear)
        {
            _level = MonthLevel;
            return;
        }

        if (year < GetMinYear() || year > GetMaxYear())
            return;

        _currentCalendarYear = year;
        _currentCalendarMonthIndex = GetMonthIndex(_currentCalendarYear, 1, out int firstDefautMonth);
        if (_currentCalendarMonthIndex == -1)
            _currentCalendarMonthIndex = firstDefautMonth;
        // Last fallback when neither an exact month nor a best fit exists.
        if (_currentCalendarMonthIndex == -1)
            _currentCalendarMonthIndex = 0;

        _level = MonthLevel;
    }

    private bool IsYearInRange(int year)
    {
        return year >= GetMinYear() && year <= GetMaxYear();
    }

    /// <summary>
    /// True only for spill-over cells lying outside the whole calendar: previous-month days in the
    /// first grid and next-month days in the last grid. In a 42-cell grid, leading days are at
    /// least 23 and trailing days at most 14, so 15 separates them.
    /// </summary>
    private bool IsDayOutOfRange(bool dayIsInMonth, int day, int calendarMonthIndex)
    {
        return !dayIsInMonth && (
            (calendarMonthIndex == 0 && day > 15)
            || (calendarMonthIndex == _calendar.Length - 1 && day < 15));
    }

    /// <summary>
    /// Retourne l'index du mois à partir de l'année et du mois en paramètres
    /// </summary>
    /// <param name="bestFitDefaultMonth">
    /// Si la valeur est différente de -1:
    /// La première ou la dernière case du tableau est retournée
    /// </param>
    private int GetMonthIndex(int year, int month, out int bestFitDefaultMonth)
    {
        // Years outside the calendar give -1, with no fallback.
        if (_calendar[0].Year > year || _calendar[^1].Year < year)
        {
            bestFitDefaultMonth = -1;
            return -1;
        }

        for (int i = 0; i < _calendar.Length; i++)
        {
            if (_calendar[i].Year == year && _calendar[i].Month == month)
            {
                bestFitDefaultMonth = -1;
                return i;
            }
        }

        // With no exact match, a month number before the first calendar month proposes index 0,
        // and one after the last proposes the final index.
        if (_calendar[0].Month > month)
        {
            bestFitDefaultMonth = 0;
        }
        else if (_calendar[^1].Month < month)
        {
            bestFitDefaultMonth = _calendar.Length - 1;
        }
        else
        {
            bestFitDefaultMonth = -1;
        }

        return -1;
    }

    /// <summary>
    /// Ceiling of the year count divided by 24. For example, 2000 to 2030 is 31 years; 31 / 24 is 1
    /// with remainder 7, giving 2 pages.
    /// </summary>
    private int SetupYearPageCount()
    {
        var totalYearCount = GetMaxYear() - GetMinYear() + 1;

        int page = totalYearCount / YearPanelCellCount;
        if ((totalYearCount % YearPanelCellCount) > 0)
            page++;

        return page;
    }

    /// <summary>
    /// Leaves From untouched when the index maps to no in-month day.
    /// </summary>
    private void TranslateFromIndexToCurrentValue()
    {
        var dateTime = DateTimeFromIndex(_fromSelectionIndex);

        if (dateTime.HasValue)
            CurrentFrom = dateTime.Value;
    }

    private void TranslateToIndexToCurrentValue()
    {
        var dateTime = DateTimeFromIndex(_toSelectionIndex);

        if (dateTime.HasValue)
            CurrentTo = dateTime.Value;
    }

    /// <summary>
    /// Only the month that owns the index as an in-month day answers, because GetDayFromIndex skips
    /// shared spill-over cells. Returns null when no month does.
    /// </summary>
    private DateTime? DateTimeFromIndex(int index)
    {
        foreach (var month in _calendar)
        {
            var dateTime = month.DateTimeFromIndex(index);
            if (dateTime != null)
                return dateTime;
        }

        return default;
    }

    /// <summary>
    /// Every month is refreshed because a range can span many grids, and shared spill-over cells
    /// must show the same state in each.
    /// </summary>
    private void RefreshSelection()
    {
        for (int i = 0; i < _calendar.Length; i ++)
        {
            _calendar[i].RefreshSelection(_fromSelectionIndex, _toSelectionIndex);
        }

        StateHasChanged();
    }

    private void RefreshFromIndexFromDateTime()
    {
        if (_isPendingSelectionChange)
            return;

        RefreshIndexFromDateTime(From, ref _fromSelectionIndex);

        RefreshSelection();
    }

    private void RefreshToIndexFromDateTime()
    {
        if (_isPendingSelectionChange)
            return;

        RefreshIndexFromDateTime(To, ref _toSelectionIndex);

        RefreshSelection();
    }

    /// <summary>
    /// A default date clears the index. A date whose month or day is not found leaves the previous
    /// index unchanged.
    /// </summary>
    private void RefreshIndexFromDateTime(DateTime dateTime, ref int selectionIndex)
    {
        if (dateTime.Equals(default))
        {
            selectionIndex = -1;
            return;
        }

        ref var monthInfo = ref FindMonth(dateTime);
        if (monthInfo.Equals(DefaultMonth))
            return;

        ref var dayInfo = ref FindDay(ref monthInfo, dateTime);
        if (dayInfo.Equals(DefaultDay))
            return;

        selectionIndex = dayInfo.Index;
    }

    /// <summary>
    /// Returns a reference into the array, so callers read the stored grid itself.
    /// </summary>
    private ref MonthInfo FindMonth(DateTime dateTime)
    {
        for (int i = 0; i < _calendar.Length; i++)
        {
            if (_calendar[i].Year == dateTime.Year && _calendar[i].Month == dateTime.Month)
                return ref _calendar[i];
        }

        return ref DefaultMonth;
    }

    /// <summary>
    /// Matches only in-month cells, because spill-over cells in the same grid can carry the same
    /// day number.
    /// </summary>
    private static ref DayInfo FindDay(ref MonthInfo monthInfo, DateTime dateTime)
    {
        for (int i = 0; i < monthInfo.DayGrid.Length; i++)
        {
            for (int j = 0; j < monthInfo.DayGrid[i].Length; j++)
            {
                if (monthInfo.DayGrid[i][j].Day == dateTime.Day
                    && monthInfo.DayGrid[i][j].IsInMonth)
                {
                    return ref monthInfo.DayGrid[i][j];
                }
            }
        }

        return ref DefaultDay;
    }

    #region Calendar setup

    /// <summary>
    /// Numbers the cells so that a day has the same index in every grid that shows it. Each grid is
    /// numbered sequentially. The next grid then restarts at this grid's first trailing index minus
    /// the next grid's leading-cell count, which puts the next month's day 1 on the index it
    /// already received here.
    /// </summary>
    private MonthInfo[] SetupCalendar()
    {
        // calcul le nombre de case que nous allons devoir créer
        var monthCount = EndDate.Month - StartDate.Month + 1;
        // For example, November 2023 to February 2024 gives 2 - 11 + 1 + 12 = 4 months.
        monthCount += (EndDate.Year - StartDate.Year) * 12;

        var calendarDate = StartDate;

        var calendar = new MonthInfo[monthCount];

        for (int i = 0; i < monthCount; i++)
        {
            var monthInfo = new MonthInfo(calendarDate.Year, calendarDate.Month);

            calendar[i] = monthInfo;

            calendarDate = calendarDate.AddMonths(1);
        }

        // selectionIndex is the running cell index. month2Index counts the next grid's cells
        // before its day 1. endSelectionIndex records this grid's first trailing cell.
        int selectionIndex = 0;
        int month2Index = 0;
        int endSelectionIndex = -1;
        bool firstDayIsRecorded = false;

        for (int i = 0; i < calendar.Length; i++)
        {
            // The last month has no successor, so month2Index stays 0 for it.
            if (i != calendar.Length - 1)
            {
                var nextMonth = i + 1;

                for (int j = 0; j < MonthInfo.GridRowCount; j++)
                {
                    bool foundMonth = false;

                    for (int k = 0; k < MonthInfo.GridColCount; k++)
                    {
                        if (calendar[nextMonth].DayGrid[j][k].Day != 1)
                        {
                            month2Index++;
                        }
                        else
                        {
                            foundMonth = true;
                            break;
                        }
                    }

                    if (foundMonth)
                        break;
                }
            }

            for (int j = 0; j < MonthInfo.GridRowCount; j++)
            {
                for (int k = 0; k < MonthInfo.GridColCount; k++)
                {
                    calendar[i].DayGrid[j][k].Index = selectionIndex;

                    if (!firstDayIsRecorded && calendar[i].DayGrid[j][k].IsInMonth)
                    {
                        firstDayIsRecorded = true;
                    }

                    // The first not-in-month cell after an in-month one is the next month's day 1.
                    if (firstDayIsRecorded 
                        && endSelectionIndex == -1 
                        && calendar[i].DayGrid[j][k].IsInMonth == false)
                    {
                        endSelectionIndex = selectionIndex;
                    }

                    selectionIndex++;
                }
            }

            if (endSelectionIndex != -1)
            {
                // Example: a 31-day month with 2 leading cells, numbered from s, has its first
                // trailing cell at s+33. If the next month has 5 leading cells, numbering restarts
                // at s+28, so that month's day 1 again gets s+33.
                selectionIndex = endSelectionIndex - month2Index;
                endSelectionIndex = -1;
            }

            firstDayIsRecorded = false;
            month2Index = 0;
        }

        return calendar;
    }

    #endregion

    /// <summary>
    /// One month as a 6x7 grid with Monday in column 0. In-month days sit in their weekday column,
    /// and the previous and next months' days fill the remaining cells.
    /// </summary>
    private struct MonthInfo
    {
        public const int GridRowCount = 6;
        public const int GridColCount = 7;

        public MonthInfo(int year, int month)
        {
            Year = year;
            Month = month;
            DayGrid = new DayInfo[GridRowCount][];
            for (int i = 0; i < DayGrid.Length; i++)
            {
                DayGrid[i] = new DayInfo[GridColCount];
            }
            SetupDayGrid();
        }

        public int Year { get; }

        public int Month { get; }

        public DayInfo[][] DayGrid { get; }

        public string Label(IStringLocalizer<DiscoveryInputCalendar> loc)
            => $"{loc[$"Month_{Month}"]} {Year}";

        private delegate bool SelectionDelegate(ref DayInfo day, int fromSelectionIndex, int toSelectionIndex);

        /// <summary>
        /// Months the range does not touch are cleared. Otherwise each cell is marked selected
        /// inside [from, to], or only at from when there is no end. Indices start at 0, so with to
        /// = -1 no cell is marked last.
        /// </summary>
        public void RefreshSelection(int fromSelectionIndex, int toSelectionIndex)
        {
            if (!IsInRange(fromSelectionIndex, toSelectionIndex))
            {
                ClearSelection();
                return;
            }

            SelectionDelegate func;
            if (toSelectionIndex == -1)
            {
                func = WithoutEndIndexSelectionFunc;
            }
            else
            {
                func = WithEndIndexSelectionFunc;
            }

            for (int i = 0; i < DayGrid.Length; i++)
            {
                for (int j = 0; j < DayGrid[i].Length; j++)
                {
                    DayGrid[i][j].Selected = func(ref DayGrid[i][j], fromSelectionIndex, toSelectionIndex);
                    DayGrid[i][j].FirstSelected = DayGrid[i][j].Index == fromSelectionIndex;
                    DayGrid[i][j].LastSelected = DayGrid[i][j].Index == toSelectionIndex;
                }
            }
        }

        public void ClearSelection()
        {
            for (int i = 0; i < DayGrid.Length; i++)
            {
                for (int j = 0; j < DayGrid[i].Length; j++)
                {
                    DayGrid[i][j].Selected = false;
                    DayGrid[i][j].FirstSelected = false;
                    DayGrid[i][j].LastSelected = false;
                }
            }
        }

        private static bool WithEndIndexSelectionFunc(ref DayInfo day, int fromSelectionIndex, int toSelectionIndex)
        {
            return day.Index >= fromSelectionIndex && day.Index <= toSelectionIndex;
        }

        private static bool WithoutEndIndexSelectionFunc(ref DayInfo day, int fromSelectionIndex, int toSelectionIndex)
        {
            return day.Index == fromSelectionIndex;
        }

        /// <summary>
        /// Returns null unless the index is an in-month day of this grid. The cell is located from
        /// its offset to the grid's first index: offset 16, for example, is row 2, column 2.
        /// </summary>
        public DateTime? DateTimeFromIndex(int index)
        {
            ref var selectedDay = ref GetDayFromIndex(index);
            if (selectedDay.Equals(default(DayInfo)))
                return default;

            var offsetIndex = index - FirstDayIndex();
            var y = offsetIndex / GridColCount;
            var x = offsetIndex % GridColCount;

            return new DateTime(Year, Month, DayGrid[y][x].Day);
        }

        private int FirstDayIndex() => DayGrid[0][0].Index;

        private int LastDayIndex() => DayGrid[5][6].Index;

        /// <summary>
        /// Overlap test against this grid's index span. With an end, a range starting before the
        /// grid must end at or after its first cell, and any other range must start no later than
        /// its last cell. Without an end, the start must fall inside the span.
        /// </summary>
        private bool IsInRange(int startIndex, int endIndex)
        {
            var firstDayIndex = FirstDayIndex();
            var lastDayIndex = LastDayIndex();

            if (endIndex != -1)
            {
                return startIndex <= firstDayIndex ? endIndex >= firstDayIndex : startIndex <= lastDayIndex;
            }
            else
            {
                return startIndex >= firstDayIndex && startIndex <= lastDayIndex;
            }
        }

        private ref DayInfo GetDayFromIndex(int index)
        {
            for (int i = 0; i < DayGrid.Length; i++)
            {
                for (int j = 0; j < DayGrid[i].Length; j++)
                {
                    if (DayGrid[i][j].Index == index && DayGrid[i][j].IsInMonth)
                        return ref DayGrid[i][j];
                }
            }

            return ref DefaultDay;
        }

        /// <summary>
        /// Fills the grid in three passes: the month's own days by weekday and row, then the
        /// previous month's days backwards into row 0, then the next month's days after the last
        /// day until row 5 is full.
        /// </summary>
        private void SetupDayGrid()
        {
            var date = new DateTime(Year, Month, 1);
            var firstMonthDayHorizontal = DayInfo.GetHorizontal(date.DayOfWeek);

            int y;
            do
            {
                var info = new DayInfo(date.Day, date.DayOfWeek, true);
                var (x, row) = DayInfo.GetPosition(date.DayOfWeek, date.Day, firstMonthDayHorizontal);
                DayGrid[row][x] = info;

                date = date.AddDays(1);
                y = row;
            } while (date.Day > 1);

            // Column where the next month's day 1 falls. A value of 0 means the month's last day
            // ended a row.
            var lastMonthDayHorizontal = DayInfo.GetHorizontal(date.DayOfWeek);

            // A month starting on Monday has no leading cells.
            if (firstMonthDayHorizontal != 0)
            {
                date = new DateTime(Year, Month, 1).AddDays(-1);
                for (int i = firstMonthDayHorizontal - 1; i >= 0; i--)
                {
                    DayGrid[0][i] = new DayInfo(date.Day, date.DayOfWeek, false);
                    date = date.AddDays(-1);
                }
            }

            if (y != 5 || lastMonthDayHorizontal != GridColCount - 1)
            {
                // A next month starting on Monday begins on a fresh row.
                if (lastMonthDayHorizontal == 0)
                    y++;

                // December rolls over to January of the next year.
                var month = Month + 1;
                var year = Year;
                if (month > 12)
                {
                    month = 1;
                    year++;
                }
                date = new DateTime(year, month, 1);

                while (y != (GridRowCount))
                {
                    for (int i = lastMonthDayHorizontal; i <= GridColCount - 1; i++)
                    {
                        DayGrid[y][i] = new DayInfo(date.Day, date.DayOfWeek, false);
                        date = date.AddDays(1);
                    }

                    y++;
                    lastMonthDayHorizontal = 0;
                }
            }
        }
    }

    /// <summary>
    /// One grid cell. Its Index stays 0 until SetupCalendar numbers it.
    /// </summary>
    private struct DayInfo
    {
        /// <summary>
        /// Value 1 marks selected, 2 the range's first cell and 4 its last, all kept in this single
        /// field.
        /// </summary>
        private int _selectionFlag;

        public DayInfo(int day, DayOfWeek dayOfWeek, bool isInMonth)
        {
            _selectionFlag = 0;
            Index = 0;

            Day = day;
            DayOfWeek = dayOfWeek;
            IsInMonth = isInMonth;
        }

        public int Index { get; set; }

        public int Day { get; }

        public DayOfWeek DayOfWeek { get; }

        public bool IsInMonth { get; }

        public bool Selected
        {
            // Each clearing mask keeps the other two flags intact.
            get => (_selectionFlag & (byte)1) == 0x1;
            set
            {
                if (value)
                    _selectionFlag |= 1;
                else
                    _selectionFlag &= unchecked((byte)~1);
            }
        }

        public bool FirstSelected
        {
            get => (_selectionFlag & (byte)2) == 0x2;
            set
            {
                if (value)
                    _selectionFlag |= 2;
                else
                    _selectionFlag &= unchecked((byte)~2);
            }
        }

        public bool LastSelected
        {
            get => (_selectionFlag & (byte)4) == 0x4;
            set
            {
                if (value)
                    _selectionFlag |= 4;
                else
                    _selectionFlag &= unchecked((byte)~4);
            }
        }

        public string IsInMonthCssClass => IsInMonth == false ? "not-in-month" : string.Empty;

        /// <summary>
        /// A cell that is both start and end, after the same day is clicked twice, yields "selected
        /// first last".
        /// </summary>
        public string SelectedCssClass
        {
            get
            {
                var sb = new System.Text.StringBuilder(32);

                if (Selected)
                    sb.Append("selected");

                if (FirstSelected)
                    sb.Append(" first");

                if (LastSelected)
                    sb.Append(" last");

                return sb.ToString();
            }
        }

        public DateTime ToDateTime(MonthInfo monthInfo)
            => new(monthInfo.Year, monthInfo.Month, Day);

        /// <summary>
        /// The column comes from the weekday, the row from the position counted from the grid
        /// start. For example, with 2 leading cells, day 6 is at row (6 + 2 - 1) / 7 = 1, column 0,
        /// a Monday.
        /// </summary>
        public static (int x, int y) GetPosition(DayOfWeek dayOfWeeek, int day, int firstMonthDayHorizontal)
        {
            var x = GetHorizontal(dayOfWeeek);
            var y = (day + firstMonthDayHorizontal - 1) / MonthInfo.GridColCount;
            return (x, y);
        }

        /// <summary>
        /// Monday-first column order. The -1 arm is never hit for the seven defined DayOfWeek
        /// values.
        /// </summary>
        public static int GetHorizontal(DayOfWeek dayOfWeek) => dayOfWeek switch
        {
            DayOfWeek.Monday => 0,
            DayOfWeek.Tuesday => 1,
            DayOfWeek.Wednesday => 2,
            DayOfWeek.Thursday => 3,
            DayOfWeek.Friday => 4,
            DayOfWeek.Saturday => 5,
            DayOfWeek.Sunday => 6,
            _ => -1
        };
    }
}
