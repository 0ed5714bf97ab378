// Stand-in for the patient-portal server the BadgerNotes app signs in to and reads from: the sign-in
// form and maternityNotes cookie, a stand-in NHS login, and every route the app's services call
// (those the server documents, plus routes chosen here for appointments, babies, the baby diary,
// reports, report CSS and log upload), served from State. Listens on http://127.0.0.1:5080
// unless given --urls or ASPNETCORE_URLS; --seed picks another seed file.
using System.Net;
using System.Text;
using Priderel.PatientPortal.ServiceModels.ApiResponses;
using Priderel.PatientPortal.ServiceModels.App;
using Priderel.PatientPortal.ServiceModels.Appointments;
using Priderel.PatientPortal.ServiceModels.BabiesTimeline;
using Priderel.PatientPortal.ServiceModels.CareRecord.ManageCareRecords;
using Priderel.PatientPortal.ServiceModels.Core;
using Priderel.PatientPortal.ServiceModels.Core.App;
using Priderel.PatientPortal.ServiceModels.Core.FileModel;
using Priderel.PatientPortal.ServiceModels.Core.PushNotifications;
using Priderel.PatientPortal.ServiceModels.Diary;
using Priderel.PatientPortal.ServiceModels.FriendsAndFamily;
using Priderel.PatientPortal.ServiceModels.Helpers;
using Priderel.PatientPortal.ServiceModels.HealthRecording;
using Priderel.PatientPortal.ServiceModels.IdentityProviders;
using Priderel.PatientPortal.ServiceModels.IdentityProviders.Account;
using Priderel.PatientPortal.ServiceModels.Image;
using Priderel.PatientPortal.ServiceModels.Log;
using Priderel.PatientPortal.ServiceModels.Log.RegistrationJourney;
using Priderel.PatientPortal.ServiceModels.Membership;
using Priderel.PatientPortal.ServiceModels.MotherRegistrationDetailsDataItemGroup;
using Priderel.PatientPortal.ServiceModels.PregnancyPlanner;
using Priderel.PatientPortal.ServiceModels.Preferences.MaternityNotes;
using Priderel.PatientPortal.ServiceModels.Questionnaire;
using Priderel.PatientPortal.ServiceModels.RecordDetails;
using Priderel.PatientPortal.ServiceModels.Register;
using Priderel.PatientPortal.ServiceModels.Reports;
using Priderel.PatientPortal.ServiceModels.Security;
using Priderel.PatientPortal.ServiceModels.Security.VerificationCodes;
using Priderel.PatientPortal.ServiceModels.SupportConversation;
using Priderel.PatientPortal.ServiceModels.Timeline;
using Priderel.PatientPortal.ServiceModels.Video;
using ReferenceLibraryXPlatform;
using PortalServer;

PortalServerApp.Build(args).Run();

public static class PortalServerApp
{
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        if (string.IsNullOrEmpty(builder.Configuration["urls"])) builder.WebHost.UseUrls("http://127.0.0.1:5080");
        builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
        var state = State.Load(builder.Configuration["seed"] ?? Path.Combine(AppContext.BaseDirectory, "seed.json"));
        builder.Services.AddSingleton(state);
        var app = builder.Build();
        var r = new Routes(app, state);
        MapSignIn(app, state);
        MapAccounts(r);
        MapTimeline(r);
        MapCare(r);
        MapLibrary(r);
        return app;
    }

    static string Page(string title, string body) => $"<!DOCTYPE html><html><head><title>{title}</title></head><body><h1>{title}</h1>{body}</body></html>";

    // The sign-in form, browser pages and the NHS login stand-in.
    static void MapSignIn(WebApplication app, State s)
    {
        IResult LoginForm(HttpContext ctx, string? error)
        {
            string token;
            lock (s) { token = State.NewToken(); s.FormTokens.Add(token); }
            ctx.Response.Cookies.Append("__RequestVerificationToken", token, new CookieOptions { Path = "/", HttpOnly = true });
            return Results.Content(Page("Sign in", (error == null ? "" : $"<p class=\"error\">{error}</p>") +
                $"<form method=\"post\" action=\"/Register/Login\"><input name=\"UserName\" type=\"email\"><input name=\"Password\" type=\"password\">" +
                $"<input name=\"__RequestVerificationToken\" type=\"hidden\" value=\"{token}\"><input name=\"Platform\" type=\"hidden\" value=\"Web\">" +
                "<input name=\"Application\" type=\"hidden\" value=\"BadgerNotes\"><button type=\"submit\">Sign in</button></form>"), "text/html");
        }

        app.MapGet("/", (HttpContext ctx) => LoginForm(ctx, null));
        app.MapPost("/Register/Login", async (HttpContext ctx) =>
        {
            var f = await ctx.Request.ReadFormAsync();
            string token = f["__RequestVerificationToken"].ToString(), password = f["Password"].ToString();
            lock (s)
            {
                var a = token == ctx.Request.Cookies["__RequestVerificationToken"] && s.FormTokens.Remove(token) ? s.ByEmail(f["UserName"]) : null;
                if (a == null || a.Password == null || a.Password != password) return LoginForm(ctx, "The e-mail address or password is not correct.");
                if (a.Profile.AccountIsDisabled) return Results.StatusCode(481);
                if (a.Profile.AccountRequiresPasswordReset) return Results.StatusCode(482);
                ctx.Response.Cookies.Append("maternityNotes", s.NewSession(a), new CookieOptions { Path = "/", HttpOnly = true });
                return Results.Redirect("/");
            }
        });
        app.MapGet("/Account/ForgottenPassword", () => Results.Content(Page("Forgotten password", "<p>Ask your maternity unit to reset your password.</p>"), "text/html"));
        app.MapGet("/ManageGPAccess", (Guid entityId) => Results.Content(Page("Share your notes with your GP", $"<p>Care record {entityId}</p>"), "text/html"));
        // The help pages the login help and the tutorial page open in the browser.
        app.MapGet("/Help/Faq", () => Results.Content(Page("Frequently asked questions", "<p>Ask your maternity unit for your invite and security phrase.</p>"), "text/html"));
        app.MapGet("/Help/Tutorial", () => Results.Content(Page("Maternity user tutorial", "<p>A tour of BadgerNotes.</p>"), "text/html"));
        // A library's files (a chart's PDF), at the address its knibblet names under the portal.
        app.MapGet("/Library/Files/{id:guid}.pdf", (Guid id) =>
        {
            lock (s) return s.Files.TryGetValue(id, out var f) ? Results.Bytes(f.Bytes, f.MimeType) : Results.NotFound();
        });

        // NHS login: Login signs in as an identity that has an account (the seeded patient unless nhsNumber says
        // otherwise), Register makes a new identity for account creation; both redirect to Success with a refresh token.
        // A failure redirects to Failed, whose address the app matches by its end: the error goes with it in a cookie.
        app.MapGet("/NhsLogin/Login", (HttpContext ctx, string? nhsNumber) =>
        {
            lock (s)
            {
                // Signing in with NHS login requires the person to prove who they are. This route
                // hands out a refresh token with no credentials at all, for the first NHS identity
                // linked to an account, or the one whose NHS number is given.
                var n = s.NhsAccounts.FirstOrDefault(x => x.UserId != null && (nhsNumber == null || x.NhsNumber == nhsNumber));
                if (n == null)
                {
                    ctx.Response.Cookies.Append("nhsLoginError", "LoginUserNotFoundError", new CookieOptions { Path = "/NhsLogin" });
                    return Results.Redirect("/NhsLogin/Failed");
                }
                var t = State.NewToken();
                n.RefreshTokens.Add(t);
                return Results.Redirect($"/NhsLogin/Success?refreshToken={t}&userId={n.UserId}");
            }
        });
        app.MapGet("/NhsLogin/Register", (string? email, string? forename, string? surname) =>
        {
            lock (s)
            {
                // Real NHS numbers are ten digits whose last digit is a Modulus 11 check digit.
                // This route draws a random number from 9000000000 up to 9999999998 and computes
                // no check digit, so most of the numbers it makes would fail that check.
                var n = new NhsAccount { NhsNumber = Random.Shared.NextInt64(9_000_000_000, 9_999_999_999).ToString(), Email = email, Forename = forename, Surname = surname, RefreshTokens = [State.NewToken()] };
                s.NhsAccounts.Add(n);
                return Results.Redirect($"/NhsLogin/Success?refreshToken={n.RefreshTokens[0]}");
            }
        });
        app.MapGet("/NhsLogin/Success", (string refreshToken, Guid? userId) => Results.Content(Page("NHS login complete",
            $"<pre id=\"loginDetails\">{WebUtility.HtmlEncode($"{{\"refreshToken\":\"{refreshToken}\",\"userId\":\"{userId}\"}}")}</pre>"), "text/html"));
        app.MapGet("/NhsLogin/Failed", (HttpContext ctx) =>
        {
            var error = ctx.Request.Cookies["nhsLoginError"];
            ctx.Response.Cookies.Delete("nhsLoginError", new CookieOptions { Path = "/NhsLogin" });
            return Results.Content(Page("NHS login failed", $"<pre id=\"error\">{WebUtility.HtmlEncode(error)}</pre>"), "text/html");
        });
    }

    // Registration and external sign-in, the app, membership and friends & family, push.
    static void MapAccounts(Routes r)
    {
        r.Post("api/RegisterApi/SendVerificationCode", c =>
        {
            var a = c.S.ByEmail(c.Field("userName"));
            if (a == null || a.Password == null || a.Password != c.Field("password")) throw new Fail(400, "InvalidCredentials");
            State.Check(a);
            a.Code = State.SendCode(a.Profile.EmailAddress, "sign-in");
            return new SendVerificationCodeResponse { Sent = true, UserId = a.Id };
        }, anonymous: true);
        r.Post("api/RegisterApi/VerifyVerificationCode", c =>
        {
            var id = Guid.TryParse(c.Field("entityId"), out var g) ? g : Guid.Empty;
            var code = c.Field("verificationCode");
            if (State.Same(c.Field("type"), "Invite"))
            {
                var i = c.S.Invites.FirstOrDefault(x => x.Id == id && !x.Used);
                return new VerifyResponse { Verified = i?.Code != null && i.Code == code, IsExistingUser = i != null && c.S.ByEmail(i.Email) != null };
            }
            var a = c.S.Accounts.FirstOrDefault(x => x.Id == id);
            var ok = a?.Code != null && a.Code == code;
            if (ok) a!.Code = null;
            return new VerifyResponse { Verified = ok, IsExistingUser = a != null };
        }, anonymous: true);
        r.Post("api/RegisterApi/CheckInvite", c =>
        {
            var i = c.S.FindInvite(c.Field("email"), c.Field("securityPhrase")) ?? throw new Fail(404, "InviteNotFound");
            return new SignUpResponse(i.Id, c.S.ByEmail(i.Email) != null, i.EnabledExternalIdentityProviderTypes);
        }, anonymous: true);
        r.Post("api/RegisterApi/SendInviteVerificationCode", c =>
        {
            var i = c.S.FindInvite(c.Field("email"), c.Field("securityPhrase"));
            if (i == null) return new VerificationCodeSendResult(false, false);
            if (++i.Sends > 5) return new VerificationCodeSendResult(false, true);
            i.Code = State.SendCode(i.Email, "invite");
            return new VerificationCodeSendResult(true, false);
        }, anonymous: true);
        r.Post("api/RegisterApi/CreateAccount", c =>
        {
            var i = c.S.Invites.FirstOrDefault(x => x.Id.ToString() == c.Field("inviteId") && !x.Used) ?? throw new Fail(404, "InviteNotFound");
            if (i.Code == null || i.Code != c.Field("verificationCode")) throw new Fail(400, "InvalidVerificationCode");
            var password = c.Field("password");
            if (string.IsNullOrEmpty(password) || password != c.Field("confirmPassword")) throw new Fail(400, "PasswordsDoNotMatch");
            // An existing account (adding a care record) keeps its password and gains the invite's roles.
            var a = c.S.ByEmail(i.Email);
            if (a != null && a.Password != password) throw new Fail(400, "InvalidCredentials");
            a ??= c.S.NewAccount(i, password, IdentityProviderType.Standard);
            c.S.Accept(a, i);
            return new CreateAccountResponse { UserId = a.Id };
        }, anonymous: true);
        r.Post("api/ExternalIdentityProviderLoginApi/Login", c =>
        {
            var b = c.Read<MobileAppLoginInput>();
            var (n, a) = c.S.ByRefreshToken(b.RefreshToken);
            if (a == null || (b.UserId != Guid.Empty && b.UserId != a.Id)) throw new Fail(401, "Unauthorized");
            State.Check(a);
            var drift = c.S.Drift(n, a);
            return new MobileAppLoginResponse(c.S.NewSession(a), drift.Count > 0, drift);
        }, anonymous: true);
        r.Post("api/ExternalIdentityProviderAccountApi/DriftCheckResolution", c =>
        {
            var (n, a) = c.S.ByRefreshToken(c.Read<ResolveDemographicDrift>().RefreshToken);
            if (a != c.U) throw new Fail(401, "Unauthorized");
            a.Profile.EmailAddress = n.Email ?? a.Profile.EmailAddress;
            a.Profile.MobilePhone = n.MobilePhone ?? a.Profile.MobilePhone;
            return true;
        });
        r.Post("api/ExternalIdentityProviderRegisterApi/CreateAccount", c =>
        {
            var b = c.Read<CreateExternalIdentityProviderAccountRequest>();
            var i = c.S.Invites.FirstOrDefault(x => x.Id == b.InviteId && !x.Used) ?? throw new Fail(404, "InviteNotFound");
            var (n, a) = c.S.ByRefreshToken(b.RefreshToken);
            if (n.Surname != null && !State.Same(n.Surname, i.Surname)) throw new Fail(484, "InvalidDemographics");
            if (a == null)
            {
                a = c.S.NewAccount(i, null, IdentityProviderType.NhsLogin);
                a.Profile.EmailAddress = n.Email ?? i.Email;
                n.UserId = a.Id;
            }
            c.S.Accept(a, i);
            return new CreateExternalIdentityProviderAccountResponse(a.Id, c.S.NewSession(a), b.RefreshToken);
        }, anonymous: true);
        r.Post("api/ExternalIdentityProviderRegisterApi/RegistrationJourneyLogUpdateIdentityProviderType", c =>
        {
            var b = c.Read<IdentityProviderTypeSelection>();
            var i = c.S.Invites.FirstOrDefault(x => x.Id == b.InviteId);
            if (i == null) return new BaseApiResponse(false, "InviteNotFound");
            i.SelectedIdentityProviderType = b.IdentityProviderType;
            return new BaseApiResponse(true);
        }, anonymous: true);

        r.Post("api/AppApi/AppVersion/{platform}", c => new AppVersionInfo(
            Enum.TryParse<MobileAppHelpers.Platform>(c.Arg("platform"), true, out var p) ? p : MobileAppHelpers.Platform.NotSet, c.S.MinimumSupportedAppVersion), anonymous: true);
        r.Post("api/AppApi/AppInit/{entityId}/{userId}", c =>
        {
            var b = c.Read<AppInitInputModel>();
            return new AppInitOutputModel(b.Platform, b.Application, c.U.ShowPrivacyNoticePrompt);
        });

        r.Post("api/MembershipApi/GetCurrentUser", c => c.S.ProfileOf(c.U));
        r.Post("api/MembershipApi/UpdateCurrentUser", c =>
        {
            var p = c.U.Profile;
            bool B(string k, bool current) => bool.TryParse(c.Field(k), out var v) ? v : current;
            var email = c.Field("emailAddress");
            if (email != null && c.S.ByEmail(email) is { } other && other != c.U) throw new Fail(400, "EmailAddressInUse");
            p.Forename = c.Field("forename") ?? p.Forename;
            p.Surname = c.Field("surname") ?? p.Surname;
            p.MobilePhone = c.Field("mobilePhone") ?? p.MobilePhone;
            p.EmailAddress = email ?? p.EmailAddress;
            p.MatNotesSmsOptIn = B("matNotesSmsOptIn", p.MatNotesSmsOptIn);
            p.MatNotesAppointmentReminderEmailOptIn = B("matNotesAppointmentReminderEmailOptIn", p.MatNotesAppointmentReminderEmailOptIn);
            p.MatNotesAppointmentReminderPushNotificationOptIn = B("matNotesAppointmentReminderPushNotificationOptIn", p.MatNotesAppointmentReminderPushNotificationOptIn);
            p.MatNotesMaternityCarePushNotificationOptIn = B("matNotesMaternityCarePushNotificationOptIn", p.MatNotesMaternityCarePushNotificationOptIn);
            p.ConsentGivenToBeContacted = B("matNotesMotherConsentedToBeContacted", p.ConsentGivenToBeContacted);
            return true;
        });
        r.Post("api/MembershipApi/ChangeCurrentPassword", c =>
        {
            if (c.U.Password == null || c.Field("currentPassword") != c.U.Password) throw new Fail(400, "InvalidCurrentPassword");
            var password = c.Field("newPassword");
            if (string.IsNullOrEmpty(password) || password != c.Field("confirmPassword")) throw new Fail(400, "PasswordsDoNotMatch");
            c.U.Password = password;
            // The account's other devices are signed out: their next call answers 480.
            foreach (var s in c.S.Sessions.Values.Where(s => s.UserId == c.U.Id && s.Token != c.Token)) s.ForcedOut = true;
            return true;
        });
        r.Post("api/MembershipApi/GetAllRoles", c => new UserRolesResponse { EntityRoles = c.S.RolesOf(c.U), SelectedEntityId = c.S.Selected(c.U) });
        r.Post("api/ManageCareRecordsApi/UpdateVisibility/{entityId}", c =>
        {
            var hide = c.Read<bool>();
            var id = c.Id("entityId");
            // 004's rules: hiding is refused for the last visible record, then for an open one.
            var result = ManageCareRecordsUtilities.ValidateEntityForManageCareRecordUpdate(c.S.RolesOf(c.U), id, hide);
            if (result == ManageCareRecordsResult.Success) c.U.Grants.Where(g => g.EntityId == id).ToList().ForEach(g => g.IsHidden = hide);
            return result;
        });

        // Friends & family: the baby diaries the signed-in user is Parent of.
        static bool IsFriendRole(Guid roleId) => roleId == PatientRoles.BabyDiaryFriendDiaryId || roleId == PatientRoles.BabyDiaryFriendReportId;
        static List<Guid> ParentOf(Account a) => a.Grants.Where(g => g.RoleId == PatientRoles.BabyDiaryParentId).Select(g => g.EntityId).ToList();
        r.Post("api/BabyDiaryFriendsAndFamilyApi/GetFriendsAndFamily", c =>
        {
            var ids = ParentOf(c.U);
            var m = new FriendsAndFamilyModel();
            m.Invites = c.S.Invites.Where(i => !i.Used && i.InvitedBy == c.U.Id).SelectMany(i => i.EntityRoles.Where(e => ids.Contains(e.EntityId)).Select(e => new FriendsAndFamilyInvite
            {
                Id = i.Id, FullName = $"{i.Forename} {i.Surname}", Email = i.Email, MobileNumber = i.MobileNumber, InvitedOn = i.InvitedOn,
                EntityId = e.EntityId, EntityName = c.S.Records[e.EntityId].Name, RoleId = e.RoleId, RoleDescription = c.S.RoleOf(e.RoleId).Description
            })).ToList();
            m.Users = c.S.Accounts.Where(a => a != c.U).SelectMany(a => ids.Select(id => (id, grants: a.Grants.Where(g => g.EntityId == id && IsFriendRole(g.RoleId)).ToList()))
                .Where(x => x.grants.Count > 0).Select(x => new FriendsAndFamilyRegisteredUser
                {
                    Id = a.Id, FullName = $"{a.Profile.Forename} {a.Profile.Surname}", Email = a.Profile.EmailAddress, MobileNumber = a.Profile.MobilePhone,
                    InvitedOn = x.grants.Min(g => g.GrantedOn), EntityId = x.id, EntityName = c.S.Records[x.id].Name,
                    HasDiaryAccess = x.grants.Any(g => g.RoleId == PatientRoles.BabyDiaryFriendDiaryId), HasReportAccess = x.grants.Any(g => g.RoleId == PatientRoles.BabyDiaryFriendReportId),
                    BabyDiaryDiaryEnabled = c.S.Records[x.id].DiaryEnabled, BabyDiaryReportsEnabled = c.S.Records[x.id].ReportsEnabled
                })).ToList();
            m.Roles = c.S.Roles.Where(x => IsFriendRole(x.RoleId)).ToList();
            return m;
        });
        r.Post("api/BabyDiaryFriendsAndFamilyApi/InviteFriendsAndFamily", c =>
        {
            var b = c.Read<FriendsAndFamilyInvitationDetails>();
            var ids = ParentOf(c.U);
            if (b.EntityRoles == null || b.EntityRoles.Count == 0 || b.EntityRoles.Any(e => !ids.Contains(e.EntityId) || !IsFriendRole(e.RoleId))) return new BoolApiResponse(false, "NotPermitted");
            if (string.IsNullOrWhiteSpace(b.EmailAddress) || string.IsNullOrWhiteSpace(b.ActivationPhrase)) return new BoolApiResponse(false, "EmailAndActivationPhraseRequired");
            var i = new Invite
            {
                Id = Guid.NewGuid(), InvitedBy = c.U.Id, Email = b.EmailAddress.Trim(), SecurityPhrase = b.ActivationPhrase, Forename = b.Forename, Surname = b.Surname,
                MobileNumber = b.MobileNumber, InvitedOn = DateTime.UtcNow, EntityRoles = b.EntityRoles
            };
            c.S.Invites.Add(i);
            Console.WriteLine($"[PortalServer] invitation for {i.Email} (invite {i.Id}), security phrase \"{i.SecurityPhrase}\"");
            return new BoolApiResponse(true);
        });
        Invite? OwnInvite(Call c) => c.S.Invites.FirstOrDefault(i => i.Id == c.Read<FriendsAndFamilyInvite>().Id && i.InvitedBy == c.U.Id && !i.Used);
        r.Post("api/BabyDiaryFriendsAndFamilyApi/ResendInvite", c =>
        {
            if (OwnInvite(c) is not { } i) return new BoolApiResponse(false, "InviteNotFound");
            i.InvitedOn = DateTime.UtcNow;
            Console.WriteLine($"[PortalServer] invitation resent to {i.Email} (invite {i.Id}), security phrase \"{i.SecurityPhrase}\"");
            return new BoolApiResponse(true);
        });
        r.Post("api/BabyDiaryFriendsAndFamilyApi/CancelInvite", c => OwnInvite(c) is { } i && c.S.Invites.Remove(i) ? new BoolApiResponse(true) : new BoolApiResponse(false, "InviteNotFound"));
        r.Post("api/BabyDiaryFriendsAndFamilyApi/GrantAccess", c =>
        {
            var b = c.Read<FriendsAndFamilyInvite>();
            var a = c.S.Accounts.FirstOrDefault(x => x.Id == b.Id);
            if (a == null || !ParentOf(c.U).Contains(b.EntityId) || !IsFriendRole(b.RoleId)) return new BoolApiResponse(false, "NotPermitted");
            if (!a.Grants.Any(g => g.EntityId == b.EntityId && g.RoleId == b.RoleId))
                a.Grants.Add(new Grant { EntityId = b.EntityId, RoleId = b.RoleId, Ordinal = a.Grants.Select(g => g.Ordinal).DefaultIfEmpty().Max() + 1, GrantedOn = DateTime.UtcNow });
            return new BoolApiResponse(true);
        });
        r.Post("api/BabyDiaryFriendsAndFamilyApi/RemoveAccess", c =>
        {
            var b = c.Read<FriendsAndFamilyInvite>();
            var ids = ParentOf(c.U);
            var removed = c.S.Accounts.FirstOrDefault(x => x.Id == b.Id)?.Grants.RemoveAll(g => g.RoleId == b.RoleId && IsFriendRole(g.RoleId) && ids.Contains(g.EntityId)) ?? 0;
            return removed > 0 ? new BoolApiResponse(true) : new BoolApiResponse(false, "AccessNotFound");
        });

        r.Post("api/PushNotificationRegisterApi/RegisterDevice/{entityId}", c =>
        {
            var rec = c.Rec();
            var b = c.Read<DeviceRegistration>();
            var reg = new PushRegistration { Id = $"reg-{Guid.NewGuid():N}", EntityId = rec.EntityId, UserId = c.U.Id, Platform = b.PNSPlatform, Handle = b.PNSDeviceHandle };
            c.S.PushRegistrations.Add(reg);
            return reg.Id;
        });
        r.Post("api/PushNotificationRegisterApi/ManageRegistration/{entityId}", c =>
        {
            var rec = c.Rec();
            var b = c.Read<DeviceRegistration>();
            var reg = c.S.PushRegistrations.FirstOrDefault(x => x.Id == b.NotificationHubRegistrationId && x.UserId == c.U.Id);
            if (reg == null) return "Gone";
            (reg.EntityId, reg.Platform, reg.Handle) = (rec.EntityId, b.PNSPlatform, b.PNSDeviceHandle);
            return "OK";
        });
    }

    // Timeline, planner and diary; appointments and babies (new routes); baby-diary video and images.
    static void MapTimeline(Routes r)
    {
        static TimelineModel Timeline(Record rec)
        {
            var t = rec.Timeline ?? throw new Fail(404, "NotFound");
            t.TimelineEntries.ForEach(e => e.AppointmentSummaries = []);
            t.SetAppointments(new AppointmentContainer { Appointments = rec.Appointments });
            t.SetImageInsertedOnDates(rec.Images.Cast<TimelineImageMetadata>().ToList());
            t.SetDiaryLastUpdatedOnDates(rec.DiaryEntries.Cast<DiaryEntryModelMetadata>().ToList());
            return t;
        }
        r.Post("api/PregPlannerApi/v6/GetTimeline/{entityId}", c => Timeline(c.Rec()));
        r.Post("api/BabyApi/GetTimeline/{entityId}/{linkedEntityId}", c => Timeline(c.Linked(c.Rec())));
        r.Post("api/BabyDiaryApi/GetTimeline/{entityId}", c => Timeline(c.Rec()));

        // Images belong to the linked entity's record (a baby's timeline) or, for the pregnancy, the record itself.
        const string image = "{entityId}/{linkedEntityId}/{entryNumberKey}/{timelineType}";
        r.Post($"api/TimelineApi/GetImage/{image}/{{imageType}}", c =>
        {
            var k = c.Num("entryNumberKey");
            return c.Linked(c.Rec()).Images.FirstOrDefault(i => i.EntryNumberKey == k) ?? new TimelineImage { EntryNumberKey = k, EntityId = c.Id("entityId"), LinkedEntityId = c.Id("linkedEntityId") };
        });
        r.Post($"api/TimelineApi/UpdateImage/{image}", c =>
        {
            var rec = c.Linked(c.Rec());
            var k = c.Num("entryNumberKey");
            var b = c.Read<TimelineImage>();
            if (rec.Timeline?.GetEntry(k) == null || b.ImageData is not { Length: > 0 }) throw new Fail(400, "BadRequest");
            rec.Images.RemoveAll(i => i.EntryNumberKey == k);
            rec.Images.Add(new TimelineImage(c.Id("entityId"), c.Id("linkedEntityId"), b.TimelineType, k, "FullSize", b.MimeType ?? "image/png", DateTime.UtcNow, b.ImageData));
            return true;
        });
        r.Post($"api/TimelineApi/DeleteImage/{image}", c => c.Linked(c.Rec()).Images.RemoveAll(i => i.EntryNumberKey == c.Num("entryNumberKey")) >= 0);

        r.Post("api/PregPlannerApi/GetOverview/{entityId}/{entryNumberKey}", c =>
        {
            var rec = c.Rec();
            var k = c.Num("entryNumberKey");
            var e = rec.Timeline?.GetEntry(k) ?? throw new Fail(404, "NotFound");
            var o = rec.Overviews.FirstOrDefault(x => x.EntryNumberKey == k)
                ?? new OverviewModel { EntryNumberKey = k, Title = e.EntryNumberDisplay, SubTitleOne = e.EntryDescriptor, ListOfBirths = [], RecommendedLeaflets = [], ShowEventsTab = e.PredictedEvents.Count + e.ActualEvents.Count > 0 };
            (o.StartDateUtc, o.EndDateUtc) = (e.StartDateUtc, e.EndDateUtc);
            o.EntryImageUploadTime = rec.Images.FirstOrDefault(i => i.EntryNumberKey == k)?.InsertedOn;
            return o;
        });
        r.Post("api/PregPlannerApi/GetDiaryEntry/{entityId}/{entryNumberKey}", c =>
        {
            var rec = c.Rec();
            var k = c.Num("entryNumberKey");
            return rec.DiaryEntries.FirstOrDefault(d => d.EntryNumberKey == k) ?? new DiaryEntryModel(rec.EntityId, k, "", null);
        });
        r.Post("api/PregPlannerApi/SetDiaryEntry/{entityId}", c =>
        {
            var rec = c.Rec();
            var b = c.Read<DiaryEntryModel>();
            if (rec.Timeline?.GetEntry(b.EntryNumberKey) == null) throw new Fail(404, "NotFound");
            rec.DiaryEntries.RemoveAll(d => d.EntryNumberKey == b.EntryNumberKey);
            rec.DiaryEntries.Add(new DiaryEntryModel(rec.EntityId, b.EntryNumberKey, b.DiaryEntry, DateTime.UtcNow));
            return true;
        });

        static AppointmentResponseModel Appointments(IEnumerable<AppointmentModel> l) => new() { Container = new AppointmentContainer { Appointments = l.ToList() } };
        r.Post("api/AppointmentApi/GetUpcomingAppointments/{entityId}", c => Appointments(c.Rec().Appointments.Where(a => a.DatetimeUtc >= DateTime.UtcNow).OrderBy(a => a.DatetimeUtc)));
        r.Post("api/AppointmentApi/GetAppointment/{entityId}/{appointmentId}", c => Appointments(c.Rec().Appointments.Where(a => a.NoteSessionID == c.Id("appointmentId"))));

        r.Post("api/BabyApi/GetPregnancyBabies/{entityId}", c => new BabiesEnabledForTimelineResponseModel { Babies = c.Rec().Babies });
        r.Post("api/BabyApi/GetOverview/{entityId}/{linkedEntityId}/{entryNumberKey}", c =>
        {
            var owner = c.Rec();
            var baby = c.Linked(owner);
            var k = c.Num("entryNumberKey");
            var e = baby.Timeline?.GetEntry(k) ?? throw new Fail(404, "NotFound");
            var o = baby.BabyOverviews.FirstOrDefault(x => x.EntryNumberKey == k) ?? new BabiesContentModel
            {
                EntryNumberKey = k, EntryNumberDisplay = k, DayOfLifeText = e.EntryNumberDisplay, SummaryTitle = e.EntryDescriptor,
                FirstName = owner.Babies.FirstOrDefault(b => b.BabyEntityId == baby.EntityId)?.BabyFirstname, ShowBabyDiary = owner.Babies.Any(b => b.BabyEntityId == baby.EntityId)
            };
            o.EntryImageUploadTime = baby.Images.FirstOrDefault(i => i.EntryNumberKey == k)?.InsertedOn;
            return o;
        });

        r.Post("api/BabyDiaryApi/GetDiary/{entityId}/{babyEntityId}", c =>
        {
            var owner = c.Rec();
            var baby = c.Linked(owner, "babyEntityId");
            var diaryId = baby.Diary != null ? baby.EntityId : owner.Babies.FirstOrDefault(b => b.BabyEntityId == baby.EntityId)?.BabyDiaryEntityId ?? Guid.Empty;
            return new DiaryResponseModel { Diary = c.S.Records.GetValueOrDefault(diaryId)?.Diary ?? throw new Fail(404, "NotFound") };
        });
        r.Post("api/BabyDiaryApi/GetImage/{entityId}/{imageId}/{imageType}", c => FileOf(c));
        r.Post("api/BabyDiaryApi/GetVideoData/{entityId}/{videoId}", c =>
        {
            var rec = c.Rec();
            var id = c.Id("videoId");
            if (!c.S.Files.ContainsKey(id)) return new VideoData(false, "VideoNotFound");
            var q = c.Http.Request;
            return new VideoData(id, rec.EntityId, $"{q.Scheme}://{q.Host}/api/BabyDiaryApi/DownloadVideo/{rec.EntityId}/{id}", c.Token);
        });
        r.Get("api/BabyDiaryApi/DownloadVideo/{entityId}/{videoId}", c => FileOf(c, "videoId"));
    }

    /// <summary>A stored image or video: ImageData for POST, the raw bytes with Content-Disposition for GET.</summary>
    static object FileOf(Call c, string key = "imageId")
    {
        c.Rec();
        var id = c.Id(key);
        var f = c.S.Files.GetValueOrDefault(id) ?? throw new Fail(404, "NotFound");
        var ext = f.MimeType.StartsWith("video") ? ".mp4" : ".png";
        return c.Http.Request.Method == "GET" ? new Raw(f.Bytes, f.MimeType, id + ext)
            : new ImageData(id, f.MimeType, f.Bytes, ext, Enum.TryParse<NoteImageType>(c.Arg("imageType"), out var t) ? t : NoteImageType.FullSize);
    }

    // Conversations, recordings, contacts and team, inbox, registration, preferences, privacy,
    // questionnaires; reports and logs (new routes).
    static void MapCare(Routes r)
    {
        static SupportConversationType Type(Call c) => Enum.TryParse<SupportConversationType>(c.Arg("conversationType"), true, out var t) ? t : throw new Fail(404, "NotFound");
        r.Post("api/PregPlannerApi/GetSupportConversationList/{entityId}/{conversationType}", c =>
        {
            var t = Type(c);
            return new SupportConversationListContainer(t, $"{t} conversations", c.Rec().Conversations.Where(x => x.ConversationType == t).ToList());
        });
        r.Post("api/PregPlannerApi/GetSupportConversation/{entityId}/{conversationType}/{stamp?}", c =>
        {
            var rec = c.Rec();
            var t = Type(c);
            var mine = rec.Conversations.Where(x => x.ConversationType == t);
            if (c.Arg("stamp") != "") return mine.FirstOrDefault(x => x.NoteCreatedOnLocalUrlSafe == c.Arg("stamp")) ?? throw new Fail(404, "NotFound");
            // Without a time: the open conversation of that kind, or a new blank one.
            var tpl = c.S.Templates.Conversations.First(x => x.ConversationType == t);
            return mine.FirstOrDefault(x => x.IsEditable) ?? new SupportConversation(rec.EntityId, t, tpl.Title, null, null, true, Json.Clone(tpl.DIGViewModel));
        });
        r.Post("api/PregPlannerApi/SetSupportConversation/{entityId}", c =>
        {
            var rec = c.Rec();
            var b = c.Read<SupportConversation>();
            var old = b.NoteCreatedOnLocalUrlSafe == null ? null : rec.Conversations.FirstOrDefault(x => x.ConversationType == b.ConversationType && x.NoteCreatedOnLocalUrlSafe == b.NoteCreatedOnLocalUrlSafe);
            if (old is { IsEditable: false }) throw new Fail(400, "ConversationNotEditable");
            if (old != null) old.DIGViewModel = b.DIGViewModel;
            else rec.Conversations.Add(new SupportConversation(rec.EntityId, b.ConversationType, b.Title ?? c.S.Templates.Conversations.First(x => x.ConversationType == b.ConversationType).Title, State.Local(DateTime.UtcNow), null, true, b.DIGViewModel));
            return true;
        });

        // A reading outside the usual range is saved with a warning for the woman.
        static GenericSaveResponse Assess(DataItemGroupViewModel? dig)
        {
            int V(string id) => int.TryParse((dig?.Groups ?? []).SelectMany(g => g.Kids ?? []).OfType<MaternityDIGLine>().SelectMany(l => l.LineItems ?? []).FirstOrDefault(i => i?.Id == id)?.StoredStringWorking, out var v) ? v : 0;
            return V("SystolicBP") >= 140 || V("DiastolicBP") >= 90 || V("O2Saturations") is > 0 and < 95
                ? new GenericSaveResponse(true, "Your reading is outside the expected range. Please contact your maternity unit.", Severity.Warn)
                : new GenericSaveResponse(true, "Your recording has been saved.", Severity.OK);
        }
        r.Post("api/HealthRecordingApi/GetBloodPressureUrinalysisRecording/{entityId}/{stamp}", c =>
        {
            var rec = c.Rec();
            var appt = rec.Appointments.FirstOrDefault(a => State.Stamp(a.DatetimeUtc) == c.Arg("stamp")) ?? throw new Fail(404, "AppointmentNotFound");
            var tpl = c.S.Templates.BloodPressureUrinalysis;
            return rec.BpUrinalysis.FirstOrDefault(x => x.AppointmentDateTimeUTC == appt.DatetimeUtc)
                ?? new BloodPressureUrinalysisRecording(rec.EntityId, tpl.Title, Json.Clone(tpl.DIGViewModel), appt.DatetimeUtc > DateTime.UtcNow, appt.DatetimeUtc);
        });
        r.Post("api/HealthRecordingApi/SetBloodPressureUrinalysisRecording/{entityId}", c =>
        {
            var rec = c.Rec();
            var b = c.Read<BloodPressureUrinalysisRecording>();
            if (!rec.Appointments.Any(a => a.DatetimeUtc == b.AppointmentDateTimeUTC)) throw new Fail(404, "AppointmentNotFound");
            rec.BpUrinalysis.RemoveAll(x => x.AppointmentDateTimeUTC == b.AppointmentDateTimeUTC);
            b.EntityId = rec.EntityId;
            rec.BpUrinalysis.Add(b);
            return true;
        });
        r.Post("api/HealthRecordingApi/GetHypertensiveRecordingList/{entityId}", c => c.Rec().Hypertensive ?? throw new Fail(404, "NotFound"));
        r.Post("api/HealthRecordingApi/GetHypertensiveRecording/{entityId}/{stamp?}", c =>
        {
            var rec = c.Rec();
            var tpl = c.S.Templates.Hypertensive;
            if (c.Arg("stamp") == "") return new HypertensiveBloodPressureRecording(rec.EntityId, tpl.Title, Json.Clone(tpl.DIGViewModel), true, null, tpl.AvailableFromTimeLocal, tpl.AvailableToTimeLocal);
            return rec.Hypertensive?.Recordings?.FirstOrDefault(x => x.NoteCreatedOnUtcUrlSafe == c.Arg("stamp")) ?? throw new Fail(404, "NotFound");
        });
        r.Post("api/HealthRecordingApi/SetHypertensiveRecording/{entityId}", c =>
        {
            var l = c.Rec().Hypertensive ?? throw new Fail(404, "NotFound");
            var b = c.Read<HypertensiveBloodPressureRecording>();
            var old = l.Recordings?.FirstOrDefault(x => b.NoteDateTimeUtc != null && x.NoteCreatedOnUtcUrlSafe == State.Stamp(b.NoteDateTimeUtc));
            if (old == null && !l.AllowNewRecordings) return new GenericSaveResponse(false, "New recordings are not being accepted.", Severity.Warn);
            if (old is { IsEditable: false }) return new GenericSaveResponse(false, "This recording can no longer be changed.", Severity.Warn);
            if (old != null) old.DIGViewModel = b.DIGViewModel;
            else l.Recordings = [.. l.Recordings ?? [], new HypertensiveBloodPressureRecording(c.Id("entityId"), b.Title ?? c.S.Templates.Hypertensive.Title, b.DIGViewModel, false, DateTime.UtcNow, b.AvailableFromTimeLocal, b.AvailableToTimeLocal)];
            return Assess(b.DIGViewModel);
        });
        r.Post("api/HealthRecordingApi/GetPulseOximetryRecordingList/{entityId}", c => c.Rec().PulseOximetry ?? throw new Fail(404, "NotFound"));
        r.Post("api/HealthRecordingApi/GetPulseOximetryRecording/{entityId}/{stamp?}", c =>
        {
            var rec = c.Rec();
            var tpl = c.S.Templates.PulseOximetry;
            if (c.Arg("stamp") == "") return new PulseOximetryRecording(rec.EntityId, tpl.Title, Json.Clone(tpl.DIGViewModel), true, null);
            return rec.PulseOximetry?.Recordings?.FirstOrDefault(x => x.NoteCreatedOnUtcUrlSafe == c.Arg("stamp")) ?? throw new Fail(404, "NotFound");
        });
        r.Post("api/HealthRecordingApi/SetPulseOximetryRecording/{entityId}", c =>
        {
            var l = c.Rec().PulseOximetry ?? throw new Fail(404, "NotFound");
            var b = c.Read<PulseOximetryRecording>();
            var old = l.Recordings?.FirstOrDefault(x => b.NoteDateTimeUtc != null && x.NoteCreatedOnUtcUrlSafe == State.Stamp(b.NoteDateTimeUtc));
            if (old == null && !l.AllowNewRecordings) return new GenericSaveResponse(false, "New recordings are not being accepted.", Severity.Warn);
            if (old is { IsEditable: false }) return new GenericSaveResponse(false, "This recording can no longer be changed.", Severity.Warn);
            if (old != null) old.DIGViewModel = b.DIGViewModel;
            else l.Recordings = [.. l.Recordings ?? [], new PulseOximetryRecording(c.Id("entityId"), b.Title ?? c.S.Templates.PulseOximetry.Title, b.DIGViewModel, false, DateTime.UtcNow)];
            return Assess(b.DIGViewModel);
        });

        r.Post("api/HospitalContactsApi/GetMaternityContacts/{entityId}", c => c.Rec().Contacts);
        r.Post("api/HospitalContactsApi/GetNeonatalContacts/{entityId}", c => c.Rec().Contacts);
        r.Map(["GET", "POST"], "HospitalContacts/GetProfileImage/{entityId}/{imageId}/{imageType}", c => FileOf(c), anonymous: false);
        r.Post("api/SupportTeamApi/GetSupportTeam/{entityId}", c => c.Rec().SupportTeam);
        r.Post("api/SupportTeamApi/GetImage/{entityId}/{imageId}", c => FileOf(c));

        r.Post("api/MessageInboxApi/GetMessageInbox/{entityId}", c => c.Rec().Messages.Where(m => m.UserId == c.U.Id).OrderByDescending(m => m.ReceivedOn).ToList());
        r.Post("api/MessageInboxApi/MarkMessageAsRead/{entityId}", c =>
        {
            var id = c.Read<long>();
            var m = c.Rec().Messages.FirstOrDefault(x => x.Id == id && x.UserId == c.U.Id);
            if (m != null) m.IsRead = true;
            return m != null;
        });

        r.Post("api/MothersRegistrationApi/GetMaternityRecordBookedDetails/{entityId}", c => new BookedDetails(c.Rec().Booked));
        r.Post("api/MothersRegistrationApi/GetMotherRegistrationDetails/{entityId}", c => new MotherRegistrationDetailsResponseModel { Container = c.Rec().Registration });
        r.Post("api/MothersRegistrationApi/SetMotherRegistrationDetails/{entityId}", c =>
        {
            var reg = c.Rec().Registration;
            if (reg == null || reg.DigIsReadOnly) throw new Fail(400, "RegistrationDetailsReadOnly");
            reg.DIGViewModel = c.Read<MaternityNotesMotherRegistrationContainer>().DIGViewModel;
            return true;
        });
        r.Post("api/PreferencesApi/GetMaternityPreferences/{entityId}", c => new PreferencesResponseModel { Container = c.Rec().Preferences });
        r.Post("api/PreferencesApi/GetNeonatalPreferences/{entityId}", c => new PreferencesResponseModel { Container = c.Rec().Preferences });
        r.Post("api/PrivacyNoticeApi/GetPrivacyNotice/{culture}", c =>
        {
            // Once fetched, the notice has been shown: AppInit stops asking for it.
            c.U.ShowPrivacyNoticePrompt = false;
            return c.S.PrivacyNotices.GetValueOrDefault(c.Arg("culture")) ?? c.S.PrivacyNotices["en"];
        });

        static QuestionnaireContainer Questionnaire(Record rec, string? type) => rec.Questionnaires.FirstOrDefault(q => State.Same(q.Questionnaire.QuestionnaireType, type)) ?? throw new Fail(404, "NotFound");
        r.Post("api/QuestionnaireApi/CheckAvailableQuestionnaires/{entityId}", c => new AvailableQuestionnaires { Questionnaires = c.Rec().Questionnaires.Select(q => q.Questionnaire).ToList() });
        r.Post("api/QuestionnaireApi/GetQuestionnaireDetails/{entityId}/{type}", c => new QuestionnaireResponseModel { Container = Questionnaire(c.Rec(), c.Arg("type")) });
        r.Post("api/QuestionnaireApi/SetQuestionnaireDetails/{entityId}", c =>
        {
            var b = c.Read<QuestionnaireContainer>();
            var q = Questionnaire(c.Rec(), b.Questionnaire?.QuestionnaireType);
            if (!q.Questionnaire.IsEditable()) throw new Fail(400, "QuestionnaireNotEditable");
            q.DIGViewModel = b.DIGViewModel;
            q.Questionnaire.HasBeenSubmitted = true;
            return true;
        });

        object ReportTypes(Call c)
        {
            var rec = c.Rec();
            return rec.ReportTypes.Select(t => new ReportTypeDetailsResponseModel(t.ReportTypeId, t.ReportMode, t.Title, t.Order, rec.Reports.Where(x => x.ReportTypeId == t.ReportTypeId)
                .Select(x => new ReportSummaryResponseModel(x.EntityId, x.ReportTypeId, x.Name, x.CreatedOnUtc, x.CreatedOnLocalFormatted, x.Order, x.Version, x.ReportQueryId, x.ReportDate)).ToList())).ToList();
        }
        object Report(Call c) => c.Rec().Reports.Where(x => x.ReportTypeId == c.Arg("reportTypeId") && (c.Arg("reportQueryId") == "" || x.ReportQueryId?.ToString() == c.Arg("reportQueryId")))
            .OrderByDescending(x => x.Version).FirstOrDefault() ?? throw new Fail(404, "NotFound");
        r.Post("api/ReportApi/GetMaternityReportTypes/{entityId}", ReportTypes);
        r.Post("api/ReportApi/GetNeonatalReportTypes/{entityId}", ReportTypes);
        r.Post("api/ReportApi/GetMaternityReport/{entityId}/{reportTypeId}/{reportQueryId?}", Report);
        r.Post("api/ReportApi/GetNeonatalReport/{entityId}/{reportTypeId}/{reportQueryId?}", Report);
        r.Post("api/ReportApi/GetReportRendererCss/{entityId}", c =>
        {
            c.Rec();
            return new FileModel { Bytes = Encoding.UTF8.GetBytes(c.S.ReportCss), Filename = "report-renderer.css" };
        });

        // Logs are accepted signed in or not: the app logs during registration too.
        r.Post("api/LogApi/UploadActivityLogs", c =>
        {
            var l = c.Read<List<ActivityLogModel>>();
            c.S.ActivityLogs.AddRange(l);
            Console.WriteLine($"[PortalServer] {l.Count} activity log(s): {string.Join(", ", l.Select(x => x.ActivityType))}");
            return true;
        }, anonymous: true);
        r.Post("api/LogApi/UploadExceptionLogs", c =>
        {
            var l = c.Read<List<ExceptionLogModel>>();
            c.S.ExceptionLogs.AddRange(l);
            Console.WriteLine($"[PortalServer] {l.Count} exception log(s): {string.Join(" | ", l.Select(x => x.Description))}");
            return true;
        }, anonymous: true);
    }

    // Leaflets, reference library and glossary.
    static void MapLibrary(Routes r)
    {
        r.Post("api/LeafletsApi/GetMaternityKnibbletGroups/{entityId}", c => { c.Rec(); return c.S.MaternityKnibbletGroups; });
        r.Post("api/LeafletsApi/GetNeonatalKnibbletGroupsV2/{entityId}", c => { c.Rec(); return c.S.NeonatalKnibbletGroups; });
        static Library Library(Call c) => c.S.Libraries.FirstOrDefault(l => l.Id == c.Id("libraryId")) ?? throw new Fail(404, "LibraryNotFound");
        r.Get("api/LeafletsApi/GetLeafletLibraryItems/{libraryId}/{entityId}", c => { c.Rec(); return c.S.LeafletItems(Library(c).Root, c.Query("lang"), c.Query("searchText")); });
        r.Get("api/LeafletsApi/GetLeafletLibraryLanguages/{libraryId}/{entityId}", c => { c.Rec(); return c.S.InTree(Library(c).Root).Select(k => k.LanguageCode).Distinct().ToList(); });

        // Only items changed since the client's copy (its lastUpdatedUtc) are sent; the client keeps its copy of the rest.
        r.Post("api/v1/ReferenceLibraryApi/GetKnibblets/{entityId}", c =>
        {
            c.Rec();
            return c.Read<List<ClientKnibbletRequest>>().Select(q => (q, k: c.S.FindKnibblet(q.Id))).Where(x => x.k != null && x.k.LastUpdatedUtc > x.q.LastUpdatedUtc).Select(x => x.k).DistinctBy(k => k!.Id).ToList();
        });
        r.Post("api/v1/ReferenceLibraryApi/DownloadLibraryTrees/{entityId}", c =>
        {
            c.Rec();
            return c.Read<List<ClientLibraryRequest>>().Select(q => (q, l: c.S.Libraries.FirstOrDefault(l => l.Id == q.Id))).Where(x => x.l != null && x.l.LastUpdatedUtc > x.q.LastUpdatedUtc).Select(x => x.l).DistinctBy(l => l!.Id).ToList();
        });
        r.Post("api/v1/ReferenceLibraryApi/SearchKnibblets/{entityId}", c => { c.Rec(); return c.S.Search(c.Read<KnibbletSearchParams>()); });
        r.Post("api/v1/ReferenceLibraryApi/GetHeadingTrees/{entityId}", c =>
        {
            c.Rec();
            return c.Read<List<ClientHeadingRequest>>().Select(q => (q, h: c.S.Heading(q.Id))).Where(x => x.h != null && x.h.LastUpdatedUtc > x.q.LastUpdatedUtc).Select(x => x.h).DistinctBy(h => h!.Id).ToList();
        });

        static List<Guid> Glossaries(Record rec) => rec.Preferences?.CareLocationPreferences?.GlossaryLibraryIds ?? [];
        r.Get("api/GlossaryApi/GetPortalIsSupported/{entityId}/{isMaternity}", c => Glossaries(c.Rec()).Count > 0 && c.S.GlossaryLanguages.Count > 1);
        r.Get("api/GlossaryApi/GetSupportedGlossaryLanguages/{entityId}", c => { c.Rec(); return c.S.GlossaryLanguages; });
        r.Get("api/GlossaryApi/GetTermsForLanguage/{entityId}/{isMaternity}/{languageCode}", c =>
        {
            var libraries = Glossaries(c.Rec());
            return c.S.Knibblets.Where(k => State.Same(k.LanguageCode, c.Arg("languageCode")) && (k.RelatedLibraryIds ?? []).Any(libraries.Contains)).OrderBy(k => k.Title).ToList();
        });
    }
}
