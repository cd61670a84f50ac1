/*
 * Renders a collapsible three-level tree of access rights (groups, sections and items) and shows
 * which user profiles hold each right. OnInitialized reads the user's tier, subscribes to
 * media-query changes and fills _accessList once through BuildAccessList. BuildAccessList turns
 * short profile codes and tier keywords into lists through GetProfiles and GetTiersTypes.
 * BuildRenderTree walks that flat list by its Group, Section and Item numbers, filters each row
 * through IsAccessVisible, and draws leaf rows through RenderAccessItem and the badge helpers.
 * Clicks call OnToggle, which flips the open state kept on the header row itself, while
 * UpdateCheckmarks and OnParametersSetAsync set OveringProfile, which drives both visibility and
 * checkmark styling.
 */
using Blazored.LocalStorage;
using Discovery.BusinessLogic.Services;
using Privivan.Blazor.Components.Icon;
using Privivan.Authentification.Dtos;
using Fluxor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using System.Security.Claims;
using SubscriptionsDtos;
using ZalnoMex.Blazor.MVVM;
using Discovery.Client.Components.Spacers;

namespace Discovery.Client.Components.UserInformations.UserProfiles.AccessRights
{
    /// <summary>
    /// A flat list models the tree. A row with Section 0 and Item 0 is a group header, a row with
    /// Section above 0 and Item 0 is a section header, and any row with Item above 0 is a leaf
    /// under the (Group, Section) pair it names. Every lookup assumes each (Group, Section, Item)
    /// triple appears once; if one is duplicated, First returns whichever copy was added earlier.
    /// </summary>
    public class AccessCollapsible: ComponentBase, IDisposable
    {
        /// <summary>
        /// Added as a valueless attribute to every element this class opens, including those in the
        /// fragments below, so style rules keyed on this attribute match them. The IconComponent
        /// frames don't receive it themselves; only their wrapping divs do.
        /// </summary>
        private const string CssScope = "b-ukvpvbhjdi";

        /// <summary>
        /// Group and section of the last arrow clicked; GetArrowClass leaves init-arrow off only
        /// for this pair. The starting (0, 0) matches no header that BuildAccessList creates, since
        /// groups run from 1 to 7, so every arrow carries init-arrow until the first click.
        /// </summary>
        private Tuple<int, int> _clickedArrow = new Tuple<int, int>(0, 0);

        /// <summary>
        /// Holds every row, created once in OnInitialized. OnToggle changes IsOpen and Class on
        /// header rows in place, so this one list carries both the fixed rights table and the
        /// current collapse state.
        /// </summary>
        private List<AccessInfoModel> _accessList;

        /// <summary>
        /// Read once in OnInitialized and compared in IsAccessVisible; nothing else in this class
        /// assigns it again.
        /// </summary>
        private TierType _userTiersType;

        /// <summary>
        /// Resolves the header and legend texts (YourAccess, AccessNew, AccessSoon) from the
        /// UserProfile resources.
        /// </summary>
        [Inject] IStringLocalizer<UserProfile> Loc { get; set; }

        /// <summary>
        /// Resolves row labels from keys of the form G{group}_S{section}_T{item}_Name; the numbers
        /// in each key match the Group, Section and Item values set on the same row.
        /// </summary>
        [Inject] IStringLocalizer<AccessCollapsible> LocAccess { get; set; }

        /// <summary>
        /// Supplies the initial MediaQueries value and the change event subscribed in
        /// OnInitialized.
        /// </summary>
        [Inject] private IMediaQueriesService MediaQueriesService { get; set; }

        /// <summary>
        /// Gives the tier at initialization and the current user's profile in ForceRefresh.
        /// </summary>
        [Inject] private IUserService UserService { get; set; }

        /// <summary>
        /// In desktop edit mode every row matching the tier is shown whatever its profiles, and
        /// each leaf gets a column of checkmarks. Outside edit mode the header is drawn, and only
        /// rows granted to OveringProfile are shown.
        /// </summary>
        [Parameter] public bool IsEditMode { get; set; }

        /// <summary>
        /// Profile names, one checkmark column each, read only in desktop edit mode. Entries are
        /// compared with the role names GetProfiles produces, such as Discovery_Sales. The list
        /// must be non-null whenever that mode renders, because the foreach in RenderAccessItem
        /// reads it directly.
        /// </summary>
        [Parameter] public List<string> Profiles { get; set; }

        /// <summary>
        /// Copied into OveringProfile on every parameter set.
        /// </summary>
        [Parameter] public string CurrentUserProfile { get; set; }

        /// <summary>
        /// Null until OnInitialized assigns it. _editModeWidthClass, IsAccessVisible,
        /// BuildRenderTree and RenderAccessItem all read IsDesktop, so none of them may run before
        /// initialization.
        /// </summary>
        public MediaQueries MediaQueries { get; set; }

        /// <summary>
        /// Yields edit-mode-width under exactly the condition in which RenderAccessItem draws
        /// checkmark columns, and an empty class otherwise.
        /// </summary>
        private string _editModeWidthClass => (IsEditMode && MediaQueries.IsDesktop) ? "edit-mode-width" : string.Empty;

        /// <summary>
        /// Profile whose rights are currently shown. Outside desktop edit mode it decides which
        /// rows are visible; in that mode it decides which column's checkmarks get the Checked
        /// style. It is set from CurrentUserProfile on each parameter set and from UpdateCheckmarks
        /// in between.
        /// </summary>
        public string OveringProfile { get; set; }

        protected override void OnInitialized()
        {
            _userTiersType = UserService.TierType;
            // Subscribing before the current value is read means a change raised after this line
            // still reaches the handler.
            MediaQueriesService.MediaQueriesChanged += MediaQueriesService_MediaQueriesChanged;
            MediaQueries = MediaQueriesService.GetMediaQueries();
            // Created empty here because BuildAccessList only appends.
            _accessList = new List<AccessInfoModel>();
            // Labels are resolved through LocAccess here, once; later renders reuse the stored
            // labels.
            BuildAccessList();
        }

        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();
            // Runs after every parameter update, so a profile chosen through UpdateCheckmarks is
            // replaced by CurrentUserProfile whenever the parent passes parameters again.
            OveringProfile = CurrentUserProfile;
        }

        /// <summary>
        /// Raised by the service rather than by a UI event, so StateHasChanged is called explicitly
        /// to re-render with the new breakpoint values.
        /// </summary>
        private void MediaQueriesService_MediaQueriesChanged(ZalnoMex.Blazor.MVVM.MediaQueries mediaQueries)
        {
            MediaQueries = mediaQueries;
            StateHasChanged();
        }

        public void Dispose()
        {
            // Removes the handler so the service no longer holds a reference to this component and
            // can't call StateHasChanged on it after it is torn down.
            MediaQueriesService.MediaQueriesChanged -= MediaQueriesService_MediaQueriesChanged;
        }

        /// <summary>
        /// Flips the collapse state of the header row for (group, section); section 0 targets the
        /// group header. First throws InvalidOperationException when no row with Item 0 exists for
        /// the pair.
        /// </summary>
        public void OnToggle(int group, int section)
        {
            // Recording the pair first makes GetArrowClass leave init-arrow off this arrow in the
            // render requested below.
            _clickedArrow = new Tuple<int, int>(group, section);
            // All four statements repeat the same lookup and act on the single header row for this
            // pair; both old values are read before either one is overwritten.
            var isOpen = _accessList.Where(x => x.Group == group && x.Section == section && x.Item == 0).First().IsOpen;
            var arrowClass = _accessList.Where(x => x.Group == group && x.Section == section && x.Item == 0).First().Class;
            _accessList.Where(x => x.Group == group && x.Section == section && x.Item == 0).First().IsOpen = !isOpen;
            // The new class comes from the old class, not from IsOpen: arrow-open or an empty
            // class becomes arrow-close, and any other value becomes arrow-open. Example: group 1
            // starts with IsOpen true and arrow-open, so one click gives false and arrow-close,
            // and a second click restores both.
            _accessList.Where(x => x.Group == group && x.Section == section && x.Item == 0).First().Class = arrowClass == "arrow-open" || String.IsNullOrEmpty(arrowClass) ? "arrow-close" : "arrow-open";
            // OnToggle is public, so this call also re-renders when it is invoked from outside the
            // click callbacks built in BuildRenderTree.
            StateHasChanged();
        }

        /// <summary>
        /// Builds the state part of an arrow's class list: init-arrow and a space unless this is
        /// the last clicked pair, then the header row's Class. Example: before any click, group 2's
        /// arrow gets "init-arrow arrow-close"; after it is clicked, it gets " arrow-open" with a
        /// leading space. It throws like OnToggle when the header row is missing.
        /// </summary>
        public string GetArrowClass(int group, int section)
        {
            return (_clickedArrow.Item1 == group && _clickedArrow.Item2 == section ? String.Empty : "init-arrow") + " " + 
                _accessList.Where(x => x.Group == group && x.Section == section && x.Item == 0).First().Class;
        }

        /// <summary>
        /// Lets a caller switch the shown profile without changing parameters, then re-renders. The
        /// choice lasts until the next OnParametersSetAsync copies CurrentUserProfile back.
        /// </summary>
        public void UpdateCheckmarks(string profile)
        {
            OveringProfile = profile;
            StateHasChanged();
        }

        /// <summary>
        /// Returns hide-checkmark when the row at (group, section, item) doesn't list the profile.
        /// The checkmark element is still rendered and only gets this class. Throws from First when
        /// the row doesn't exist.
        /// </summary>
        private string HideCheckMarck(int group, int section, int item, string profile)
        {
            if (!_accessList.Where(x => x.Group == group && x.Section == section && x.Item == item).First().Profiles.Contains(profile))
            {
                return "hide-checkmark";
            }
            return String.Empty;
        }

        /// <summary>
        /// Gives Checked only for the column equal to OveringProfile and only where the row grants
        /// it; every other checkmark gets Grey, including granted ones in other columns. Example:
        /// with OveringProfile Discovery_Sales, the InvoiceExport row gives Checked in the Sales
        /// column, Grey in the Administrator column, and Grey with hide-checkmark in the Technical
        /// column.
        /// </summary>
        private IconStyle GetCheckMarckStyle(int group, int section, int item, string profile)
        {
            if (OveringProfile == profile && _accessList.Where(x => x.Group == group && x.Section == section && x.Item == item).First().Profiles.Contains(profile))
            {
                return IconStyle.Checked;
            }
            return IconStyle.Grey;
        }

        /// <summary>
        /// Writes the parameter property directly. OveringProfile and the rendered output change
        /// only when OnParametersSetAsync next runs, and this method neither calls it nor requests
        /// a render.
        /// </summary>
        public void ForceRefresh()
        {
            CurrentUserProfile = UserService.CurrentUser.Profile;
        }

        /// <summary>
        /// Appends the fixed rights table without clearing the list first. A second call would add
        /// a copy of every row, and the First lookups would keep reading the first copies. Row
        /// order matters, because BuildRenderTree draws groups, sections and items in the order
        /// they were added.
        /// </summary>
        public void BuildAccessList()
        {
            // Profile lists are written as five positions for AD, AC, SA, TE and TS, with
            // String.Empty where a profile lacks the right. GetProfiles only tests membership, so
            // the positions are just for reading. This row and the next are the only ones that
            // start open, so group 1 and its first section are expanded on first render.
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("Tous"), Profiles = GetProfiles(new List<string> { "AD", "AC", "SA", "TE", "TS" })
                                                , Label = LocAccess["G1_S0_T0_MyAccount"], Group = 1, Section = 0, Item = 0, Icons = null, IsOpen = true, Class = "arrow-open" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("Tous"), Profiles = GetProfiles(new List<string> { "AD", "AC", "SA", "TE", "TS" })
                                                , Label = LocAccess["G1_S1_T0_PersonalInformations"], Group = 1, Section = 1, Item = 0, Icons = null, IsOpen = true, Class = "arrow-open" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("Tous"), Profiles = GetProfiles(new List<string> { "AD", "AC", "SA", "TE", "TS" })
                                                , Label = LocAccess["G1_S1_T1_PersonalContactAndSecurity"], Group = 1, Section = 1, Item = 1, Icons = null, IsOpen = false, Class = "arrow-close" });
            // A right held only by AD. After GetProfiles its list is just Discovery_Administrator,
            // so outside desktop edit mode the row shows only when OveringProfile is that role.
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("Tous"), Profiles = GetProfiles(new List<string> { "AD", String.Empty, String.Empty, String.Empty, String.Empty })
                                                , Label = LocAccess["G1_S1_T2_CompanyNameUpdate"], Group = 1, Section = 1, Item = 2, Icons = null, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("Tous"), Profiles = GetProfiles(new List<string> { "AD", String.Empty, String.Empty, String.Empty, String.Empty })
                                                , Label = LocAccess["G1_S1_T3_AddressesUpdate"], Group = 1, Section = 1, Item = 3, Icons = null, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("Tous"), Profiles = GetProfiles(new List<string> { "AD", "AC", "SA", "TE", "TS" })
                                                , Label = LocAccess["G1_S1_T4_PreferencesManagement"], Group = 1, Section = 1, Item = 4, Icons = null, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("Tous"), Profiles = GetProfiles(new List<string> { "AD", "AC", "SA", "TE", "TS" })
                                                , Label = LocAccess["G1_S1_T5_ViewingUserProfile"], Group = 1, Section = 1, Item = 5, Icons = null, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("Tous"), Profiles = GetProfiles(new List<string> { "AD", String.Empty, String.Empty, String.Empty, String.Empty })
                                                , Label = LocAccess["G1_S1_T6_EditingUserProfile"], Group = 1, Section = 1, Item = 6, Icons = null, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("Tous"), Profiles = GetProfiles(new List<string> { "AD", "AC", "SA", "TE", "TS" })
                                                , Label = LocAccess["G1_S2_T0_InvoiceInformation"], Group = 1, Section = 2, Item = 0, Icons = null, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("Tous"), Profiles = GetProfiles(new List<string> { "AD", "AC", "SA", String.Empty, "TS" })
                                                , Label = LocAccess["G1_S2_T1_InvoiceExport"], Group = 1, Section = 2, Item = 1, Icons = null, IsOpen = false, Class = "arrow-close" });
            // Icons chooses the badge drawn after the label: LockAccess gives the new badge, User3
            // the soon badge, and null gives none.
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("Tous"), Profiles = GetProfiles(new List<string> { "AD", "AC", String.Empty, String.Empty, String.Empty })
                                                , Label = LocAccess["G1_S2_T2_InvoiceAction"], Group = 1, Section = 2, Item = 2, Icons = Icons.LockAccess, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("Tous"), Profiles = GetProfiles(new List<string> { "AD", "AC", "SA", String.Empty, "TS" })
                                                , Label = LocAccess["G1_S2_T3_CreditExport"], Group = 1, Section = 2, Item = 3, Icons = null, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("Tous"), Profiles = GetProfiles(new List<string> { "AD", "AC", String.Empty, String.Empty, String.Empty })
                                                , Label = LocAccess["G1_S2_T4_DownloadingAccountStatement"], Group = 1, Section = 2, Item = 4, Icons = null, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("Tous"), Profiles = GetProfiles(new List<string> { "AD", "AC", String.Empty, String.Empty, String.Empty })
                                                , Label = LocAccess["G1_S2_T5_RecurringPaymentMethods"], Group = 1, Section = 2, Item = 5, Icons = Icons.LockAccess, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("Tous"), Profiles = GetProfiles(new List<string> { "AD", "AC", "SA", "TE", "TS" })
                                                , Label = LocAccess["G1_S2_T6_ViewingInvoiceAddress"], Group = 1, Section = 2, Item = 6, Icons = null, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("Tous"), Profiles = GetProfiles(new List<string> { "AD", String.Empty, String.Empty, String.Empty, String.Empty })
                                                , Label = LocAccess["G1_S2_T7_EditingInvoiceAddress"], Group = 1, Section = 2, Item = 7, Icons = null, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("Tous"), Profiles = GetProfiles(new List<string> { "AD", "AC", "SA", "TE", "TS" })
                                                , Label = LocAccess["G1_S3_T0_Collaborators"], Group = 1, Section = 3, Item = 0, Icons = null, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("Tous"), Profiles = GetProfiles(new List<string> { "AD", "AC", "SA", "TE", "TS" })
                                                , Label = LocAccess["G1_S3_T1_CollaboratorsListing"], Group = 1, Section = 3, Item = 1, Icons = null, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("Tous"), Profiles = GetProfiles(new List<string> { "AD", String.Empty, String.Empty, String.Empty, String.Empty })
                                                , Label = LocAccess["G1_S3_T2_EditingMainContact"], Group = 1, Section = 3, Item = 2, Icons = Icons.User3, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("Tous"), Profiles = GetProfiles(new List<string> { "AD", String.Empty, String.Empty, String.Empty, String.Empty })
                                                , Label = LocAccess["G1_S3_T3_ViewingUserCard"], Group = 1, Section = 3, Item = 3, Icons = null, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("Tous"), Profiles = GetProfiles(new List<string> { "AD", String.Empty, String.Empty, String.Empty, String.Empty })
                                                , Label = LocAccess["G1_S3_T4_EditingUserCard"], Group = 1, Section = 3, Item = 4, Icons = null, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("Tous"), Profiles = GetProfiles(new List<string> { "AD", String.Empty, String.Empty, String.Empty, String.Empty })
                                                , Label = LocAccess["G1_S3_T5_CreateOrDeleteUser"], Group = 1, Section = 3, Item = 5, Icons = null, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("Tous"), Profiles = GetProfiles(new List<string> { "AD", "AC", "SA", "TE", "TS" })
                                                , Label = LocAccess["G2_S0_T0_LabelSoftwaresAndServices"], Group = 2, Section = 0, Item = 0, Icons = null, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("Tous"), Profiles = GetProfiles(new List<string> { "AD", "AC", "SA", "TE", "TS" })
                                                , Label = LocAccess["G2_S1_T0_MySoftwaresAndServices"], Group = 2, Section = 1, Item = 0, Icons = null, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("Tous"), Profiles = GetProfiles(new List<string> { "AD", "AC", "SA", "TE", "TS" })
                                                , Label = LocAccess["G2_S1_T1_ViewingMySoftwaresAndServices"], Group = 2, Section = 1, Item = 1, Icons = null, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("Tous"), Profiles = GetProfiles(new List<string> { "AD", "AC", "SA", "TE", "TS" })
                                                , Label = LocAccess["G2_S1_T2_ModifyOffer"], Group = 2, Section = 1, Item = 2, Icons = null, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("Tous"), Profiles = GetProfiles(new List<string> { "AD", String.Empty, String.Empty, String.Empty, String.Empty })
                                                , Label = LocAccess["G2_S1_T3_ContractTermination"], Group = 2, Section = 1, Item = 3, Icons = Icons.LockAccess, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("Tous"), Profiles = GetProfiles(new List<string> { "AD", "AC", "SA", "TE", "TS" })
                                                , Label = LocAccess["G2_S1_T4_ViewingLicenceDetail"], Group = 2, Section = 1, Item = 4, Icons = null, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("Tous"), Profiles = GetProfiles(new List<string> { "AD", String.Empty, String.Empty, String.Empty, String.Empty })
                                                , Label = LocAccess["G2_S1_T5_Downloading"], Group = 2, Section = 1, Item = 5, Icons = null, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("Tous"), Profiles = GetProfiles(new List<string> { "AD", String.Empty, String.Empty, String.Empty, String.Empty })
                                                , Label = LocAccess["G2_S1_T6_ManageSetup"], Group = 2, Section = 1, Item = 6, Icons = Icons.User3, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("Tous"), Profiles = GetProfiles(new List<string> { "AD", String.Empty, String.Empty, "TE", "TS" })
                                                , Label = LocAccess["G2_S1_T7_JeDeclare"], Group = 2, Section = 1, Item = 7, Icons = null, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("Tous"), Profiles = GetProfiles(new List<string> { "AD", String.Empty, String.Empty, String.Empty, String.Empty })
                                                , Label = LocAccess["G2_S1_T8_SaasAdministration"], Group = 2, Section = 1, Item = 8, Icons = null, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("Tous"), Profiles = GetProfiles(new List<string> { "AD", "AC", "SA", "TE", "TS" })
                                                , Label = LocAccess["G2_S2_T0_SaasFolderManagement"], Group = 2, Section = 2, Item = 0, Icons = null, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("Tous"), Profiles = GetProfiles(new List<string> { "AD", "AC", "SA", "TE", "TS" })
                                                , Label = LocAccess["G2_S2_T1_SaasViewingInfos"], Group = 2, Section = 2, Item = 1, Icons = null, IsOpen = false, Class = "arrow-close" });
            // From here on the tier keywords vary. Clients, EC and RVD restrict a row to the tiers
            // that GetTiersTypes maps them to, while Tous yields an empty list, which
            // IsAccessVisible treats as every tier.
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("Clients"), Profiles = GetProfiles(new List<string> { "AD", String.Empty, String.Empty, String.Empty, String.Empty })
                                                , Label = LocAccess["G2_S2_T2_SaasFolderEditing"], Group = 2, Section = 2, Item = 2, Icons = null, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("EC"), Profiles = GetProfiles(new List<string> { "AD", String.Empty, String.Empty, String.Empty, String.Empty })
                                                , Label = LocAccess["G2_S2_T3_SaasCustomerAllocation"], Group = 2, Section = 2, Item = 3, Icons = null, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("EC"), Profiles = GetProfiles(new List<string> { "AD", String.Empty, String.Empty, String.Empty, String.Empty })
                                                , Label = LocAccess["G2_S2_T4_SaasCustomerDissociation"], Group = 2, Section = 2, Item = 4, Icons = null, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("RVD"), Profiles = GetProfiles(new List<string> { "AD", String.Empty, String.Empty, String.Empty, String.Empty })
                                                , Label = LocAccess["G2_S2_T5_SaasSilverCustomer"], Group = 2, Section = 2, Item = 5, Icons = null, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("Tous"), Profiles = GetProfiles(new List<string> { "AD", "AC", "SA", "TE", "TS" })
                                                , Label = LocAccess["G2_S3_T0_OnlineBackup"], Group = 2, Section = 3, Item = 0, Icons = null, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("Tous"), Profiles = GetProfiles(new List<string> { "AD", "AC", "SA", "TE", "TS" })
                                                , Label = LocAccess["G2_S3_T1_ViewingOnlineBackup"], Group = 2, Section = 3, Item = 1, Icons = null, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("Tous"), Profiles = GetProfiles(new List<string> { "AD", String.Empty, String.Empty, String.Empty, String.Empty })
                                                , Label = LocAccess["G2_S3_T2_EditingOnlineBackup"], Group = 2, Section = 3, Item = 2, Icons = null, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("Tous"), Profiles = GetProfiles(new List<string> { "AD", "AC", "SA", "TE", "TS" })
                                                , Label = LocAccess["G2_S3_T3_OnlineBackupHistory"], Group = 2, Section = 3, Item = 3, Icons = null, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("Tous"), Profiles = GetProfiles(new List<string> { "AD", "AC", "SA", "TE", "TS" })
                                                , Label = LocAccess["G2_S4_T0_MyTrials"], Group = 2, Section = 4, Item = 0, Icons = null, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("Tous"), Profiles = GetProfiles(new List<string> { "AD", "AC", "SA", "TE", "TS" })
                                                , Label = LocAccess["G2_S4_T1_ViewingSaasTrials"], Group = 2, Section = 4, Item = 1, Icons = null, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("Tous"), Profiles = GetProfiles(new List<string> { "AD", "AC", "SA", "TE", "TS" })
                                                , Label = LocAccess["G2_S4_T2_CreateSaasTrials"], Group = 2, Section = 4, Item = 2, Icons = null, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("Tous"), Profiles = GetProfiles(new List<string> { "AD", "AC", "SA", "TE", "TS" })
                                                , Label = LocAccess["G3_S0_T0_SaasTrialsAccess"], Group = 3, Section = 0, Item = 0, Icons = null, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("Tous"), Profiles = GetProfiles(new List<string> { "AD", "AC", "SA", "TE", "TS" })
                                                , Label = LocAccess["G3_S0_T1_SaasOwnedAccess"], Group = 3, Section = 0, Item = 1, Icons = null, IsOpen = false, Class = "arrow-close" });
            // Group 4's header is limited to EC / RVD, so for a user of any other tier the whole
            // group, sections and items included, is skipped.
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("EC / RVD"), Profiles = GetProfiles(new List<string> { "AD", "AC", "SA", "TE", "TS" })
                                                , Label = LocAccess["G4_S0_T0_CustomerManagement"], Group = 4, Section = 0, Item = 0, Icons = null, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("EC / RVD"), Profiles = GetProfiles(new List<string> { "AD", "AC", "SA", "TE", "TS" })
                                                , Label = LocAccess["G4_S1_T0_CustomerList"], Group = 4, Section = 1, Item = 0, Icons = null, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("EC / RVD"), Profiles = GetProfiles(new List<string> { "AD", "AC", "SA", "TE", "TS" })
                                                , Label = LocAccess["G4_S1_T1_ViewingCustomerList"], Group = 4, Section = 1, Item = 1, Icons = null, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("EC / RVD"), Profiles = GetProfiles(new List<string> { "AD", String.Empty, String.Empty, String.Empty, String.Empty })
                                                , Label = LocAccess["G4_S1_T2_ExportCustomerList"], Group = 4, Section = 1, Item = 2, Icons = null, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("EC / RVD"), Profiles = GetProfiles(new List<string> { "AD", String.Empty, "SA", String.Empty, "TS" })
                                                , Label = LocAccess["G4_S1_T3_EditCustomerRight"], Group = 4, Section = 1, Item = 3, Icons = null, IsOpen = false, Class = "arrow-close" });
            // A leaf can be narrower than its section header: this row needs an RVD tier although
            // its header allows EC / RVD.
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("RVD"), Profiles = GetProfiles(new List<string> { "AD", String.Empty, "SA", String.Empty, "TS" })
                                                , Label = LocAccess["G4_S1_T4_BlockClientDeskUpdate"], Group = 4, Section = 1, Item = 4, Icons = null, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("EC / RVD"), Profiles = GetProfiles(new List<string> { "AD", "AC", "SA", "TE", "TS" })
                                                , Label = LocAccess["G4_S1_T5_ViewingCustomerDetail"], Group = 4, Section = 1, Item = 5, Icons = null, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("EC / RVD"), Profiles = GetProfiles(new List<string> { "AD", String.Empty, "SA", "TE", "TS" })
                                                , Label = LocAccess["G4_S2_T0_SoftwaresAndServicesTab"], Group = 4, Section = 2, Item = 0, Icons = null, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("EC / RVD"), Profiles = GetProfiles(new List<string> { "AD", String.Empty, "SA", String.Empty, "TS" })
                                                , Label = LocAccess["G4_S2_T1_ManageCustomerOffer"], Group = 4, Section = 2, Item = 1, Icons = null, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("RVD"), Profiles = GetProfiles(new List<string> { "AD", String.Empty, "SA", String.Empty, "TS" })
                                                , Label = LocAccess["G4_S2_T2_ManageCustomerRight"], Group = 4, Section = 2, Item = 2, Icons = null, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("EC / RVD"), Profiles = GetProfiles(new List<string> { "AD", String.Empty, "SA", "TE", "TS" })
                                                , Label = LocAccess["G4_S2_T3_ManageCustomerDownload"], Group = 4, Section = 2, Item = 3, Icons = null, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("EC / RVD"), Profiles = GetProfiles(new List<string> { "AD", String.Empty, String.Empty, "TE", "TS" })
                                                , Label = LocAccess["G4_S2_T4_ManageCustomerActivation"], Group = 4, Section = 2, Item = 4, Icons = Icons.User3, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("EC / RVD"), Profiles = GetProfiles(new List<string> { "AD", "AC", "SA", String.Empty, "TS" })
                                                , Label = LocAccess["G4_S3_T0_PersonalInformationTab"], Group = 4, Section = 3, Item = 0, Icons = null, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("EC / RVD"), Profiles = GetProfiles(new List<string> { "AD", "AC", "SA", String.Empty, "TS" })
                                                , Label = LocAccess["G4_S3_T1_CustomerUpdateRequest"], Group = 4, Section = 3, Item = 1, Icons = null, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("EC / RVD"), Profiles = GetProfiles(new List<string> { "AD", "AC", "SA", "TE", "TS" })
                                                , Label = LocAccess["G4_S4_T0_CustomerTrialTab"], Group = 4, Section = 4, Item = 0, Icons = null, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("EC / RVD"), Profiles = GetProfiles(new List<string> { "AD", String.Empty, "SA", String.Empty, "TS" })
                                                , Label = LocAccess["G4_S4_T1_CreateCustomerTrial"], Group = 4, Section = 4, Item = 1, Icons = null, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("EC / RVD"), Profiles = GetProfiles(new List<string> { "AD", "AC", "SA", "TE", "TS" })
                                                , Label = LocAccess["G4_S4_T2_ViewingCustomerTrial"], Group = 4, Section = 4, Item = 2, Icons = null, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("Tous"), Profiles = GetProfiles(new List<string> { "AD", "AC", "SA", "TE", "TS" })
                                                , Label = LocAccess["G5_S0_T0_Training"], Group = 5, Section = 0, Item = 0, Icons = null, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("Tous"), Profiles = GetProfiles(new List<string> { "AD", "AC", "SA", "TE", "TS" })
                                                , Label = LocAccess["G5_S1_T0_Elearning"], Group = 5, Section = 1, Item = 0, Icons = null, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("Tous"), Profiles = GetProfiles(new List<string> { "AD", "AC", "SA", "TE", "TS" })
                                                , Label = LocAccess["G5_S1_T1_ViewingOwnedElearning"], Group = 5, Section = 1, Item = 1, Icons = null, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("Tous"), Profiles = GetProfiles(new List<string> { "AD", "AC", String.Empty, String.Empty, String.Empty })
                                                , Label = LocAccess["G5_S1_T2_ManageElearningAssignement"], Group = 5, Section = 1, Item = 2, Icons = null, IsOpen = false, Class = "arrow-close" });
            // EC / RVD / Clients adds the two client tiers to the eight that EC and RVD give, ten
            // in all.
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("EC / RVD / Clients"), Profiles = GetProfiles(new List<string> { "AD", "AC", "SA", "TE", "TS" })
                                                , Label = LocAccess["G6_S0_T0_TechnicalSupport"], Group = 6, Section = 0, Item = 0, Icons = null, IsOpen = false, Class = "arrow-close" });
            // Rows like this one, with Section 0 and Item above 0, are drawn in the trailing block
            // after the group's sections, not under a section header.
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("EC / RVD"), Profiles = GetProfiles(new List<string> { "AD", "AC", "SA", "TE", "TS" })
                                                , Label = LocAccess["G6_S0_T1_Avtivations"], Group = 6, Section = 0, Item = 1, Icons = null, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("EC / RVD"), Profiles = GetProfiles(new List<string> { "AD", String.Empty, String.Empty, "TE", "TS" })
                                                , Label = LocAccess["G6_S0_T2_CodeOfTheDay"], Group = 6, Section = 0, Item = 2, Icons = null, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("EC / RVD / Clients"), Profiles = GetProfiles(new List<string> { "AD", "AC", "SA", "TE", "TS" })
                                                , Label = LocAccess["G6_S0_T3_SupportContacts"], Group = 6, Section = 0, Item = 3, Icons = null, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("EC / RVD"), Profiles = GetProfiles(new List<string> { "AD", "AC", "SA", String.Empty, "TS" })
                                                , Label = LocAccess["G7_S0_T0_MyActivity"], Group = 7, Section = 0, Item = 0, Icons = null, IsOpen = false, Class = "arrow-close" });
            _accessList.Add(new AccessInfoModel { TierTypes = GetTiersTypes("EC / RVD"), Profiles = GetProfiles(new List<string> { "AD", "AC", "SA", String.Empty, "TS" })
                                                , Label = LocAccess["G7_S0_T1_CustomerStatistic"], Group = 7, Section = 0, Item = 1, Icons = null, IsOpen = false, Class = "arrow-close" });
        }

        /// <summary>
        /// Maps codes to role names by list membership, always in the order AD, AC, SA, TE, TS
        /// whatever the input order. Unknown codes and String.Empty add nothing. Example: { "AD",
        /// "", "SA", "", "TS" } gives Discovery_Administrator, Discovery_Sales,
        /// Discovery_TechnicalSales. A null argument throws at the first Contains.
        /// </summary>
        public List<string> GetProfiles(List<string> profileCodes)
        {
            List<string> profiles = new List<string>();
            if (profileCodes.Contains("AD"))
            {
                profiles.Add("Discovery_Administrator");
            }
            if (profileCodes.Contains("AC"))
            {
                profiles.Add("Discovery_Accounting");
            }
            if (profileCodes.Contains("SA"))
            {
                profiles.Add("Discovery_Sales");
            }
            if (profileCodes.Contains("TE"))
            {
                profiles.Add("Discovery_Technical");
            }
            if (profileCodes.Contains("TS"))
            {
                profiles.Add("Discovery_TechnicalSales");
            }
            return profiles;
        }

        /// <summary>
        /// Tests the input by case-sensitive substring, so one string can name several keywords.
        /// Clients adds Client and FakeClient, EC adds EndUserCustomer, and RVD adds the seven
        /// tiers from Reseller through CentralCompany. Example: "EC / RVD" gives eight tiers;
        /// "Tous" matches no keyword and returns an empty list, which IsAccessVisible reads as no
        /// tier restriction.
        /// </summary>
        public List<TierType> GetTiersTypes(string tiersTypes)
        {
            List<TierType> tiers = new List<TierType>();
            if (tiersTypes.Contains("Clients"))
            {
                tiers.Add(TierType.Client);
            }
            if (tiersTypes.Contains("Clients"))
            {
                tiers.Add(TierType.FakeClient);
            }
            if (tiersTypes.Contains("EC"))
            {
                tiers.Add(TierType.EndUserCustomer);
            }
            if (tiersTypes.Contains("RVD"))
            {
                tiers.Add(TierType.Reseller);
            }
            if (tiersTypes.Contains("RVD"))
            {
                tiers.Add(TierType.InternalReseller);
            }
            if (tiersTypes.Contains("RVD"))
            {
                tiers.Add(TierType.ResellerCustomer);
            }
            if (tiersTypes.Contains("RVD"))
            {
                tiers.Add(TierType.ResellerHub);
            }
            if (tiersTypes.Contains("RVD"))
            {
                tiers.Add(TierType.Eds);
            }
            if (tiersTypes.Contains("RVD"))
            {
                tiers.Add(TierType.EdsCustomer);
            }
            if (tiersTypes.Contains("RVD"))
            {
                tiers.Add(TierType.CentralCompany);
            }
            return tiers;
        }

        /// <summary>
        /// A row shows when its tier list is empty or holds the user's tier, and also either the
        /// view is desktop edit mode or the row's profiles include OveringProfile. Example:
        /// CompanyNameUpdate, which is AD only, is hidden outside edit mode for
        /// Discovery_Accounting, but is shown in desktop edit mode with that column's checkmark
        /// hidden. A null OveringProfile matches no row outside edit mode.
        /// </summary>
        private bool IsAccessVisible(AccessInfoModel access)
        {
            return (access.TierTypes.Contains(_userTiersType) || access.TierTypes.Count == 0)
                && ((IsEditMode && MediaQueries.IsDesktop) || access.Profiles.Contains(OveringProfile));
        }

        /// <summary>
        /// Emits the markup by hand. It draws an optional header, then one block per visible group
        /// with its visible sections and their leaves, then the group's own Section 0 leaves, and
        /// in mobile view mode a legend footer. Sequence numbers are fixed literals, so each loop
        /// iteration reuses the same numbers for the same kind of frame.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "access-by-profile");
            builder.AddAttribute(2, CssScope);
            // The title row, and on desktop the badge legend, appear only outside edit mode.
            if (!IsEditMode)
            {
                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "class", "access-header");
                builder.AddAttribute(5, CssScope);
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "access-header-left");
                builder.AddAttribute(8, CssScope);
                builder.AddContent(9, Loc["YourAccess"].Value);
                builder.CloseElement();
                builder.OpenElement(10, "div");
                builder.AddAttribute(11, "class", "access-header-right");
                builder.AddAttribute(12, CssScope);
                // On non-desktop screens the legend is drawn in the footer at the end instead.
                if (MediaQueries.IsDesktop)
                {
                    builder.AddContent(13, RenderNewBadge());
                    builder.AddContent(14, RenderText(Loc["AccessNew"].Value));
                    builder.AddContent(15, RenderSoonBadge());
                    builder.AddContent(16, RenderText(Loc["AccessSoon"].Value));
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenComponent<Spacer2>(17);
                builder.AddAttribute(18, "Vertical", true);
                builder.CloseComponent();
            }

            // Group headers are the rows with Section 0 and Item 0. A hidden header skips the
            // whole group, including sections and leaves that would be visible on their own.
            foreach (var accessGroup in _accessList.Where(x => x.Section == 0 && x.Item == 0).ToList())
            {
                if (!IsAccessVisible(accessGroup))
                {
                    continue;
                }

                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "class", "access-list-group-block");
                builder.AddAttribute(22, CssScope);

                builder.OpenElement(23, "div");
                builder.AddAttribute(24, "class", "access-list-group");
                // The foreach variable is fresh on each iteration, so each lambda toggles its own
                // group; section 0 targets that group's header row.
                builder.AddAttribute(25, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnToggle(accessGroup.Group, 0)));
                builder.AddAttribute(26, CssScope);
                builder.OpenElement(27, "div");
                // The group label gets the edit-mode width class; the arrow beside it gets its
                // classes from GetArrowClass.
                builder.AddAttribute(28, "class", _editModeWidthClass);
                builder.AddAttribute(29, CssScope);
                builder.AddContent(30, accessGroup.Label);
                builder.CloseElement();
                builder.OpenElement(31, "div");
                // Group arrows carry secondary and section arrows carry primary; both take their
                // open or closed class from the header row.
                builder.AddAttribute(32, "class", "access-arrow secondary " + GetArrowClass(accessGroup.Group, 0));
                builder.AddAttribute(33, CssScope);
                builder.AddContent(34, IconsManager.GetSvg(Icons.ArrowDown));
                builder.CloseElement();
                builder.CloseElement();

                // Section headers of this group in list order: rows with Section above 0 and Item
                // 0.
                foreach (var accessSection in _accessList.Where(x => x.Group == accessGroup.Group && x.Section > 0 && x.Item == 0).ToList())
                {
                    if (!IsAccessVisible(accessSection))
                    {
                        continue;
                    }

                    builder.OpenElement(40, "div");
                    // Sections stay in the tree while their group is closed and only gain
                    // group-closed, so closing a group changes classes, not frames.
                    builder.AddAttribute(41, "class", "access-list-section-block " + (accessGroup.IsOpen ? "" : "group-closed"));
                    builder.AddAttribute(42, CssScope);

                    builder.OpenElement(43, "div");
                    // A closed section's header gets section-underlined, and its leaves below get
                    // section-closed.
                    builder.AddAttribute(44, "class", "access-list-section " + _editModeWidthClass + " " + (accessSection.IsOpen ? "" : "section-underlined"));
                    // Both the group and the section are captured per iteration, so each header
                    // toggles its own (Group, Section) row.
                    builder.AddAttribute(45, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnToggle(accessGroup.Group, accessSection.Section)));
                    builder.AddAttribute(46, CssScope);
                    builder.OpenElement(47, "div");
                    builder.AddAttribute(48, CssScope);
                    builder.AddContent(49, accessSection.Label);
                    builder.CloseElement();
                    builder.OpenElement(50, "div");
                    builder.AddAttribute(51, "class", "access-arrow primary " + GetArrowClass(accessGroup.Group, accessSection.Section));
                    builder.AddAttribute(52, CssScope);
                    builder.AddContent(53, IconsManager.GetSvg(Icons.ArrowDown));
                    builder.CloseElement();
                    builder.CloseElement();

                    // Leaves of this section. A hidden leaf is skipped without affecting its
                    // siblings.
                    foreach (var accessItem in _accessList.Where(x => x.Group == accessGroup.Group && x.Section == accessSection.Section && x.Item > 0).ToList())
                    {
                        if (IsAccessVisible(accessItem))
                        {
                            // The leaf class reflects edit mode and adds section-closed when the
                            // section is collapsed. The group's state reaches the leaf only
                            // through the enclosing block's group-closed class.
                            var itemClass = (IsEditMode ? "access-list-item-in-editmode" : "access-list-item-in-viewmode") + " " + (accessSection.IsOpen ? "" : "section-closed");
                            // wrapCheckMark is true here, so each checkmark gets an extra wrapping
                            // div; the group-level leaves below pass false.
                            builder.AddContent(54, RenderAccessItem(accessItem, itemClass, accessGroup.Group, accessSection.Section, true));
                        }
                    }

                    builder.CloseElement();
                }

                // Trailing block for leaves attached to the group itself (Section 0, Item above
                // 0). It is emitted, with an empty inner div, even when the group has no such
                // leaves.
                builder.OpenElement(60, "div");
                builder.AddAttribute(61, "class", "access-list-section-block " + (accessGroup.IsOpen ? "" : "group-closed"));
                builder.AddAttribute(62, CssScope);
                builder.OpenElement(63, "div");
                builder.AddAttribute(64, CssScope);
                builder.CloseElement();

                // These leaves belong to no section, so they never get section-closed.
                foreach (var accessItem in _accessList.Where(x => x.Group == accessGroup.Group && x.Section == 0 && x.Item > 0).ToList())
                {
                    if (IsAccessVisible(accessItem))
                    {
                        var itemClass = IsEditMode ? "access-list-item-in-editmode" : "access-list-item-in-viewmode";
                        // Section 0 is passed so HideCheckMarck and GetCheckMarckStyle find these
                        // rows by their own (Group, 0, Item) triple.
                        builder.AddContent(65, RenderAccessItem(accessItem, itemClass, accessGroup.Group, 0, false));
                    }
                }

                builder.CloseElement();
                builder.CloseElement();
            }

            // Mobile counterpart of the header legend, shown only outside edit mode, between
            // vertical spacers.
            if (!MediaQueries.IsDesktop && !IsEditMode)
            {
                builder.OpenComponent<Spacer2>(70);
                builder.AddAttribute(71, "Vertical", true);
                builder.CloseComponent();
                builder.OpenElement(72, "div");
                builder.AddAttribute(73, "class", "access-footer-mobile");
                builder.AddAttribute(74, CssScope);
                builder.OpenElement(75, "div");
                builder.AddAttribute(76, "class", "access-footer-mobile-info");
                builder.AddAttribute(77, CssScope);
                builder.AddContent(78, RenderNewBadge());
                builder.AddContent(79, RenderText(Loc["AccessNew"].Value));
                builder.CloseElement();
                builder.OpenElement(80, "div");
                builder.AddAttribute(81, "class", "access-footer-mobile-info");
                builder.AddAttribute(82, CssScope);
                builder.AddContent(83, RenderSoonBadge());
                builder.AddContent(84, RenderText(Loc["AccessSoon"].Value));
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenComponent<Spacer4>(85);
                builder.AddAttribute(86, "Vertical", true);
                builder.CloseComponent();
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Returns a deferred fragment. The lambda reads IsEditMode, MediaQueries, Profiles and
        /// OveringProfile when it runs, inside this component's render pass.
        /// </summary>
        private RenderFragment RenderAccessItem(AccessInfoModel accessItem, string itemClass, int group, int section, bool wrapCheckMark) => builder =>
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", itemClass);
            builder.AddAttribute(2, CssScope);
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, CssScope);
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "access-list-item");
            builder.AddAttribute(7, CssScope);
            builder.OpenElement(8, "div");
            // The label cell gets the same edit-mode width class as group labels.
            builder.AddAttribute(9, "class", _editModeWidthClass);
            builder.AddAttribute(10, CssScope);
            builder.AddContent(11, accessItem.Label);
            builder.CloseElement();
            // LockAccess and User3 in the row's Icons select the new and soon badges. The two
            // cases exclude each other, and any other value, including null, adds no badge.
            if (accessItem.Icons == Icons.LockAccess)
            {
                builder.AddContent(12, RenderNewBadge());
            }
            else if (accessItem.Icons == Icons.User3)
            {
                builder.AddContent(13, RenderSoonBadge());
            }
            builder.CloseElement();
            builder.CloseElement();

            // The checkmark container is always emitted; outside desktop edit mode it stays empty.
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "check-mark-in-editmode");
            builder.AddAttribute(16, CssScope);
            if (IsEditMode && MediaQueries.IsDesktop)
            {
                // One checkmark per entry of the Profiles parameter, in its order. A profile the
                // row lacks still gets its element, marked by HideCheckMarck, so every leaf holds
                // as many checkmark elements as Profiles has entries.
                foreach (var profile in Profiles)
                {
                    // The wrapper is opened and closed under the same flag, so the element tree
                    // stays balanced.
                    if (wrapCheckMark)
                    {
                        builder.OpenElement(17, "div");
                        builder.AddAttribute(18, CssScope);
                    }
                    builder.OpenElement(19, "div");
                    // HideCheckMarck and GetCheckMarckStyle each look the row up again by its
                    // triple, rather than using accessItem directly.
                    builder.AddAttribute(20, "class", HideCheckMarck(group, section, accessItem.Item, profile));
                    builder.AddAttribute(21, CssScope);
                    builder.OpenComponent<IconComponent>(22);
                    builder.AddAttribute(23, "Icon", Icons.Checkmark);
                    builder.AddAttribute(24, "IconStyle", GetCheckMarckStyle(group, section, accessItem.Item, profile));
                    builder.AddAttribute(25, "Size", IconSize.Small);
                    builder.CloseComponent();
                    builder.CloseElement();
                    if (wrapCheckMark)
                    {
                        builder.CloseElement();
                    }
                }
            }
            builder.CloseElement();
            builder.CloseElement();
        };

        /// <summary>
        /// Pairs LockAccess with the Highlighted style. RenderAccessItem chooses this badge for
        /// rows whose Icons is LockAccess, so the legend and the rows show the same icon.
        /// </summary>
        private RenderFragment RenderNewBadge() => RenderBadge("force-newbubble-color", Icons.LockAccess, IconStyle.Highlighted);

        /// <summary>
        /// Pairs User3 with the Checked style and is chosen for rows whose Icons is User3.
        /// </summary>
        private RenderFragment RenderSoonBadge() => RenderBadge("force-hourglass-color", Icons.User3, IconStyle.Checked);

        /// <summary>
        /// Shared badge body: a div with the given class around a small IconComponent that is
        /// always passed Disabled true.
        /// </summary>
        private RenderFragment RenderBadge(string cssClass, Icons icon, IconStyle iconStyle) => builder =>
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", cssClass);
            builder.AddAttribute(2, CssScope);
            builder.OpenComponent<IconComponent>(3);
            builder.AddAttribute(4, "Icon", icon);
            builder.AddAttribute(5, "IconStyle", iconStyle);
            builder.AddAttribute(6, "Size", IconSize.Small);
            builder.AddAttribute(7, "Disabled", true);
            builder.CloseComponent();
            builder.CloseElement();
        };

        /// <summary>
        /// Wraps legend text in a div that carries the scope attribute, like every other element
        /// this class emits.
        /// </summary>
        private RenderFragment RenderText(string text) => builder =>
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, CssScope);
            builder.AddContent(2, text);
            builder.CloseElement();
        };
    }
}
