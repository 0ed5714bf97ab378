// Stand-in for the patient-portal server's store and plumbing: accounts, invites, sessions, NHS login
// identities and the care records' content (004/006 models), loaded from seed.json and changed as the
// app writes; plus the JSON settings, the per-request Call and the Routes helper that checks the cookie.
using System.Globalization;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Http.Features;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using Priderel.PatientPortal.ServiceModels.Appointments;
using Priderel.PatientPortal.ServiceModels.BabiesTimeline;
using Priderel.PatientPortal.ServiceModels.ClinicalUserInformation;
using Priderel.PatientPortal.ServiceModels.Diary;
using Priderel.PatientPortal.ServiceModels.GenericContent;
using Priderel.PatientPortal.ServiceModels.HealthRecording;
using Priderel.PatientPortal.ServiceModels.IdentityProviders;
using Priderel.PatientPortal.ServiceModels.IdentityProviders.Account;
using Priderel.PatientPortal.ServiceModels.Image;
using Priderel.PatientPortal.ServiceModels.Leaflets;
using Priderel.PatientPortal.ServiceModels.Log;
using Priderel.PatientPortal.ServiceModels.Membership;
using Priderel.PatientPortal.ServiceModels.MotherRegistrationDetailsDataItemGroup;
using Priderel.PatientPortal.ServiceModels.Preferences.MaternityNotes;
using Priderel.PatientPortal.ServiceModels.PregnancyPlanner;
using Priderel.PatientPortal.ServiceModels.PushNotifications;
using Priderel.PatientPortal.ServiceModels.Questionnaire;
using Priderel.PatientPortal.ServiceModels.Reports;
using Priderel.PatientPortal.ServiceModels.SupportConversation;
using Priderel.PatientPortal.ServiceModels.Timeline;
using ReferenceLibraryXPlatform;
using HospitalContactsModel = Priderel.PatientPortal.ServiceModels.HospitalContacts.HospitalContacts;

namespace PortalServer;

public class Account
{
    public User Profile;
    public string? Password;
    public List<Grant> Grants = [];
    public bool ShowPrivacyNoticePrompt;
    [JsonIgnore] public string? Code;
    [JsonIgnore] public Guid Id => Profile.UserId;
}

public class Grant { public Guid EntityId, RoleId; public int Ordinal; public bool IsHidden; public DateTime GrantedOn; }

public class Invite
{
    public Guid Id, InvitedBy;
    public string Email, SecurityPhrase, Forename, Surname, MobileNumber;
    public DateTime InvitedOn;
    public List<EntityRoleSimple> EntityRoles = [];
    public EnabledExternalIdentityProviderTypes? EnabledExternalIdentityProviderTypes;
    public IdentityProviderType? SelectedIdentityProviderType;
    public bool Used;
    [JsonIgnore] public string? Code;
    [JsonIgnore] public int Sends;
}

public class NhsAccount
{
    public string NhsNumber;
    public Guid? UserId;
    public string? Forename, Surname, Email, MobilePhone;
    public List<string> RefreshTokens = [], RevokedTokens = [];
}

public class Session { public string Token; public Guid UserId; public bool ForcedOut; }
public class StoredFile { public string MimeType; public byte[] Bytes; }
public class PushRegistration { public string Id, Platform, Handle; public Guid EntityId, UserId; }
public record GlossaryLanguage(string LocalizedName, string Code);
public record Raw(byte[] Bytes, string MimeType, string FileName);
public class Fail(int code, string reason) : Exception(reason) { public int Code => code; }

public class Templates
{
    public HypertensiveBloodPressureRecording Hypertensive;
    public PulseOximetryRecording PulseOximetry;
    public BloodPressureUrinalysisRecording BloodPressureUrinalysis;
    public List<SupportConversation> Conversations = [];
}

/// <summary>One care record entity (a pregnancy, a baby, a baby diary) and everything the app reads of it.</summary>
public class Record
{
    [JsonIgnore] public Guid EntityId;
    public string Name, Descriptor;
    public Guid PortalId;
    public Guid? CareLocationId;
    public bool IsOpen, Booked, DiaryEnabled = true, ReportsEnabled = true;
    public TimelineModel? Timeline;
    public List<AppointmentModel> Appointments = [];
    public List<OverviewModel> Overviews = [];
    public List<DiaryEntryModel> DiaryEntries = [];
    public List<TimelineImage> Images = [];
    public List<SupportConversation> Conversations = [];
    public HypertensiveBloodPressureRecordingListContainer? Hypertensive;
    public PulseOximetryRecordingListContainer? PulseOximetry;
    public List<BloodPressureUrinalysisRecording> BpUrinalysis = [];
    public HospitalContactsModel? Contacts;
    public UserSupportTeam? SupportTeam;
    public List<InboxMessage> Messages = [];
    public MaternityNotesMotherRegistrationContainer? Registration;
    public PreferencesContainer? Preferences;
    public List<QuestionnaireContainer> Questionnaires = [];
    public List<ReportTypeDetailsResponseModel> ReportTypes = [];
    public List<ReportResponseModel> Reports = [];
    public List<BabyModel> Babies = [];
    public List<BabiesContentModel> BabyOverviews = [];
    public Diary? Diary;
}

public class State
{
    public string MinimumSupportedAppVersion = "0.0";
    public List<Role> Roles = [];
    public List<Account> Accounts = [];
    public List<Invite> Invites = [];
    public List<NhsAccount> NhsAccounts = [];
    public Dictionary<Guid, Record> Records = [];
    public Templates Templates = new();
    public Dictionary<Guid, StoredFile> Files = [];
    public List<Knibblet> Knibblets = [];
    public List<Library> Libraries = [];
    public List<KnibbletGroupModel> MaternityKnibbletGroups = [], NeonatalKnibbletGroups = [];
    public List<GlossaryLanguage> GlossaryLanguages = [];
    public Dictionary<string, ContentSections> PrivacyNotices = [];
    public string ReportCss = "";
    // Kept while the server runs, never seeded.
    [JsonIgnore] public Dictionary<string, Session> Sessions = [];
    [JsonIgnore] public HashSet<string> FormTokens = [];
    [JsonIgnore] public List<PushRegistration> PushRegistrations = [];
    [JsonIgnore] public List<ActivityLogModel> ActivityLogs = [];
    [JsonIgnore] public List<ExceptionLogModel> ExceptionLogs = [];

    static readonly TimeZoneInfo London = TimeZoneInfo.TryFindSystemTimeZoneById("Europe/London", out var tz) ? tz : TimeZoneInfo.Utc;
    public static DateTime Local(DateTime utc) => TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(utc, DateTimeKind.Utc), London);
    public static string? Stamp(DateTime? d) => d?.ToString("yyyyMMddTHHmmss");
    public static bool Same(string? a, string? b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);
    public static string NewToken() => Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();

    /// <summary>Reads the seed; a quoted "@N" (N days, may be negative or fractional) is a date N days from today's UTC midnight.</summary>
    public static State Load(string path)
    {
        var today = DateTime.UtcNow.Date;
        var text = Regex.Replace(File.ReadAllText(path), "\"@([+-]?\\d+(?:\\.\\d+)?)\"",
            m => $"\"{today.AddDays(double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture)):yyyy-MM-ddTHH:mm:ssZ}\"");
        var s = JsonConvert.DeserializeObject<State>(text, Json.In)!;
        foreach (var (id, r) in s.Records)
        {
            r.EntityId = id;
            r.Timeline?.PopulateMissingTimelineEventTypes();
            // Rebuilt through the model's constructor, which fills the readable date fields.
            r.Appointments = r.Appointments.Select(a => new AppointmentModel(a.NoteSessionID, a.DatetimeUtc, Local(a.DatetimeUtc).ToString("s"), a.Location, a.Reason,
                a.NotesForMother, a.Address, a.Status, a.TypeOfAppointmentStore, a.TypeOfAppointmentReadable, a.BloodPressureAndUrinalysisRecordingPromptEnabled, a.TimeUnknown)).ToList();
            foreach (var h in r.Hypertensive?.Recordings ?? []) h.NoteCreatedOnUtcUrlSafe = Stamp(h.NoteDateTimeUtc);
            foreach (var p in r.PulseOximetry?.Recordings ?? []) p.NoteCreatedOnUtcUrlSafe = Stamp(p.NoteDateTimeUtc);
            foreach (var c in r.Conversations) c.NoteCreatedOnLocalUrlSafe = Stamp(c.NoteCreatedOnLocal);
            foreach (var m in r.Messages) m.ReceivedOnDisplay = Local(m.ReceivedOn).ToString(InboxHelper.MessageDateFormat);
            foreach (var x in r.Reports) x.CreatedOnLocalFormatted = Local(x.CreatedOnUtc).ToString("dd MMM yyyy HH:mm");
        }
        return s;
    }

    public Account? ByEmail(string? email) => Accounts.FirstOrDefault(a => Same(a.Profile.EmailAddress, email));
    public Account AccountOf(Guid id) => Accounts.FirstOrDefault(a => a.Id == id) ?? throw new Fail(401, "Unauthorized");
    public Role RoleOf(Guid id) => Roles.First(r => r.RoleId == id);

    public static void Check(Account a)
    {
        if (a.Profile.AccountIsDisabled) throw new Fail(481, "UserAccountIsDisabled");
        if (a.Profile.AccountRequiresPasswordReset) throw new Fail(482, "UserAccountRequiresPasswordReset");
    }

    /// <summary>The live session's account: 401 without one, 480 when it was ended by a password change elsewhere, 481/482 for the account's state.</summary>
    public Account Authenticate(string? token)
    {
        if (string.IsNullOrEmpty(token) || !Sessions.TryGetValue(token, out var s)) throw new Fail(401, "Unauthorized");
        if (s.ForcedOut) throw new Fail(480, "ForceMobileAppLogout");
        var a = AccountOf(s.UserId);
        Check(a);
        return a;
    }

    public string NewSession(Account a)
    {
        var s = new Session { Token = NewToken(), UserId = a.Id };
        Sessions[s.Token] = s;
        return s.Token;
    }

    /// <summary>The stand-in for e-mail and SMS: a random six-digit code written to the console.</summary>
    public static string SendCode(string to, string purpose)
    {
        var code = RandomNumberGenerator.GetInt32(0, 1_000_000).ToString("D6");
        Console.WriteLine($"[PortalServer] {purpose} verification code for {to}: {code}");
        return code;
    }

    public EntityRolesList RolesOf(Account a) => new(a.Grants.Where(g => Records.ContainsKey(g.EntityId)).Select(g =>
    {
        var r = Records[g.EntityId];
        return new EntityRole(g.Ordinal, g.EntityId, r.CareLocationId, r.Name, r.Descriptor, g.RoleId, r.PortalId, RoleOf(g.RoleId).Name, r.IsOpen, g.IsHidden);
    }).ToList());

    public Guid Selected(Account a)
    {
        var visible = RolesOf(a).VisibleEntityRoles;
        return visible.Any(r => r.EntityId == a.Profile.SelectedEntityId) ? a.Profile.SelectedEntityId : visible.GetMostRecentVisibleEntityRole()?.EntityId ?? Guid.Empty;
    }

    public User ProfileOf(Account a)
    {
        a.Profile.EntityRoles = RolesOf(a);
        a.Profile.SelectedEntityId = Selected(a);
        return a.Profile;
    }

    public Record Access(Account a, Guid entityId)
    {
        if (!Records.TryGetValue(entityId, out var r)) throw new Fail(404, "EntityNotFound");
        return a.Grants.Any(g => g.EntityId == entityId) ? r : throw new Fail(403, "Forbidden");
    }

    public Invite? FindInvite(string? email, string? phrase) => Invites.FirstOrDefault(i => !i.Used && Same(i.Email, email) && Same(i.SecurityPhrase, phrase));

    public Account NewAccount(Invite i, string? password, IdentityProviderType type)
    {
        var a = new Account
        {
            Profile = new User(type, Guid.NewGuid(), i.Forename, i.Surname, i.Email, i.MobileNumber, Guid.Empty, [], false, false, false, false, false, false, false),
            Password = password,
            ShowPrivacyNoticePrompt = true
        };
        Accounts.Add(a);
        return a;
    }

    /// <summary>Gives the account the invite's roles and uses the invite up.</summary>
    public void Accept(Account a, Invite i)
    {
        foreach (var e in i.EntityRoles.Where(e => !a.Grants.Any(g => g.EntityId == e.EntityId && g.RoleId == e.RoleId)))
            a.Grants.Add(new Grant { EntityId = e.EntityId, RoleId = e.RoleId, Ordinal = a.Grants.Select(g => g.Ordinal).DefaultIfEmpty().Max() + 1, GrantedOn = DateTime.UtcNow });
        i.Used = true;
        i.Code = null;
        a.Profile.SelectedEntityId = i.EntityRoles.FirstOrDefault()?.EntityId ?? a.Profile.SelectedEntityId;
        Console.WriteLine($"[PortalServer] invite {i.Id} accepted by {a.Profile.EmailAddress}");
    }

    /// <summary>The NHS login identity holding a refresh token: 483 ForceMobileAppReauthenticate for a revoked one, 401 for an unknown one.</summary>
    public (NhsAccount Nhs, Account? Account) ByRefreshToken(string? token)
    {
        var n = NhsAccounts.FirstOrDefault(x => token != null && x.RefreshTokens.Contains(token));
        if (n == null)
            throw NhsAccounts.Any(x => token != null && x.RevokedTokens.Contains(token)) ? new Fail(483, "ForceMobileAppReauthenticate") : new Fail(401, "Unauthorized");
        return (n, n.UserId is { } id ? Accounts.FirstOrDefault(a => a.Id == id) : null);
    }

    public DemographicDriftDetails Drift(NhsAccount n, Account a)
    {
        var d = new DemographicDriftDetails();
        if (n.Email != null && !Same(n.Email, a.Profile.EmailAddress)) d.Add(new("Email address", "Badger Notes", "NHS login", a.Profile.EmailAddress, n.Email));
        if (n.MobilePhone != null && !Same(n.MobilePhone, a.Profile.MobilePhone)) d.Add(new("Mobile phone number", "Badger Notes", "NHS login", a.Profile.MobilePhone, n.MobilePhone));
        return d;
    }

    public Knibblet? FindKnibblet(Guid id) => Knibblets.FirstOrDefault(k => k.Id == id);

    public TreeNode? Heading(Guid id)
    {
        TreeNode? Find(TreeNode n) => n.Id == id && n.KnibbletType == KnibbletType.Heading ? n : n.Children.Select(Find).FirstOrDefault(x => x != null);
        return Libraries.Select(l => Find(l.Root)).FirstOrDefault(x => x != null);
    }

    /// <summary>A library tree as leaflet items, in the asked language where a translation exists, kept to titles containing searchText.</summary>
    public List<LeafletItem> LeafletItems(TreeNode node, string lang, string search) => node.Children.Select(ch =>
    {
        var kids = LeafletItems(ch, lang, search);
        var k = FindKnibblet(ch.Id);
        var shown = k == null || lang == "" || k.LanguageCode == lang ? k : Knibblets.FirstOrDefault(x => x.LocalizationKey == k.Id.ToString() && x.LanguageCode == lang) ?? k;
        var item = new LeafletItem
        {
            Id = shown?.Id ?? ch.Id, Title = shown?.Title ?? ch.Heading, KnibbletType = (int)ch.KnibbletType, Items = kids,
            Detail = shown == null ? null : new LeafletItemDetail { Description = shown.Description, ThumbnailId = shown.ThumbnailId, LanguageCode = shown.LanguageCode, Url = shown.Url },
            DefaultLeaflet = shown == k ? null : new DefaultLanguageLeaflet { Id = k!.Id, Title = k.Title, KnibbletType = (int)k.KnibbletType, LanguageCode = k.LanguageCode, URL = k.Url }
        };
        var keep = search == "" || (ch.KnibbletType == KnibbletType.Heading ? kids.Count > 0 : item.Title.Contains(search, StringComparison.OrdinalIgnoreCase));
        return keep ? item : null;
    }).OfType<LeafletItem>().ToList();

    public IEnumerable<Knibblet> InTree(TreeNode n) =>
        (FindKnibblet(n.Id) is { } k ? Knibblets.Where(x => x == k || x.LocalizationKey == k.Id.ToString()) : []).Concat(n.Children.SelectMany(InTree));

    public KnibbletSearchResponse Search(KnibbletSearchParams p)
    {
        static bool In<T>(SearchProp<T>? sp, IEnumerable<T> vals) =>
            sp == null || (((sp.Include ?? []).Count == 0 || vals.Any(sp.Include!.Contains)) && !vals.Any((sp.Exclude ?? []).Contains));
        var hits = Knibblets.Where(k =>
            (string.IsNullOrEmpty(p.QueryString) || $"{k.Title} {k.Term} {k.Description} {k.MarkdownContent} {k.HTMLContent}".Contains(p.QueryString, StringComparison.OrdinalIgnoreCase))
            && In(p.RelatedLibraryIds, k.RelatedLibraryIds ?? []) && In(p.KnibbletTypes, [k.KnibbletType]) && In(p.Language, [k.LanguageCode])
            && In(p.TopicIds, [k.TopicId]) && In(p.GlossaryTerms, [k.Term]) && In(p.Tags, (k.Tags ?? []).Select(t => t.Displayname))
            && (p.LocalizationKey == null || k.LocalizationKey == p.LocalizationKey) && (p.LastUpdatedAfterUtc == null || k.LastUpdatedUtc > p.LastUpdatedAfterUtc)).ToList();
        return new KnibbletSearchResponse { Knibblets = hits.Skip(p.From).Take(p.Size > 0 ? p.Size : 1000).ToList(), ResultCount = hits.Count, SearchSucceeded = true };
    }
}

/// <summary>The client's Newtonsoft settings (HttpService), camelCase. Abstract DIG and content elements are read by
/// 004's converters from their elementType/contentType, so no type names are read or written.</summary>
public static class Json
{
    public static readonly JsonSerializerSettings In = new()
    {
        ContractResolver = new CamelCasePropertyNamesContractResolver(), ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor
    };
    public static readonly JsonSerializerSettings Out = new()
    {
        ContractResolver = new CamelCasePropertyNamesContractResolver(), NullValueHandling = NullValueHandling.Ignore
    };
    public static T Clone<T>(T x) => JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(x, Out), In)!;
}

public sealed class Call(HttpContext http, State state, Account? user, string? token, string body)
{
    public HttpContext Http => http;
    public State S => state;
    public Account U => user!;
    public string? Token => token;
    public string Body => body;
    public string Arg(string k) => http.Request.RouteValues[k]?.ToString() ?? "";
    public string Query(string k) => http.Request.Query[k].ToString();
    public Guid Id(string k) => Guid.TryParse(Arg(k), out var g) ? g : throw new Fail(404, "NotFound");
    public int Num(string k) => int.TryParse(Arg(k), out var n) ? n : throw new Fail(404, "NotFound");

    public T Read<T>()
    {
        T? v;
        try { v = JsonConvert.DeserializeObject<T>(body, Json.In); } catch (JsonException) { throw new Fail(400, "BadRequest"); }
        return v is null ? throw new Fail(400, "BadRequest") : v;
    }

    /// <summary>A member of a dictionary-shaped body, whatever its casing.</summary>
    public string? Field(string k) => Read<JObject>().GetValue(k, StringComparison.OrdinalIgnoreCase)?.ToString();

    public Record Rec(string k = "entityId") => state.Access(U, Id(k));

    /// <summary>The record itself (its own id or the empty GUID), or one of its babies (or their diaries) by the id in route value k.</summary>
    public Record Linked(Record owner, string k = "linkedEntityId")
    {
        var id = Id(k);
        if (id == owner.EntityId || id == Guid.Empty) return owner;
        return owner.Babies.Any(b => b.BabyEntityId == id || b.BabyDiaryEntityId == id) && state.Records.TryGetValue(id, out var r) ? r : throw new Fail(404, "NotFound");
    }
}

/// <summary>Maps a route whose handler runs under the state's lock; answers JSON (or raw bytes), a Fail as its status and reason phrase.</summary>
public sealed class Routes(WebApplication app, State state)
{
    public void Post(string pattern, Func<Call, object?> h, bool anonymous = false) => Map(["POST"], pattern, h, anonymous);
    public void Get(string pattern, Func<Call, object?> h) => Map(["GET"], pattern, h, false);

    public void Map(string[] verbs, string pattern, Func<Call, object?> h, bool anonymous) => app.MapMethods(pattern, verbs, async ctx =>
    {
        var body = await new StreamReader(ctx.Request.Body).ReadToEndAsync();
        object? result;
        try
        {
            lock (state)
            {
                // The player of a video stream sends the session as the Authorization header instead of the cookie.
                var token = ctx.Request.Cookies["maternityNotes"] ?? (string?)ctx.Request.Headers.Authorization;
                result = h(new Call(ctx, state, anonymous ? null : state.Authenticate(token), token, body));
            }
        }
        catch (Fail f)
        {
            ctx.Response.StatusCode = f.Code;
            ctx.Features.Get<IHttpResponseFeature>()!.ReasonPhrase = f.Message;
            return;
        }
        if (result is Raw raw)
        {
            ctx.Response.ContentType = raw.MimeType;
            ctx.Response.Headers.ContentDisposition = $"attachment; filename={raw.FileName}";
            await ctx.Response.Body.WriteAsync(raw.Bytes);
            return;
        }
        ctx.Response.ContentType = "application/json; charset=utf-8";
        await ctx.Response.WriteAsync(JsonConvert.SerializeObject(result, Json.Out));
    });
}
