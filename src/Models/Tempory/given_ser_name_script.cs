/*
 * A pure data model: one root class whose auto-properties point to classes nested inside it, so
 * outside code names them as given_ser_name_script.Article and so on. No method reads or checks
 * the values, and each property stays null, false or 0 until set. Text-bearing parts repeat one
 * node shape: a string XXname, a YY object of extra values, a YYYY child array and sometimes a
 * string ZZ. Every nesting level is its own class, so the types fix how deep each branch can go.
 * Several classes repeat the same members as distinct types.
 */
using System;

namespace WindowsFormsApp1.Models.Tempory
{
    /// <summary>
    /// Apart from userAgent and rawtext, every property is typed by a nested class, so each section
    /// can be null on its own. Readers must check each hop, for example article, then
    /// article.title, then article.title.content.
    /// </summary>
    public class given_ser_name_script
    {
        public string userAgent { get; set; }
        public Abstracts abstracts { get; set; }
        public Biographies biographies { get; set; }
        public Combinedcontentitems combinedContentItems { get; set; }
        public Experiments experiments { get; set; }
        public string rawtext { get; set; }
        public Authors authors { get; set; }
        public Body body { get; set; }
        public Exam exam { get; set; }
        public Article article { get; set; }
        public Specialissuearticles specialIssueArticles { get; set; }
        public Recommendations recommendations { get; set; }
        public Userrecommendations userRecommendations { get; set; }
        public Entitledrecommendations entitledRecommendations { get; set; }
        public Citingarticles citingArticles { get; set; }
        public Workspace workspace { get; set; }
        public Crossmark crossMark { get; set; }
        public Useridentity userIdentity { get; set; }
        public Refersto refersTo { get; set; }
        public Referredtoby referredToBy { get; set; }
        public Downloadissue downloadIssue { get; set; }
        public References references { get; set; }
        public Referencelinks referenceLinks { get; set; }
        public Glossary glossary { get; set; }
        public Relatedcontent relatedContent { get; set; }
        public Banner banner { get; set; }
        public Transienterror transientError { get; set; }
        public Pdfdropdown pdfDropdown { get; set; }
        public Exportcitation exportCitation { get; set; }
        public Tableofcontents tableOfContents { get; set; }
        public Enrichedcontent enrichedContent { get; set; }
        public Metrics metrics { get; set; }
        public Signout signOut { get; set; }
        public Issuenavigation issueNavigation { get; set; }
        public Tail tail { get; set; }

        /// <summary>
        /// Content holds the tree. floats, footnotes and attachments are object arrays, so any
        /// element must be cast or type-tested before use because no element type is fixed.
        /// </summary>
        public class Abstracts
        {
            public Content[] content { get; set; }
            public object[] floats { get; set; }
            public object[] footnotes { get; set; }
            public object[] attachments { get; set; }
        }

        /// <summary>
        /// Top level of the abstract tree: Content holds YYYYz children, which hold YYYY1 children.
        /// YYYY1 has no YYYY array, so this branch stops at three levels.
        /// </summary>
        public class Content
        {
            public string XXname { get; set; }
            public YY YY { get; set; }
            public YYYYz[] YYYY { get; set; }
        }

        /// <summary>
        /// Used only by Content. The underscore in _class keeps the name apart from the C# keyword
        /// class, so code matching member names by reflection sees _class.
        /// </summary>
        public class YY
        {
            public bool xmlnsce { get; set; }
            public string _class { get; set; }
            public string id { get; set; }
        }

        /// <summary>
        /// Second level of the abstract tree. Unlike Content, it also carries a ZZ string alongside
        /// its YY1 and its child array.
        /// </summary>
        public class YYYYz
        {
            public string XXname { get; set; }
            public string ZZ { get; set; }
            public YY1 YY { get; set; }
            public YYYY1[] YYYY { get; set; }
        }

        public class YY1
        {
            public string id { get; set; }
        }

        /// <summary>
        /// Leaf of the abstract tree. It keeps XXname, a YY2 and ZZ but has no child array, so
        /// anything nested below it cannot be held.
        /// </summary>
        public class YYYY1
        {
            public string XXname { get; set; }
            public YY2 YY { get; set; }
            public string ZZ { get; set; }
        }

        public class YY2
        {
            public string view { get; set; }
        }

        /// <summary>
        /// Declares no members, so an instance carries no values; only whether the root's
        /// biographies property is null can be observed. The same holds for every other empty
        /// nested class here.
        /// </summary>
        public class Biographies
        {
        }

        public class Combinedcontentitems
        {
        }

        public class Experiments
        {
        }

        /// <summary>
        /// Author names sit in the content tree, which runs four levels from Content1 down to
        /// YYYY6. Affiliations are held apart in Affiliations, and the remaining arrays are untyped
        /// object arrays.
        /// </summary>
        public class Authors
        {
            public Content1[] content { get; set; }
            public object[] floats { get; set; }
            public object[] footnotes { get; set; }
            public Affiliations affiliations { get; set; }
            public object[] attachments { get; set; }
            public Correspondences correspondences { get; set; }
            public Scopusauthorids scopusAuthorIds { get; set; }
            public Articles articles { get; set; }
        }

        /// <summary>
        /// Two fixed properties rather than a collection, so at most two affiliations fit; a third
        /// would need a new property and class.
        /// </summary>
        public class Affiliations
        {
            public AFF1 AFF1 { get; set; }
            public AFF2 AFF2 { get; set; }
        }

        /// <summary>
        /// AFF1 and AFF2, YY3 and YY4, and YYYY2 and YYYY3 have identical members but are separate
        /// types. A value of one cannot be assigned to the other without copying it field by field,
        /// and editing one class leaves its twin unchanged.
        /// </summary>
        public class AFF1
        {
            public string XXname { get; set; }
            public YY3 YY { get; set; }
            public YYYY2[] YYYY { get; set; }
        }

        public class YY3
        {
            public string id { get; set; }
        }

        public class YYYY2
        {
            public string XXname { get; set; }
            public string ZZ { get; set; }
        }

        public class AFF2
        {
            public string XXname { get; set; }
            public YY4 YY { get; set; }
            public YYYY3[] YYYY { get; set; }
        }

        public class YY4
        {
            public string id { get; set; }
        }

        public class YYYY3
        {
            public string XXname { get; set; }
            public string ZZ { get; set; }
        }

        public class Correspondences
        {
        }

        public class Scopusauthorids
        {
        }

        public class Articles
        {
        }

        /// <summary>
        /// Root of the author tree, which runs Content1, YYYY4, YYYY5, YYYY6. Its YY5 holds only a
        /// bool, while ids appear one level down in YY6.
        /// </summary>
        public class Content1
        {
            public string XXname { get; set; }
            public YY5 YY { get; set; }
            public YYYY4[] YYYY { get; set; }
        }

        public class YY5
        {
            public bool xmlnsce { get; set; }
        }

        public class YYYY4
        {
            public string XXname { get; set; }
            public YY6 YY { get; set; }
            public YYYY5[] YYYY { get; set; }
        }

        public class YY6
        {
            public string id { get; set; }
        }

        /// <summary>
        /// Third level of the author tree. Its YY7 carries a refid string, and its YYYY6 children
        /// form the leaves.
        /// </summary>
        public class YYYY5
        {
            public string XXname { get; set; }
            public string ZZ { get; set; }
            public YY7 YY { get; set; }
            public YYYY6[] YYYY { get; set; }
        }

        public class YY7
        {
            public string refid { get; set; }
        }

        /// <summary>
        /// Leaf of the author tree with no child array. Its YY8 holds a loc string beside XXname
        /// and ZZ.
        /// </summary>
        public class YYYY6
        {
            public string XXname { get; set; }
            public YY8 YY { get; set; }
            public string ZZ { get; set; }
        }

        public class YY8
        {
            public string loc { get; set; }
        }

        public class Body
        {
        }

        public class Exam
        {
        }

        /// <summary>
        /// The widest section. Almost every scalar here is a string, including page numbers, years,
        /// volume and issue, so numeric comparison or arithmetic needs parsing first. For example,
        /// comparing volfirst "10" with "9" as text puts "10" first.
        /// </summary>
        public class Article
        {
            public PublicationContent publicationcontent { get; set; }
            public string pii { get; set; }
            public Dates dates { get; set; }
            public Access access { get; set; }
            public Crawlerinformation crawlerInformation { get; set; }
            public string cid { get; set; }
            public string contentfamily { get; set; }
            public string copyrightline { get; set; }
            /// <summary>
            /// Years are held as a string array, so one article can carry several; nothing here
            /// checks the array's length.
            /// </summary>
            public string[] coverdateyears { get; set; }
            public string coverdatestart { get; set; }
            public string coverdatetext { get; set; }
            public string documentsubtype { get; set; }
            public string documenttype { get; set; }
            public string eid { get; set; }
            public string firstfp { get; set; }
            public string hubeid { get; set; }
            public string issfirst { get; set; }
            public string itemweight { get; set; }
            public string language { get; set; }
            public string lastlp { get; set; }
            /// <summary>
            /// Typed by LastAuthor, whose tree repeats the author tree's shape with its own
            /// classes.
            /// </summary>
            public LastAuthor lastauthor { get; set; }
            public string srctitle { get; set; }
            public string volfirst { get; set; }
            public string volisssuppltext { get; set; }
            public string doi { get; set; }
            public Usersettings userSettings { get; set; }
            public Accessoptions accessOptions { get; set; }
            /// <summary>
            /// Each Page has string firstpage and lastpage. A page count for pages 12 to 25 must
            /// parse both first, giving 25 - 12 + 1 = 14.
            /// </summary>
            public Page[] pages { get; set; }
            public string normalizedfirstauthinitial { get; set; }
            public string normalizedfirstauthsurname { get; set; }
            /// <summary>
            /// A non-nullable DateTime, so when unset it reads as DateTime.MinValue rather than
            /// null.
            /// </summary>
            public DateTime timestamp { get; set; }
            public string issuePii { get; set; }
            public Title title { get; set; }
            public Analyticsmetadata analyticsMetadata { get; set; }
            public string contentType { get; set; }
            public bool crossmark { get; set; }
            public string issn { get; set; }
            public string issnFormatted { get; set; }
            public bool useEnhancedReader { get; set; }
            public bool isCorpReq { get; set; }
            public Pdfdownload pdfDownload { get; set; }
            public bool indexTag { get; set; }
            public string volRange { get; set; }
            public string issRange { get; set; }
            public Userprofile userProfile { get; set; }
            public string entitlementReason { get; set; }
            public Articleentitlement articleEntitlement { get; set; }
            public string aipType { get; set; }
            public bool downloadFullIssue { get; set; }
            public OpenResearch openresearch { get; set; }
            public string titleString { get; set; }
            public bool isAbstract { get; set; }
            public bool onAbstractWhitelist { get; set; }
            public bool isContentVisible { get; set; }
            public Ajaxlinks ajaxLinks { get; set; }
        }

        /// <summary>
        /// Publication-level flags and the cover image URL. The bools here default to false when
        /// unset, which cannot be told apart from an explicit false.
        /// </summary>
        public class PublicationContent
        {
            public bool noElsevierLogo { get; set; }
            public Imprintpublisher imprintPublisher { get; set; }
            public bool isSpecialIssue { get; set; }
            public bool isSampleIssue { get; set; }
            public bool transactionsBlocked { get; set; }
            public Publicationopenaccess publicationOpenAccess { get; set; }
            public bool sourceOpenAccess { get; set; }
            public string coverImageUrl { get; set; }
        }

        public class Imprintpublisher
        {
            public string displayName { get; set; }
            public string id { get; set; }
        }

        /// <summary>
        /// Counts are int and default to 0, while openAccessStartDate stays a string, so any date
        /// logic must parse it first.
        /// </summary>
        public class Publicationopenaccess
        {
            public string oaStatus { get; set; }
            public int oaArticleCount { get; set; }
            public bool openArchiveStatus { get; set; }
            public int openArchiveArticleCount { get; set; }
            public string openAccessStartDate { get; set; }
            public bool oaAllowsAuthorPaid { get; set; }
        }

        /// <summary>
        /// Revised is an object array, so several revision entries may appear with no fixed element
        /// type; the other three are single strings.
        /// </summary>
        public class Dates
        {
            public object[] Revised { get; set; }
            public string Accepted { get; set; }
            public string Publicationdate { get; set; }
            public string Availableonline { get; set; }
        }

        public class Access
        {
        }

        public class Crawlerinformation
        {
            public bool canCrawlPDFContent { get; set; }
            public bool isCrawler { get; set; }
        }

        /// <summary>
        /// Mirrors the Content1 tree, running LastAuthor, YYYY7, YYYY8, YYYY9. YY9 to YY12 match
        /// YY5 to YY8, except that YY9 holds xmlnsdm and YY10 adds an id beside xmlnsce.
        /// </summary>
        public class LastAuthor
        {
            public string XXname { get; set; }
            public YY9 YY { get; set; }
            public YYYY7[] YYYY { get; set; }
        }

        public class YY9
        {
            public bool xmlnsdm { get; set; }
        }

        public class YYYY7
        {
            public string XXname { get; set; }
            public YY10 YY { get; set; }
            public YYYY8[] YYYY { get; set; }
        }

        public class YY10
        {
            public bool xmlnsce { get; set; }
            public string id { get; set; }
        }

        public class YYYY8
        {
            public string XXname { get; set; }
            public string ZZ { get; set; }
            public YY11 YY { get; set; }
            public YYYY9[] YYYY { get; set; }
        }

        public class YY11
        {
            public string refid { get; set; }
        }

        public class YYYY9
        {
            public string XXname { get; set; }
            public YY12 YY { get; set; }
            public string ZZ { get; set; }
        }

        public class YY12
        {
            public string loc { get; set; }
        }

        /// <summary>
        /// Five access flags, each false by default, so an unset section reads as every flag off.
        /// </summary>
        public class Usersettings
        {
            public bool forceAbstract { get; set; }
            public bool creditCardPurchaseAllowed { get; set; }
            public bool preventTransactionalAccess { get; set; }
            public bool allowRestrictedHtml { get; set; }
            public bool preventDocumentDelivery { get; set; }
        }

        /// <summary>
        /// Groups four access sections. Purchasesection.linkText, Accessheader and
        /// Checkaccesssection.message share one shape: a string key with an object array of
        /// parameters.
        /// </summary>
        public class Accessoptions
        {
            public Purchasesection purchaseSection { get; set; }
            public Accessheader accessHeader { get; set; }
            public Outwardlinkssection outwardLinksSection { get; set; }
            public Checkaccesssection checkAccessSection { get; set; }
        }

        public class Purchasesection
        {
            public string link { get; set; }
            public Linktext linkText { get; set; }
        }

        public class Linktext
        {
            public object[] parameters { get; set; }
            public string key { get; set; }
        }

        public class Accessheader
        {
            public object[] parameters { get; set; }
            public string key { get; set; }
        }

        public class Outwardlinkssection
        {
            public string linkingHubUrl { get; set; }
            public string outwardLinksRequestData { get; set; }
        }

        public class Checkaccesssection
        {
            public Message message { get; set; }
        }

        public class Message
        {
            public object[] parameters { get; set; }
            public string key { get; set; }
        }

        /// <summary>
        /// Title text is one level deep: Content2 has a ZZ string and no child array, unlike the
        /// abstract and author trees.
        /// </summary>
        public class Title
        {
            public Content2[] content { get; set; }
            public object[] floats { get; set; }
            public object[] footnotes { get; set; }
            public object[] attachments { get; set; }
        }

        public class Content2
        {
            public string XXname { get; set; }
            public YY13 YY { get; set; }
            public string ZZ { get; set; }
        }

        public class YY13
        {
            public bool xmlnsce { get; set; }
        }

        /// <summary>
        /// All four values are strings. Nothing here links them to Userprofile, which repeats
        /// accountId and accountName.
        /// </summary>
        public class Analyticsmetadata
        {
            public string accountId { get; set; }
            public string accountName { get; set; }
            public string loginStatus { get; set; }
            public string userId { get; set; }
        }

        /// <summary>
        /// isPdfFullText is the only bool; linkToPdf and fileName are kept as plain strings with
        /// nothing here building or checking them.
        /// </summary>
        public class Pdfdownload
        {
            public string linkType { get; set; }
            public string linkToPdf { get; set; }
            public bool isPdfFullText { get; set; }
            public string fileName { get; set; }
        }

        /// <summary>
        /// Identifies the viewing account and department as strings; hasMultipleOrganizations is
        /// the only bool.
        /// </summary>
        public class Userprofile
        {
            public string departmentName { get; set; }
            public string accessType { get; set; }
            public string accountId { get; set; }
            public string webUserId { get; set; }
            public string accountName { get; set; }
            public string departmentId { get; set; }
            public string userType { get; set; }
            public bool hasMultipleOrganizations { get; set; }
        }

        public class Articleentitlement
        {
            public bool entitled { get; set; }
        }

        public class OpenResearch
        {
        }

        public class Ajaxlinks
        {
            public bool citingArticles { get; set; }
            public bool referredToBy { get; set; }
            public bool toc { get; set; }
            public bool recommendations { get; set; }
        }

        public class Page
        {
            public string lastpage { get; set; }
            public string firstpage { get; set; }
        }

        public class Specialissuearticles
        {
        }

        public class Recommendations
        {
        }

        public class Userrecommendations
        {
        }

        /// <summary>
        /// Same members as Downloadissue (isOpen plus untyped articles and selected arrays) but a
        /// distinct type.
        /// </summary>
        public class Entitledrecommendations
        {
            public bool isOpen { get; set; }
            public object[] articles { get; set; }
            public object[] selected { get; set; }
        }

        public class Citingarticles
        {
        }

        /// <summary>
        /// Workspace, Crossmark, Transienterror, Exportcitation, Metrics and Signout each hold only
        /// an isOpen bool, yet they are separate types.
        /// </summary>
        public class Workspace
        {
            public bool isOpen { get; set; }
        }

        public class Crossmark
        {
            public bool isOpen { get; set; }
        }

        public class Useridentity
        {
        }

        public class Refersto
        {
        }

        public class Referredtoby
        {
        }

        public class Downloadissue
        {
            public bool isOpen { get; set; }
            public object[] articles { get; set; }
            public object[] selected { get; set; }
        }

        public class References
        {
        }

        /// <summary>
        /// _internal carries an underscore because internal is a C# keyword. Both members are typed
        /// by empty classes.
        /// </summary>
        public class Referencelinks
        {
            public Internal _internal { get; set; }
            public External external { get; set; }
        }

        public class Internal
        {
        }

        public class External
        {
        }

        public class Glossary
        {
        }

        /// <summary>
        /// The four bool arrays share names with the root properties citingArticles,
        /// recommendations, userRecommendations and specialIssueArticles. Those root properties are
        /// class-typed, so the two sets are separate members.
        /// </summary>
        public class Relatedcontent
        {
            public bool isModal { get; set; }
            public bool isOpenSpecialIssueArticles { get; set; }
            public bool isOpenRecommendations { get; set; }
            public bool isOpenCitingArticles { get; set; }
            public bool[] citingArticles { get; set; }
            public bool[] recommendations { get; set; }
            public bool[] userRecommendations { get; set; }
            public bool[] specialIssueArticles { get; set; }
        }

        public class Banner
        {
            public bool expanded { get; set; }
        }

        public class Transienterror
        {
            public bool isOpen { get; set; }
        }

        public class Pdfdropdown
        {
        }

        public class Exportcitation
        {
            public bool isOpen { get; set; }
        }

        public class Tableofcontents
        {
            public bool showEntitledTocLinks { get; set; }
        }

        /// <summary>
        /// tableOfContents here is a bool, unlike the root's tableOfContents, which is a
        /// Tableofcontents object.
        /// </summary>
        public class Enrichedcontent
        {
            public bool tableOfContents { get; set; }
            public Researchdata researchData { get; set; }
            public Geospatialdata geospatialData { get; set; }
            public Interactivecaseinsights interactiveCaseInsights { get; set; }
            public Virtualmicroscope virtualMicroscope { get; set; }
        }

        /// <summary>
        /// hasResearchData is the only value carried; the four linked sections are empty classes.
        /// </summary>
        public class Researchdata
        {
            public bool hasResearchData { get; set; }
            public Dataprofile dataProfile { get; set; }
            public Opendata openData { get; set; }
            public Mendeleydata mendeleyData { get; set; }
            public Databaselinking databaseLinking { get; set; }
        }

        public class Dataprofile
        {
        }

        public class Opendata
        {
        }

        public class Mendeleydata
        {
        }

        public class Databaselinking
        {
        }

        public class Geospatialdata
        {
            public object[] attachments { get; set; }
        }

        public class Interactivecaseinsights
        {
        }

        public class Virtualmicroscope
        {
        }

        public class Metrics
        {
            public bool isOpen { get; set; }
        }

        public class Signout
        {
            public bool isOpen { get; set; }
        }

        /// <summary>
        /// previous and next are empty classes, so an instance shows only whether each is present,
        /// not where it leads.
        /// </summary>
        public class Issuenavigation
        {
            public Previous previous { get; set; }
            public Next next { get; set; }
        }

        public class Previous
        {
        }

        public class Next
        {
        }

        public class Tail
        {
        }

    }
}
