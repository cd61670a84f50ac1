namespace Discovery.BusinessLogic.Helper;

/// <summary>
/// Feature flags, one bit per feature, with ulong storage so more than 32 bits are available.
/// Placeholder names mark bits that are reserved or free. Reassigning one changes the meaning of
/// any value that is already stored.
/// </summary>
[Flags]
public enum BatchSets : ulong
{
    /// <summary>
    /// With no bits set, no feature is enabled.
    /// </summary>
    StandBy = 0,
    DO_NOT_USE_01 = 1,
    DO_NOT_USE_02 = 2,
    DO_NOT_USE_03 = 4,
    DO_NOT_USE_04 = 8,
    DO_NOT_USE_05 = 16,
    DO_NOT_USE_06 = 32,
    DO_NOT_USE_07 = 64,
    DO_NOT_USE_08 = 128,
    CustomerManagement = 256,
    CustomerManagement2 = 512,
    MyStatistics = 1024,
    InternationalSaasDemo = 2048,
    JeDeclare = 4096,
    CodeOfTheDay = 8192,
    HelpCenter = 16384,
    Activation = 32768,
    CustomerTags = 65536,
    ProspectLeadsPrivivan = 131072,
    ProspectTrialVersion = 262144,
    Quotation = 524288,
    QuotationRequest = 1048576,
    Orders = 2097152,
    SoftwaresUpload = 4194304,
    PaymentMode = 8388608,
    DoceboElearning = 16777216,
    RetailerWebinars = 33554432,
    TicketsRequest = 67108864,
    PrescriberAssistance = 134217728,
    Digicompta = 268435456,
    FREE_TO_USE_15 = 536870912,
    SoftwareDatas = 1073741824,
    ProfileNextGen = 2147483648,
    ActivationWizard = 4294967296,
    FREE_TO_USE_16 = 8589934592,
    FREE_TO_USE_17 = 17179869184,
    Challenges = 34359738368,
    TrainingCatalog = 68719476736,
    FREE_TO_USE_18 = 137438953472,
    ClientQuotation = 274877906944,
    MigrationTools = 549755813888,
    ClientDigitalTraining = 1099511627776,
    ClientWebinars = 2199023255552,
    FREE_TO_USE_19 = 4398046511104,
    ClientNews = 8796093022208,
    FREE_TO_USE_20 = 17592186044416,
    SaasFolderNameUpdate = 35_184_372_088_832,
    RessourcesContact = 70368744177664,
    CmsArticles = 140737488355328,
    Amplify = 281474976710656,
    FREE_TO_USE_03 = 562949953421312,
    FREE_TO_USE_04 = 1125899906842624,
    FREE_TO_USE_05 = 2251799813685248,
    FREE_TO_USE_11 = 4503599627370496,
    FREE_TO_USE_06 = 9007199254740992,
    FREE_TO_USE_07 = 18014398509481984,
    FREE_TO_USE_08 = 36028797018963968,
    PrivivanCatalog = 72057594037927936,
    BlogLink = 144115188075855872,
    ExpertSolutions = 288230376151711744,
    Customers_Management = CustomerManagement, Prospects_AccesLeads = CustomerTags, Prospects_LeadsIem = ProspectLeadsPrivivan, Prospects_Trials = ProspectTrialVersion, Ressources_Prescripteurs = SoftwaresUpload, TechnicalSupport_Migration = CmsArticles, NumberOrDurationVisioTraining = ClientDigitalTraining, NumberOrDurationFaceToFaceTraining = TrainingCatalog, TechnicalSupport_Accompagnement = Activation, Prescribers_CodeOfTheDay = CodeOfTheDay, TechnicalSupport_Menu = PrescriberAssistance, RessourcesContacts_AssistanceOrSupportTech = RessourcesContact, Hotline_ShowHelpCenterLink = HelpCenter, Hotline_ShowOnlineTicketRequestsLink = TicketsRequest, Accompagnement_Deal40 = MyStatistics, Accompagnement_Active = PrivivanCatalog, Trophies_ListDisplay = Challenges, Ressources_VersionsOfDemonstrationTrial = ProspectTrialVersion, OnlineBook = ExpertSolutions, ToolsAndResources_ShowMigrationToolsLink = MigrationTools, Ressources_Edrs = ClientNews, Ressources_BlogLink = BlogLink, Docebo = DoceboElearning, GroupeOrg = FREE_TO_USE_15, None = StandBy, CreateUserAlternative = ProfileNextGen, UserAlternativeProfile = ProfileNextGen, BillActions = FREE_TO_USE_16, TakeNewSubscribeOption = FREE_TO_USE_17, TerminateContractReason = FREE_TO_USE_20, AllowSalesDocDelivery = SaasFolderNameUpdate, WithDBAndTest = ActivationWizard,
    /// <summary>
    /// This is 2^59 - 1, which sets bits 0 to 58 and covers every member above, up to
    /// ExpertSolutions at 2^58. A flag added at bit 59 or higher needs this value raised too.
    /// </summary>
    All = 576460752303423487,
}
