/*
 * Builds the outbound web addresses that the views open: product, store, support, documentation,
 * survey and third-party pages. Most addresses are put together from the host and path constants
 * below. LinkToEltador, LinkToSupport and LinkToDocs pass a base address to BuildLink, which adds
 * a fixed utm_source and a utm_medium taken from one of the private Medium values. Store and trial
 * links go through TrackingCampaignLink instead, which also encodes the product, the HostCad
 * value, a Campaign and the running OS. Members taking a HostCad pick a per-host documentation
 * page in a switch expression and throw ArgumentOutOfRangeException for any value without an arm.
 */
namespace Eltador.Views;

using System;
using System.Runtime.InteropServices;
using Eltador.Cad;
using Eltador.License.Services;

public static class ExternalLinks
{
    /// <summary>
    /// Base host shared by every subdomain link, composed as "{subdomain}.{Domain}". Eula,
    /// PrivacyPolicy, LinkToEltador's "/eltador" segment and the third-party links spell their text
    /// out directly instead, so changing these constants does not alter them.
    /// </summary>
    private const string Domain = "vendor.example";

    /// <summary>
    /// Subdomain labels. Each link prefixes one of these to Domain with a dot, and the https scheme
    /// is added at each use site.
    /// </summary>
    private const string SubdomainWww = "www";
    private const string SubdomainAcademy = "academy";
    private const string SubdomainCloud = "cloud";
    private const string SubdomainDocumentation = "documentation";
    private const string SubdomainFeedback = "feedback";
    private const string SubdomainMy = "my";
    private const string SubdomainSupport = "support";
    private const string SubdomainTry = "try";

    /// <summary>
    /// Single path segments with no slashes. Call sites add the '/' separators, so these values
    /// must not include one.
    /// </summary>
    private const string PathEltador = "eltador";
    private const string PathDownload = "download";
    private const string PathImpact = "impact";
    private const string PathEltadorImpact = "eltador-impact";
    private const string PathCollaboration = "collaboration";
    private const string PathClientApp = "client-app";

    /// <summary>
    /// Documentation paths take the form "/{PathSpace}/{space key}/{page id}/{page title}". The
    /// keys below pick the space for each host and for the licensing and cloud topics.
    /// </summary>
    private const string PathSpace = "space";
    private const string PathArchicad = "EArchiCAD";
    private const string PathRevit = "EREVIT";
    private const string PathRhino = "ERHINO";
    private const string PathSketchup = "ESKETCHUP";
    private const string PathVectorworks = "EVECTORWORKS";
    private const string PathLicensing = "LIC5";
    private const string PathCosmos = "COSMOS";

    /// <summary>
    /// Page titles already use '+' in place of spaces, because nothing in this class escapes text
    /// before putting it into a URL.
    /// </summary>
    private const string PathFirstSteps = "First+Steps";
    private const string PathSystemRequirements = "System+Requirements";
    private const string PathSkyboxAsBackground = "Skybox+as+Background";
    private const string PathEltadorErrorOnWindows = "Eltador+Error+on+Windows";
    private const string PathPerformanceAndMemoryConsiderations = "Performance+and+Memory+Considerations";
    private const string PathRenderingQualityInEltador = "Rendering+Quality+in+Eltador";
    private const string PathUnderstandingOutputs = "Understanding+Outputs";
    private const string PathChaosTelemetry = "Chaos+Telemetry";
    private const string PathRecommendedGraphicsDrivers = "Recommended+Graphics+Drivers";
    private const string PathLightManagementBrowser = "Light+Management+Browser";
    private const string PathInstallerProgramOptions = "Installer+Program+Options";
    private const string PathEnableEltador = "Enable+Eltador";

    /// <summary>
    /// Includes its own '#'. TrackingCampaignLink appends it after the query string, so it is the
    /// last part of the URL.
    /// </summary>
    private const string FragmentPricing = "#pricing";

    public static string Eula => "https://www.vendor.example/eula";

    public static string PrivacyPolicy => "https://www.vendor.example/privacy";

    /// <summary>
    /// Text for display only, with no scheme, no "www" and no tracking. It is not the address that
    /// Website opens.
    /// </summary>
    public static string WebsiteDisplayName => $"{Domain}/{PathEltador}";
    /// <summary>
    /// An empty path gives the product home page followed directly by
    /// "?utm_source=product&amp;utm_medium=about". It is rebuilt on each read.
    /// </summary>
    public static string Website => LinkToEltador(path: "", medium: Medium.About);

    /// <summary>
    /// Unlike Website, this value is computed once at type initialisation and then cached. Its
    /// value cannot change between reads, because LinkToEltador does not depend on the OS or on
    /// any input.
    /// </summary>
    public static string DownloadArea { get; } = LinkToEltador(path: $"/{PathDownload}", medium: Medium.About);

    /// <summary>
    /// Uses the bare Domain with no subdomain and carries no tracking parameters.
    /// </summary>
    public static string IdeasPortal => $"https://{Domain}/ideas/{PathEltador}";

    /// <summary>
    /// A second host, separate from Domain. Because these are constants, declaring them mid-class
    /// does not affect initialisation order.
    /// </summary>
    private const string DomainEltador3d = "community.example";
    private const string SubdomainForum = "forum";

    public static string EltadorForum => $"https://{SubdomainForum}.{DomainEltador3d}";

    /// <summary>
    /// Appended to EltadorForum, so the path includes its own query text. No utm parameters are
    /// added.
    /// </summary>
    public static string EltadorForumFaq => $"{EltadorForum}/index.php?board/19-news-faq/";

    /// <summary>
    /// Academy links are complete literals that bypass BuildLink, so they carry no utm parameters.
    /// The second already holds its own "?page=1" query.
    /// </summary>
    public static string AcademyEltador => $"https://{SubdomainAcademy}.{Domain}/pages/eltador-catalogue";
    public static string AcademyImpactEssentials => $"https://{SubdomainAcademy}.{Domain}/learn/course/eltador-impact-essentials/introduction/what-youll-learn-in-this-course?page=1";

    public static string CloudCollaboration => $"https://{SubdomainCloud}.{Domain}/{PathCollaboration}";
    /// <summary>
    /// Declared as a field with an initialiser rather than an expression-bodied property. The
    /// string is therefore built once during type initialisation, not on each read like
    /// CloudCollaboration.
    /// </summary>
    public static string CloudClientApp = $"https://{SubdomainCloud}.{Domain}/{PathClientApp}";

    // Medium == utm_medium
    private sealed class Medium
    {
        /// <summary>
        /// The constructor is private, so these eight instances are the only Medium values. Each
        /// one supplies the utm_medium text through Value.
        /// </summary>
        public static readonly Medium Help = new(value: "help");
        public static readonly Medium Skybox = new(value: "skybox");
        public static readonly Medium About = new(value: "about");
        public static readonly Medium StoreToolbar = new(value: "storetoolbar");
        public static readonly Medium Trial = new(value: "trial");
        public static readonly Medium AccountSettings = new(value: "account-settings");
        public static readonly Medium LicensingOverlay = new(value: "licensing-overlay");
        public static readonly Medium Feedback = new(value: "feedback");

        public string Value { get; }

        private Medium(string value)
        {
            Value = value;
        }
    }

    // Campaign == utm_campaign
    private sealed class Campaign
    {
        /// <summary>
        /// As with Medium, the private constructor limits Campaign to these two instances, and
        /// Value becomes utm_campaign.
        /// </summary>
        public static readonly Campaign VisitStore = new(value: "visit-store-from-product");
        public static readonly Campaign StartTrial = new(value: "start-trial-from-product");

        public string Value { get; }

        private Campaign(string value)
        {
            Value = value;
        }
    }

    /// <summary>
    /// The four store links share the URL, VisitStore campaign and pricing fragment and differ only
    /// in medium. For ProductId.Eltador and HostCad.Revit, the result ends with
    /// "?utm_source=eltador-revit&amp;utm_medium=storetoolbar&amp;utm_campaign=visit-store-from-product&amp;utm_content=win#pricing"
    /// on a non-macOS machine.
    /// </summary>
    public static string EltadorStoreToolbar(HostCad hostCad) => TrackingCampaignLink(url: $"https://{SubdomainWww}.{Domain}/{PathEltador}", productId: ProductId.Eltador, hostCad, medium: Medium.StoreToolbar, campaign: Campaign.VisitStore, fragment: FragmentPricing);
    public static string EltadorStoreAbout(HostCad hostCad) => TrackingCampaignLink(url: $"https://{SubdomainWww}.{Domain}/{PathEltador}", productId: ProductId.Eltador, hostCad, medium: Medium.About, campaign: Campaign.VisitStore, fragment: FragmentPricing);
    public static string EltadorStoreTrial(HostCad hostCad) => TrackingCampaignLink(url: $"https://{SubdomainWww}.{Domain}/{PathEltador}", productId: ProductId.Eltador, hostCad, medium: Medium.Trial, campaign: Campaign.VisitStore, fragment: FragmentPricing);

    public static string EltadorStoreLicensingOverlay(HostCad hostCad) => TrackingCampaignLink(url: $"https://{SubdomainWww}.{Domain}/{PathEltador}", productId: ProductId.Eltador, hostCad, medium: Medium.LicensingOverlay, campaign: Campaign.VisitStore, fragment: FragmentPricing);

    /// <summary>
    /// Uses the trial subdomain and the StartTrial campaign. It passes no fragment, so
    /// TrackingCampaignLink appends nothing after utm_content. Because the product is Impact,
    /// utm_source starts with "impact-".
    /// </summary>
    public static string ImpactRequestTrial(HostCad hostCad) => TrackingCampaignLink(url: $"https://{SubdomainTry}.{Domain}/{PathEltadorImpact}", productId: ProductId.Impact, hostCad, medium: Medium.LicensingOverlay, campaign: Campaign.StartTrial);
    /// <summary>
    /// Points below the product path at "/eltador/impact" and keeps the pricing fragment, unlike
    /// the trial link above.
    /// </summary>
    public static string ImpactPurchaseLicense(HostCad hostCad) => TrackingCampaignLink(url: $"https://{SubdomainWww}.{Domain}/{PathEltador}/{PathImpact}", productId: ProductId.Impact, hostCad, medium: Medium.LicensingOverlay, campaign: Campaign.VisitStore, fragment: FragmentPricing);


    /// <summary>
    /// Account pages are plain literals with no tracking parameters.
    /// </summary>
    public static string MyChaosAccount => $"https://{SubdomainMy}.{Domain}";
    public static string MyChaosLicensesEltador => $"https://{SubdomainMy}.{Domain}/licenses/family/{PathEltador}";

    /// <summary>
    /// An empty path yields the help-center root with medium "help".
    /// </summary>
    public static string SupportHome => LinkToSupport(path: "", medium: Medium.Help);

    /// <summary>
    /// This link and LicensingOverlayContactSupport open the same "/requests/new" page. Only
    /// utm_medium differs, "feedback" versus "licensing-overlay".
    /// </summary>
    public static string FeedbackHelpCenter => LinkToSupport(path: "/requests/new", medium: Medium.Feedback);

    public static string LicensingOverlayContactSupport => LinkToSupport(path: "/requests/new", medium: Medium.LicensingOverlay);
    /// <summary>
    /// Article paths are fixed slugs under the help center. Both carry the licensing-overlay
    /// medium.
    /// </summary>
    public static string LicensingOverlayLicenseError1006 => LinkToSupport(path: "/articles/30095470978065-License-Error-1006", medium: Medium.LicensingOverlay);
    public static string LicensingOverlayLicenseError1007 => LinkToSupport(path: "/articles/30095537205137-License-Error-1007", medium: Medium.LicensingOverlay);

    public static string AccountSettingsHelpCenter => LinkToSupport(path: "/sections/27152320623889-Eltador", medium: Medium.AccountSettings);

    /// <summary>
    /// Survey addresses are fixed literals with no utm parameters. The trailing tokens are used as
    /// given.
    /// </summary>
    public static string SoloCustomerSatisfactionSurvey => $"https://{SubdomainFeedback}.{Domain}/s/{PathEltador}-survey/tt-9VX2r";
    public static string PremiumCustomerSatisfactionSurvey => $"https://{SubdomainFeedback}.{Domain}/s/{PathEltador}-experience-survey/tt-l5Fx6";

    /// <summary>
    /// Both wrappers open the same host-specific documentation space root through
    /// DocsCategoryEltador. They differ only in medium.
    /// </summary>
    public static string DocsCategoryEltadorHelp(HostCad hostCad) => DocsCategoryEltador(hostCad: hostCad, medium: Medium.Help);
    public static string DocsCategoryEltadorFeedback(HostCad hostCad) => DocsCategoryEltador(hostCad: hostCad, medium: Medium.Feedback);

    /// <summary>
    /// Each host maps to its own space key and page id, because the ids differ per host. For
    /// HostCad.Rhino the result is the documentation base plus
    /// "/space/ERHINO/{id}/First+Steps?utm_source=product&amp;utm_medium=help". A new HostCad
    /// member needs an arm here and in every sibling method below, or those calls throw.
    /// </summary>
    public static string DocsFirstSteps(HostCad hostCad) => hostCad switch
    {
        HostCad.Archicad => LinkToDocs(path: $"/{PathSpace}/{PathArchicad}/127041772/{PathFirstSteps}", medium: Medium.Help),
        HostCad.Revit => LinkToDocs(path: $"/{PathSpace}/{PathRevit}/128352624/{PathFirstSteps}", medium: Medium.Help),
        HostCad.Rhino => LinkToDocs(path: $"/{PathSpace}/{PathRhino}/127898843/{PathFirstSteps}", medium: Medium.Help),
        HostCad.Sketchup => LinkToDocs(path: $"/{PathSpace}/{PathSketchup}/127736748/{PathFirstSteps}", medium: Medium.Help),
        HostCad.Vectorworks => LinkToDocs(path: $"/{PathSpace}/{PathVectorworks}/126625350/{PathFirstSteps}", medium: Medium.Help),
        _ => throw new ArgumentOutOfRangeException(nameof(hostCad))
    };

    /// <summary>
    /// Same per-host layout as DocsFirstSteps, with different page ids and the System Requirements
    /// title.
    /// </summary>
    public static string DocsSystemRequirements(HostCad hostCad) => hostCad switch
    {
        HostCad.Archicad => LinkToDocs(path: $"/{PathSpace}/{PathArchicad}/126943592/{PathSystemRequirements}", medium: Medium.Help),
        HostCad.Revit => LinkToDocs(path: $"/{PathSpace}/{PathRevit}/128031674/{PathSystemRequirements}", medium: Medium.Help),
        HostCad.Rhino => LinkToDocs(path: $"/{PathSpace}/{PathRhino}/128061405/{PathSystemRequirements}", medium: Medium.Help),
        HostCad.Sketchup => LinkToDocs(path: $"/{PathSpace}/{PathSketchup}/127670780/{PathSystemRequirements}", medium: Medium.Help),
        HostCad.Vectorworks => LinkToDocs(path: $"/{PathSpace}/{PathVectorworks}/126592956/{PathSystemRequirements}", medium: Medium.Help),
        _ => throw new ArgumentOutOfRangeException(nameof(hostCad))
    };

    /// <summary>
    /// The only documentation link that uses the Skybox medium instead of Help.
    /// </summary>
    public static string DocsSkyboxAsBackground(HostCad hostCad) => hostCad switch
    {
        HostCad.Archicad => LinkToDocs(path: $"/{PathSpace}/{PathArchicad}/126812522/{PathSkyboxAsBackground}", medium: Medium.Skybox),
        HostCad.Revit => LinkToDocs(path: $"/{PathSpace}/{PathRevit}/127737599/{PathSkyboxAsBackground}", medium: Medium.Skybox),
        HostCad.Rhino => LinkToDocs(path: $"/{PathSpace}/{PathRhino}/128030347/{PathSkyboxAsBackground}", medium: Medium.Skybox),
        HostCad.Sketchup => LinkToDocs(path: $"/{PathSpace}/{PathSketchup}/128064057/{PathSkyboxAsBackground}", medium: Medium.Skybox),
        HostCad.Vectorworks => LinkToDocs(path: $"/{PathSpace}/{PathVectorworks}/126077490/{PathSkyboxAsBackground}", medium: Medium.Skybox),
        _ => throw new ArgumentOutOfRangeException(nameof(hostCad))
    };

    /// <summary>
    /// Per-host page ids for the Windows error page. It is selected by host, not by the running OS.
    /// </summary>
    public static string DocsEltadorErrorOnWindows(HostCad hostCad) => hostCad switch
    {
        HostCad.Archicad => LinkToDocs(path: $"/{PathSpace}/{PathArchicad}/126976170/{PathEltadorErrorOnWindows}", medium: Medium.Help),
        HostCad.Revit => LinkToDocs(path: $"/{PathSpace}/{PathRevit}/128064366/{PathEltadorErrorOnWindows}", medium: Medium.Help),
        HostCad.Rhino => LinkToDocs(path: $"/{PathSpace}/{PathRhino}/128029905/{PathEltadorErrorOnWindows}", medium: Medium.Help),
        HostCad.Sketchup => LinkToDocs(path: $"/{PathSpace}/{PathSketchup}/128031401/{PathEltadorErrorOnWindows}", medium: Medium.Help),
        HostCad.Vectorworks => LinkToDocs(path: $"/{PathSpace}/{PathVectorworks}/126113084/{PathEltadorErrorOnWindows}", medium: Medium.Help),
        _ => throw new ArgumentOutOfRangeException(nameof(hostCad))
    };

    /// <summary>
    /// Per-host page ids for the performance and memory page, with medium Help.
    /// </summary>
    public static string DocsPerformanceAndMemoryConsiderations(HostCad hostCad) => hostCad switch
    {
        HostCad.Archicad => LinkToDocs(path: $"/{PathSpace}/{PathArchicad}/126976344/{PathPerformanceAndMemoryConsiderations}", medium: Medium.Help),
        HostCad.Revit => LinkToDocs(path: $"/{PathSpace}/{PathRevit}/128064400/{PathPerformanceAndMemoryConsiderations}", medium: Medium.Help),
        HostCad.Rhino => LinkToDocs(path: $"/{PathSpace}/{PathRhino}/127669986/{PathPerformanceAndMemoryConsiderations}", medium: Medium.Help),
        HostCad.Sketchup => LinkToDocs(path: $"/{PathSpace}/{PathSketchup}/127964838/{PathPerformanceAndMemoryConsiderations}", medium: Medium.Help),
        HostCad.Vectorworks => LinkToDocs(path: $"/{PathSpace}/{PathVectorworks}/126625596/{PathPerformanceAndMemoryConsiderations}", medium: Medium.Help),
        _ => throw new ArgumentOutOfRangeException(nameof(hostCad))
    };

    /// <summary>
    /// Per-host page ids for the rendering-quality page. The id for each host is independent of the
    /// others.
    /// </summary>
    public static string DocsRenderingQualityInEltador(HostCad hostCad) => hostCad switch
    {
        HostCad.Archicad => LinkToDocs(path: $"/{PathSpace}/{PathArchicad}/126910824/{PathRenderingQualityInEltador}", medium: Medium.Help),
        HostCad.Revit => LinkToDocs(path: $"/{PathSpace}/{PathRevit}/128032137/{PathRenderingQualityInEltador}", medium: Medium.Help),
        HostCad.Rhino => LinkToDocs(path: $"/{PathSpace}/{PathRhino}/127963018/{PathRenderingQualityInEltador}", medium: Medium.Help),
        HostCad.Sketchup => LinkToDocs(path: $"/{PathSpace}/{PathSketchup}/128031543/{PathRenderingQualityInEltador}", medium: Medium.Help),
        HostCad.Vectorworks => LinkToDocs(path: $"/{PathSpace}/{PathVectorworks}/126530178/{PathRenderingQualityInEltador}", medium: Medium.Help),
        _ => throw new ArgumentOutOfRangeException(nameof(hostCad))
    };

    /// <summary>
    /// Per-host page ids for the outputs page. Unmapped hosts throw, as in the sibling methods.
    /// </summary>
    public static string DocsUnderstandingOutputs(HostCad hostCad) => hostCad switch
    {
        HostCad.Archicad => LinkToDocs(path: $"/{PathSpace}/{PathArchicad}/127074644/{PathUnderstandingOutputs}", medium: Medium.Help),
        HostCad.Revit => LinkToDocs(path: $"/{PathSpace}/{PathRevit}/128352749/{PathUnderstandingOutputs}", medium: Medium.Help),
        HostCad.Rhino => LinkToDocs(path: $"/{PathSpace}/{PathRhino}/127832859/{PathUnderstandingOutputs}", medium: Medium.Help),
        HostCad.Sketchup => LinkToDocs(path: $"/{PathSpace}/{PathSketchup}/127737050/{PathUnderstandingOutputs}", medium: Medium.Help),
        HostCad.Vectorworks => LinkToDocs(path: $"/{PathSpace}/{PathVectorworks}/125786009/{PathUnderstandingOutputs}", medium: Medium.Help),
        _ => throw new ArgumentOutOfRangeException(nameof(hostCad))
    };

    /// <summary>
    /// Per-host page ids for the telemetry page, with medium Help.
    /// </summary>
    public static string DocsChaosTelemetry(HostCad hostCad) => hostCad switch
    {
        HostCad.Archicad => LinkToDocs(path: $"/{PathSpace}/{PathArchicad}/126845288/{PathChaosTelemetry}", medium: Medium.Help),
        HostCad.Revit => LinkToDocs(path: $"/{PathSpace}/{PathRevit}/127770133/{PathChaosTelemetry}", medium: Medium.Help),
        HostCad.Rhino => LinkToDocs(path: $"/{PathSpace}/{PathRhino}/128030424/{PathChaosTelemetry}", medium: Medium.Help),
        HostCad.Sketchup => LinkToDocs(path: $"/{PathSpace}/{PathSketchup}/128319738/{PathChaosTelemetry}", medium: Medium.Help),
        HostCad.Vectorworks => LinkToDocs(path: $"/{PathSpace}/{PathVectorworks}/125752496/{PathChaosTelemetry}", medium: Medium.Help),
        _ => throw new ArgumentOutOfRangeException(nameof(hostCad))
    };

    /// <summary>
    /// Per-host page ids for the graphics-driver page, with medium Help.
    /// </summary>
    public static string DocsRecommendedGraphicsDrivers(HostCad hostCad) => hostCad switch
    {
        HostCad.Archicad => LinkToDocs(path: $"/{PathSpace}/{PathArchicad}/127107430/{PathRecommendedGraphicsDrivers}", medium: Medium.Help),
        HostCad.Revit => LinkToDocs(path: $"/{PathSpace}/{PathRevit}/127737509/{PathRecommendedGraphicsDrivers}", medium: Medium.Help),
        HostCad.Rhino => LinkToDocs(path: $"/{PathSpace}/{PathRhino}/127899002/{PathRecommendedGraphicsDrivers}", medium: Medium.Help),
        HostCad.Sketchup => LinkToDocs(path: $"/{PathSpace}/{PathSketchup}/127671308/{PathRecommendedGraphicsDrivers}", medium: Medium.Help),
        HostCad.Vectorworks => LinkToDocs(path: $"/{PathSpace}/{PathVectorworks}/125752675/{PathRecommendedGraphicsDrivers}", medium: Medium.Help),
        _ => throw new ArgumentOutOfRangeException(nameof(hostCad))
    };

    /// <summary>
    /// Per-host page ids for the light-management page, with medium Help.
    /// </summary>
    public static string DocsLightManagementBrowser(HostCad hostCad) => hostCad switch
    {
        HostCad.Archicad => LinkToDocs(path: $"/{PathSpace}/{PathArchicad}/287768594/{PathLightManagementBrowser}", medium: Medium.Help),
        HostCad.Revit => LinkToDocs(path: $"/{PathSpace}/{PathRevit}/287440901/{PathLightManagementBrowser}", medium: Medium.Help),
        HostCad.Rhino => LinkToDocs(path: $"/{PathSpace}/{PathRhino}/288423937/{PathLightManagementBrowser}", medium: Medium.Help),
        HostCad.Sketchup => LinkToDocs(path: $"/{PathSpace}/{PathSketchup}/286588938/{PathLightManagementBrowser}", medium: Medium.Help),
        HostCad.Vectorworks => LinkToDocs(path: $"/{PathSpace}/{PathVectorworks}/286851088/{PathLightManagementBrowser}", medium: Medium.Help),
        _ => throw new ArgumentOutOfRangeException(nameof(hostCad))
    };

    /// <summary>
    /// Per-host page ids for the installer-options page, with medium Help.
    /// </summary>
    public static string DocsInstallerProgramOptions(HostCad hostCad) => hostCad switch
    {
        HostCad.Archicad => LinkToDocs(path: $"/{PathSpace}/{PathArchicad}/127140505/{PathInstallerProgramOptions}", medium: Medium.Help),
        HostCad.Revit => LinkToDocs(path: $"/{PathSpace}/{PathRevit}/128287817/{PathInstallerProgramOptions}", medium: Medium.Help),
        HostCad.Rhino => LinkToDocs(path: $"/{PathSpace}/{PathRhino}/127962928/{PathInstallerProgramOptions}", medium: Medium.Help),
        HostCad.Sketchup => LinkToDocs(path: $"/{PathSpace}/{PathSketchup}/127834012/{PathInstallerProgramOptions}", medium: Medium.Help),
        HostCad.Vectorworks => LinkToDocs(path: $"/{PathSpace}/{PathVectorworks}/126113145/{PathInstallerProgramOptions}", medium: Medium.Help),
        _ => throw new ArgumentOutOfRangeException(nameof(hostCad))
    };

    /// <summary>
    /// Takes no HostCad and always resolves to the page in the PathSketchup space.
    /// </summary>
    public static string DocsEnableEltador => LinkToDocs(path: $"/{PathSpace}/{PathSketchup}/128063879/{PathEnableEltador}", medium: Medium.Help);

    /// <summary>
    /// Lives in the licensing space rather than a host space and is tagged with the AccountSettings
    /// medium. The page title is written inline instead of through a constant.
    /// </summary>
    public static string DocsChaosLicensing => LinkToDocs(path: $"/{PathSpace}/{PathLicensing}/124625283/Chaos+Licensing+Home", medium: Medium.AccountSettings);
    /// <summary>
    /// Uses the PathCosmos space with an inline "Troubleshooting" title and medium Help.
    /// </summary>
    public static string DocsCosmosTroubleshooting => LinkToDocs(path: $"/{PathSpace}/{PathCosmos}/124757300/Troubleshooting", medium: Medium.Help);

    /// <summary>
    /// Third-party addresses are returned verbatim with no utm parameters. The verbatim @ prefix on
    /// OpenStreetmapCopyright has no effect, since the literal contains no backslashes.
    /// </summary>
    public static string TrialSurvey => "https://www.surveymonkey.com/r/BM6QCMY";

    public static string IESHome => "https://www.iesve.com/";

    public static string OpenStreetmapCopyright => @"https://www.openstreetmap.org/copyright";

    /// <summary>
    /// The base already ends in "/eltador" with no trailing slash, so paths passed in start with
    /// '/'. An empty path gives the product home page.
    /// </summary>
    private static string LinkToEltador(string path, Medium medium) => BuildLink($"https://{SubdomainWww}.{Domain}/eltador", path, medium);
    /// <summary>
    /// The base ends in a fixed "/hc/en-us" segment with no trailing slash. Every support link
    /// therefore uses that segment, and paths must begin with '/'.
    /// </summary>
    private static string LinkToSupport(string path, Medium medium) => BuildLink($"https://{SubdomainSupport}.{Domain}/hc/en-us", path, medium);

    /// <summary>
    /// Returns the root of the host's documentation space, with no page id or title. Unmapped
    /// HostCad values throw ArgumentOutOfRangeException.
    /// </summary>
    private static string DocsCategoryEltador(HostCad hostCad, Medium medium) => hostCad switch
    {
        HostCad.Revit => LinkToDocs($"/{PathSpace}/{PathRevit}", medium),
        HostCad.Sketchup => LinkToDocs($"/{PathSpace}/{PathSketchup}", medium),
        HostCad.Rhino => LinkToDocs($"/{PathSpace}/{PathRhino}", medium),
        HostCad.Vectorworks => LinkToDocs($"/{PathSpace}/{PathVectorworks}", medium),
        HostCad.Archicad => LinkToDocs($"/{PathSpace}/{PathArchicad}", medium),
        _ => throw new ArgumentOutOfRangeException(nameof(hostCad))
    };

    /// <summary>
    /// Evaluated on every read. Any platform other than macOS, Linux included, reports "win". Only
    /// TrackingCampaignLink uses it, as utm_content.
    /// </summary>
    private static string OS => RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? "mac" : "win";
    /// <summary>
    /// The documentation base has no trailing slash, so every path passed here starts with '/'. An
    /// empty path would give the bare host followed by the query.
    /// </summary>
    private static string LinkToDocs(string path, Medium medium) => BuildLink($"https://{SubdomainDocumentation}.{Domain}", path, medium);

    /// <summary>
    /// Adds path and query by plain concatenation, with no escaping and no check for an existing
    /// '?'. A path that already carries a query would get a second '?'. For example, path
    /// "/requests/new" with Medium.Feedback gives the support base plus
    /// "/requests/new?utm_source=product&amp;utm_medium=feedback".
    /// </summary>
    private static string BuildLink(string baseUrl, string path, Medium medium)
    {
        return $"{baseUrl}{path}?utm_source=product&utm_medium={medium.Value}";
    }

    /// <summary>
    /// Unlike BuildLink, utm_source encodes product and host, and the OS goes into utm_content. The
    /// url must not already hold a query.
    /// </summary>
    private static string TrackingCampaignLink(string url, ProductId productId, HostCad hostCad, Medium medium, Campaign campaign, string? fragment = null)
    {
        // HostCad.ToString() is lower-cased, so HostCad.Sketchup with ProductId.Eltador gives
        // "eltador-sketchup". Any HostCad value is accepted here, unlike the documentation
        // switches, but an unknown ProductId throws in ToProductString. A null fragment adds
        // nothing, so without a fragment the URL ends with the OS token.
        return $"{url}?utm_source={productId.ToProductString()}-{hostCad.ToString().ToLowerInvariant()}&utm_medium={medium.Value}&utm_campaign={campaign.Value}&utm_content={OS}{fragment ?? string.Empty}";
    }

    /// <summary>
    /// Maps a product to the lower-case token used in utm_source. It reuses the path constants, so
    /// renaming PathEltador or PathImpact also changes the tracked source. Any other ProductId
    /// throws.
    /// </summary>
    private static string ToProductString(this ProductId productId) => productId switch
    {
        ProductId.Eltador => PathEltador,
        ProductId.Impact => PathImpact,
        _ => throw new ArgumentOutOfRangeException(nameof(productId))
    };
}
