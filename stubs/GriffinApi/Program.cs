// Stand-in for the Pegasus Griffin back end (the REST server behind URLs.cs / ApiServices), which cannot be had
// here. Program.cs: every call of ApiServices (the addresses URLs.cs names), answering the envelope {Success, Result, ResultMessage,
// Data}, plus the hosted card pages (ClientV2/CreateCardHpp, EditCardHpp). State is in memory (Store.cs).
// Start: dotnet run --project stubs/GriffinApi --urls http://127.0.0.1:5080
using System.Globalization;
using System.Net;
using System.Security.Cryptography;
using System.Text.Json;
using GriffinApi;
using Pegasus.Griffin.ParkingMeterRates.Services;

var store = Store.Load(Path.Combine(AppContext.BaseDirectory, "seed.json"));
var rates = new ParkingMeterRatesServices();
var builder = WebApplication.CreateBuilder(args);
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
var app = builder.Build();

#region Plumbing
// Each route runs under one lock: reads its body first, then finds the client from the token when it needs one.
void Api(string verb, string path, Func<Ctx, object> handler, bool auth = true) =>
    app.MapMethods(path, [verb], async (HttpContext http) =>
    {
        var x = new Ctx(http, await new StreamReader(http.Request.Body).ReadToEndAsync());
        Env env;
        lock (store)
        {
            try
            {
                x.Client = FindClient(x);
                if (auth && x.Client == null) throw new ApiError(R.TOKEN_INCORRECT, "Your session has expired. Please log in again.");
                var result = handler(x);
                env = result as Env ?? new Env(true, 0, null, result);
            }
            catch (ApiError e) { env = new Env(false, e.Code, e.Message, null); }
            catch (JsonException) { env = new Env(false, R.FIELD_INCORRECT, "The request data is not valid.", null); }
            catch (Exception e) { env = new Env(false, R.UNEXPECTED_ERROR, e.Message, null); }
        }
        return Results.Json(env, Store.Json);
    });

// Token from "Authorization: Bearer", else from tokenId in the query (the card pages); a clientId beside it must match.
Client FindClient(Ctx x)
{
    var auth = x.Http.Request.Headers.Authorization.ToString();
    var token = auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? auth[7..].Trim() : x.Q("tokenId");
    if (token == null || !store.Tokens.TryGetValue(token, out var t) || t.Expires < DateTime.Now) return null;
    var clientId = x.Q("clientId");
    return clientId != null && clientId != t.ClientId.ToString() ? null : store.Clients.FirstOrDefault(c => c.ClientId == t.ClientId);
}

ApiError NotFound(string what) => new(R.ENTITY_NOTFOUND, what);
#endregion

#region Session and account
Api("POST", "LoginV2/Authenticate", x =>
{
    var r = x.Body<LoginReq>();
    var c = store.Clients.FirstOrDefault(c => string.Equals(c.Email, r.Login?.Trim(), StringComparison.OrdinalIgnoreCase));
    if (c == null || c.Password != Store.Hash(r.Password)) throw new ApiError(R.LOGIN_INCORRECT, "The e-mail or the password is not correct.");
    if (!string.IsNullOrEmpty(r.TokenPush) && r.TokenPush != c.TokenPush) Console.WriteLine($"[push] notifications for {c.Email} go to device {r.TokenPush}");
    c.TokenPush = r.TokenPush ?? c.TokenPush;
    var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
    var expires = DateTime.Now.AddDays(30);
    store.Tokens[token] = (c.ClientId, expires);
    var data = new { CurrentToken = token, TokenExpiresOn = expires.ToString("yyyy-MM-ddTHH:mm:ss"), CultureId = c.CultureId ?? "", c.ClientId, Version = store.Seed.MinVersion };
    if (c.MustChangePassword) return new Env(true, R.MUST_CHANGE_PASSWORD, "You must change your password.", data);
    if (new[] { c.Name, c.Surname, c.DocumentIdentifier, c.Telephone, c.PostalCode }.Any(string.IsNullOrWhiteSpace) || c.CityId == 0)
        return new Env(true, R.MUST_UPDATE_DATA, "Please complete your personal data.", data);
    return data;
}, auth: false);

Api("POST", "LoginV2/Recover", x =>
{
    var email = x.Body<RecoverReq>().Email?.Trim();
    var c = store.Clients.FirstOrDefault(c => string.Equals(c.Email, email, StringComparison.OrdinalIgnoreCase)) ?? throw new ApiError(R.CLIENT_NOT_FOUND, "There is no account with this e-mail.");
    var temporary = "Pg" + RandomNumberGenerator.GetInt32(100000, 1000000);
    c.Password = Store.Hash(temporary);
    c.MustChangePassword = true;
    Console.WriteLine($"[e-mail to {c.Email}] Your temporary password is {temporary}. You will be asked to change it when you log in.");
    return null;
}, auth: false);

Api("POST", "ClientV2", x =>
{
    var r = x.Body<ClientReq>();
    var email = r.Login?.Trim();
    if (string.IsNullOrEmpty(email) || !email.Contains('@') || !email.Contains('.')) throw new ApiError(R.FIELD_INCORRECT, "The e-mail is not valid.");
    if (store.Clients.Any(c => string.Equals(c.Email, email, StringComparison.OrdinalIgnoreCase))) throw new ApiError(R.CLIENT_DUPLICATE, "An account with this e-mail already exists.");
    Store.CheckPassword(r.Password);
    var c = new Client { ClientId = store.NewId(), Email = email, Password = Store.Hash(r.Password), CultureId = r.CultureId };
    Profile(c, r);
    c.Settings[3] = r.Mailing ?? false;
    c.Message = new Msg { MessageId = store.NewId(), Title = store.Seed.WelcomeMessage.Title, Message = store.Seed.WelcomeMessage.Message, StartDisplayDateUTC = DateTime.UtcNow };
    store.Clients.Add(c);
    Console.WriteLine($"[e-mail to {c.Email}] Welcome, {c.Name}. Your account number is {c.ClientId}.");
    return null;
}, auth: false);

// Checks and copies the personal data that registration and the profile share.
void Profile(Client c, ClientReq r)
{
    if (string.IsNullOrWhiteSpace(r.Name) || string.IsNullOrWhiteSpace(r.Surname)) throw new ApiError(R.FIELD_EMPTY, "Fill in your name and surname.");
    if (string.IsNullOrWhiteSpace(r.DocumentIdentifier)) throw new ApiError(R.DNI_REQUIRED, "Fill in your identity document.");
    if (string.IsNullOrWhiteSpace(r.Telephone)) throw new ApiError(R.CLIENT_TELEPHONE_REQUIRED, "Fill in your telephone.");
    if (string.IsNullOrWhiteSpace(r.PostalCode)) throw new ApiError(R.CLIENT_POSTALCODE_REQUIRED, "Fill in your postal code.");
    if (r.BirthDate == default || r.BirthDate > DateTime.Today.AddYears(-18)) throw new ApiError(R.CLIENT_BIRTHDATE_REQUIRED, "You must be at least 18 years old.");
    store.CheckPlace(r.CountryId, r.ProvinceId, r.CityId);
    (c.Name, c.Surname, c.DocumentIdentifier, c.Telephone, c.PostalCode, c.BirthDate) = (r.Name.Trim(), r.Surname.Trim(), r.DocumentIdentifier.Trim(), r.Telephone.Trim(), r.PostalCode.Trim(), r.BirthDate.Date);
    (c.CountryId, c.ProvinceId, c.CityId, c.StudentId, c.UniversityId) = (r.CountryId, r.ProvinceId, r.CityId, r.StudentId, r.UniversityId);
}

Api("GET", "ClientV2/Version", x => store.Seed.MinVersion, auth: false);
Api("GET", "ClientV2", x => x.Client);
Api("PUT", "ClientV2", x =>
{
    var r = x.Body<ClientReq>();
    var email = r.Email?.Trim();
    if (string.IsNullOrEmpty(email) || !email.Contains('@')) throw new ApiError(R.FIELD_INCORRECT, "The e-mail is not valid.");
    if (store.Clients.Any(c => c != x.Client && string.Equals(c.Email, email, StringComparison.OrdinalIgnoreCase))) throw new ApiError(R.CLIENT_DUPLICATE, "Another account already uses this e-mail.");
    Profile(x.Client, r);
    x.Client.Email = email;
    if (r.Mailing != null) x.Client.Settings[3] = r.Mailing.Value;
    return null;
});
Api("PUT", "ClientV2/Language", x =>
{
    var culture = x.Body<LanguageReq>().CultureId;
    if (culture is not ("es-ES" or "en-GB" or "ro-RO")) throw new ApiError(R.FIELD_INCORRECT, "This language is not available.");
    x.Client.CultureId = culture;
    return null;
});
// A client without billing data gets an empty record in the client's own country (an empty tax number).
Api("GET", "ClientV2/Billing", x => x.Client.Billing is { } b
    ? new { b.Name, b.DocumentIdentifier, b.Address, b.PostalCode, City = b.CityId, Province = b.ProvinceId, Region = 0, Country = b.CountryId, b.TradeRegisterNumber }
    : new { Name = "", DocumentIdentifier = "", Address = "", PostalCode = "", City = 0, Province = 0, Region = 0, Country = x.Client.CountryId, TradeRegisterNumber = "" });
Api("PUT", "ClientV2/Billing", x =>
{
    var b = x.Body<Billing>();
    if (string.IsNullOrWhiteSpace(b.Name) || string.IsNullOrWhiteSpace(b.DocumentIdentifier)) throw new ApiError(R.DNI_REQUIRED, "Fill in the name and the tax number for the invoices.");
    if (string.IsNullOrWhiteSpace(b.Address) || string.IsNullOrWhiteSpace(b.PostalCode)) throw new ApiError(R.INVOICE_ADDRESS_REQUIRED, "Fill in the invoice address.");
    store.CheckPlace(b.CountryId, b.ProvinceId, b.CityId);
    x.Client.Billing = b;
    return null;
});
int SettingId(Ctx x) => x.I("SettingId") is var id and >= 1 and <= 12 ? id : throw new ApiError(R.FIELD_INCORRECT, "Unknown setting.");
Api("GET", "ClientV2/Setting", x => x.Client.Settings[SettingId(x)]);
Api("PUT", "ClientV2/Setting", x =>
{
    x.Client.Settings[SettingId(x)] = bool.TryParse(x.Q("Value"), out var v) ? v : throw new ApiError(R.FIELD_INCORRECT, "Value must be true or false.");
    return null;
});
Api("PUT", "ClientV2/Rating", x =>
{
    var r = x.Body<Rating>();
    if (r.RatingChoice is not ("SI" or "NO" or "NUNCA")) throw new ApiError(R.FIELD_INCORRECT, "Unknown rating choice.");
    x.Client.Rating = r;
    return null;
});
Api("GET", "ClientV2/Rating", x => x.Client.Rating);
Api("GET", "ClientV2/Message", x =>
{
    var m = x.Client.Message;
    x.Client.Message = null;
    return m;
});
Api("GET", "ClientV2/Check", x => new { Version = store.Seed.MinVersion, ShowMessage = x.Client.Message != null });
Api("PUT", "ClientV2/Pass", x =>
{
    var r = x.Body<PassReq>();
    if (x.Client.Password != Store.Hash(r.OldPassword)) throw new ApiError(R.PASSWORD_INCORRECT, "The current password is not correct.");
    Store.CheckPassword(r.NewPassword);
    x.Client.Password = Store.Hash(r.NewPassword);
    x.Client.MustChangePassword = false;
    return null;
});
Api("DELETE", "ClientV2/SignOut", x =>
{
    int id = x.Client.ClientId;
    if (store.Charges.Any(k => k.ClientId == id && k.EndDate == null)) throw new ApiError(R.CLIENT_WITH_CHARGES, "Stop your charge before deleting the account.");
    store.Clients.Remove(x.Client);
    foreach (var t in store.Tokens.Where(t => t.Value.ClientId == id).ToList()) store.Tokens.Remove(t.Key);
    store.Cards.RemoveAll(o => o.ClientId == id); store.Plates.RemoveAll(o => o.ClientId == id); store.Exclusions.RemoveAll(o => o.ClientId == id);
    store.Contracts.RemoveAll(o => o.ClientId == id); store.Purchases.RemoveAll(o => o.ClientId == id); store.Invoices.RemoveAll(o => o.ClientId == id);
    store.Transits.RemoveAll(o => o.ClientId == id); store.MeterTransits.RemoveAll(o => o.ClientId == id); store.Fines.RemoveAll(o => o.ClientId == id);
    store.Charges.RemoveAll(o => o.ClientId == id);
    Console.WriteLine($"[account] client {id} ({x.Client.Email}) deleted");
    return null;
});
Api("GET", "ClientV2/AssociatedEntities", x => store.Seed.AssociatedEntities);
#endregion

#region Cards (the hosted card page is a plain HTML form)
Api("GET", "ClientV2/Cards", x => store.Cards.Where(k => k.ClientId == x.Client.ClientId).ToList());
Api("DELETE", "ClientV2/Cards", x =>
{
    var card = store.Cards.FirstOrDefault(k => k.ClientId == x.Client.ClientId && k.ClientsCardId == x.L("ClientsCardId")) ?? throw NotFound("The card does not exist.");
    if (store.Plates.Any(p => p.ClientsCardId == card.ClientsCardId)) throw new ApiError(R.CLIENT_WITH_PLATES, "Move or delete the plates paid with this card first.");
    store.Cards.Remove(card);
    return null;
});

foreach (var (path, edit) in new[] { ("ClientV2/CreateCardHpp", false), ("ClientV2/EditCardHpp", true) })
    app.MapMethods(path, ["GET", "POST"], async (HttpContext http) =>
    {
        var x = new Ctx(http, "");
        if (http.Request.HasFormContentType) x.FormData = await http.Request.ReadFormAsync();
        lock (store)
        {
            var c = FindClient(x);
            if (c == null) return Page("Your session has expired. Please log in again in the app.");
            Card card = null;
            if (edit && (card = store.Cards.FirstOrDefault(k => k.ClientId == c.ClientId && k.ClientsCardId.ToString() == x.Q("cardId"))) == null)
                return Page("The card does not exist.");
            if (x.FormData == null) return Form(card, null);
            var number = new string((x.Form("CardNumber") ?? "").Where(char.IsAsciiDigit).ToArray());
            var exp = (x.Form("ExpDate") ?? "").Replace("/", "").Trim();
            if (number.Length < 13 || number.Length > 19 || !Luhn(number)) return Form(card, "The card number is not valid.");
            if (exp.Length != 4 || !int.TryParse(exp[..2], out var mm) || mm < 1 || mm > 12 || !int.TryParse(exp[2..], out var yy)
                || new DateTime(2000 + yy, mm, 1).AddMonths(1) <= DateTime.Now) return Form(card, "The expiry date is not valid or has passed (MM/YY).");
            if (!((x.Form("Cvv") ?? "").Length is 3 or 4 && x.Form("Cvv").All(char.IsAsciiDigit))) return Form(card, "The security code is not valid.");
            card ??= new Card { ClientId = c.ClientId, ClientsCardId = store.NewId() };
            (card.ClientsCardNumber, card.Expiration) = (number[^4..], exp);
            if (!store.Cards.Contains(card)) store.Cards.Add(card);
            store.Plates.Where(p => p.ClientsCardId == card.ClientsCardId).ToList().ForEach(p => p.Tarjeta = card.ClientsCardNumber);
            return Page($"The card **** **** **** {card.ClientsCardNumber} has been saved. You can go back to the app.");
        }
    });

static bool Luhn(string digits) =>
    digits.Reverse().Select((ch, i) => (ch - '0') * (i % 2 == 1 ? 2 : 1)).Sum(d => d > 9 ? d - 9 : d) % 10 == 0;

static IResult Page(string body) => Results.Content(
    $"<!DOCTYPE html><html><head><meta charset=\"utf-8\"><meta name=\"viewport\" content=\"width=device-width\"><title>Card</title></head><body>{body}</body></html>", "text/html; charset=utf-8");

// The form posts back to the same address (its query carries tokenId, clientId and cardId).
static IResult Form(Card card, string error) => Page(
    $"<h3>{(card == null ? "Add a payment card" : $"Change the card **** {card.ClientsCardNumber}")}</h3>" +
    (error == null ? "" : $"<p style=\"color:red\">{WebUtility.HtmlEncode(error)}</p>") +
    "<form method=\"post\"><p><label>Card number<br><input name=\"CardNumber\" inputmode=\"numeric\" autocomplete=\"cc-number\"></label></p>" +
    "<p><label>Expiry (MM/YY)<br><input name=\"ExpDate\" placeholder=\"MM/YY\"></label></p>" +
    "<p><label>Security code<br><input name=\"Cvv\" inputmode=\"numeric\"></label></p>" +
    "<p><button type=\"submit\">Save card</button></p></form>");
#endregion

#region Plates and car-park exclusions
Api("GET", "PlatesV2", x => store.Plates.Where(p => p.ClientId == x.Client.ClientId).ToList());
Api("POST", "PlatesV2", x => SavePlate(x.Client, x.Body<Plate>(), null));
Api("PUT", "PlatesV2", x =>
{
    var r = x.Body<Plate>();
    return SavePlate(x.Client, r, store.OwnPlate(x.Client, r.ClientsPlateId));
});

object SavePlate(Client c, Plate r, Plate plate)
{
    var number = new string((r.ClientsPlateNumber ?? "").ToUpperInvariant().Where(char.IsAsciiLetterOrDigit).ToArray());
    if (number.Length < 5 || number.Length > 12) throw new ApiError(R.PLATE_INVALID, "The licence plate is not valid.");
    var other = store.Plates.FirstOrDefault(p => p.ClientsPlateNumber == number && p != plate);
    if (other != null) throw other.ClientId == c.ClientId ? new ApiError(R.PLATE_DUPLICATE, "You already have this licence plate.") : new ApiError(R.PLATE_IN_USE, "This licence plate belongs to another account.");
    var card = store.Cards.FirstOrDefault(k => k.ClientId == c.ClientId && k.ClientsCardId == r.ClientsCardId) ?? throw NotFound("Choose one of your cards.");
    if (r.AssociatedEntityMember && (string.IsNullOrWhiteSpace(r.AssociatedEntityMemberId) || store.Seed.AssociatedEntities.All(e => e.AssociatedEntityId != r.AssociatedEntityId)))
        throw new ApiError(R.FIELD_EMPTY, "Choose the entity and fill in your member number.");
    if (plate == null && store.Plates.Count(p => p.ClientId == c.ClientId) >= 5) throw new ApiError(R.PLATE_MAX_PERMITED, "You can have at most 5 licence plates.");
    if (plate != null && plate.ClientsPlateNumber != number && store.Transits.Any(t => t.ClientsPlateId == plate.ClientsPlateId && t.ExitDate == null))
        throw new ApiError(R.PLATE_TRANSIT, "The vehicle is inside a car park; its plate cannot change now.");
    bool first = plate == null && !c.Seeded;
    plate ??= new Plate { ClientId = c.ClientId, ClientsPlateId = store.NewId() };
    // A membership that changes waits again for the entity to verify it (0 not verified).
    var member = r.AssociatedEntityMember ? (r.AssociatedEntityId, r.AssociatedEntityMemberId.Trim()) : (0, "");
    if (member != (plate.AssociatedEntityId, plate.AssociatedEntityMemberId)) plate.AssociatedEntityMemberStatusId = 0;
    (plate.AssociatedEntityMember, plate.AssociatedEntityId, plate.AssociatedEntityMemberId) = (r.AssociatedEntityMember, member.Item1, member.Item2);
    (plate.ClientsPlateNumber, plate.ClientsCardId, plate.Tarjeta) = (number, card.ClientsCardId, card.ClientsCardNumber);
    plate.QR = "GRF" + Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes($"{c.ClientId}:{plate.ClientsPlateId}:{number}")))[..20];
    if (!store.Plates.Contains(plate)) store.Plates.Add(plate);
    if (first) store.SeedActivity(c, plate);
    return null;
}

Api("DELETE", "PlatesV2", x =>
{
    var plate = store.OwnPlate(x.Client, x.L("ClientsPlateId"));
    if (store.Transits.Any(t => t.ClientsPlateId == plate.ClientsPlateId && t.ExitDate == null)) throw new ApiError(R.PLATE_TRANSIT, "The vehicle is inside a car park; try again when it has left.");
    store.Plates.Remove(plate);
    store.Exclusions.RemoveAll(e => e.ClientsPlateId == plate.ClientsPlateId);
    return null;
});
Api("GET", "PlatesV2/InPark", x => store.Transits.Where(t => t.ClientId == x.Client.ClientId && t.ExitDate == null)
    .Select(t => store.Plates.FirstOrDefault(p => p.ClientsPlateId == t.ClientsPlateId) is { } p ? Store.With(p, "CarParkId", t.Park.CarParkId) : null)
    .Where(p => p != null).ToList());
Api("GET", "TransitsV2/Open", x => store.Transits.Any(t => t.ClientId == x.Client.ClientId && t.ExitDate == null));

Api("GET", "ClientV2/CarParkException", x =>
{
    var (items, max) = Store.Page(store.Exclusions.Where(e => e.ClientId == x.Client.ClientId).OrderBy(e => e.CarParkName).ThenBy(e => e.ClientsPlateNumber), x.I("CurrentReg"), x.I("RegsByPage"));
    return new { Exceptions = items, MaxPages = max };
});
Api("POST", "ClientV2/CarParkException", x =>
{
    var park = store.Seed.CarParks.FirstOrDefault(p => p.CarParkId == x.I("CarParkId")) ?? throw NotFound("The car park does not exist.");
    var plate = store.OwnPlate(x.Client, x.L("ClientsPlateId"));
    if (store.Exclusions.Any(e => e.CarParkId == park.CarParkId && e.ClientsPlateId == plate.ClientsPlateId)) throw new ApiError(R.FIELD_INCORRECT, "This car park is already excluded for this plate.");
    store.Exclusions.Add(new Exclusion { ClientId = x.Client.ClientId, Id = store.NewId(), CarParkId = park.CarParkId, CarParkName = park.Name, ClientsPlateId = plate.ClientsPlateId, ClientsPlateNumber = plate.ClientsPlateNumber });
    return null;
});
Api("DELETE", "ClientV2/CarParkException", x =>
    store.Exclusions.RemoveAll(e => e.ClientId == x.Client.ClientId && e.CarParkId == x.I("CarParkId") && e.ClientsPlateId == x.L("ClientsPlateId")) > 0
        ? null : throw NotFound("This car park is not excluded for this plate."));
#endregion

#region Stays, purchases and invoices
Api("GET", "TransitsV2", x =>
{
    var (from, to) = (x.D("StartDate", DateTime.Today.AddDays(-30)), x.D("EndDate", DateTime.Now));
    var (items, max) = Store.Page(store.Transits.Where(t => t.ClientId == x.Client.ClientId && t.EntryDate >= from && t.EntryDate <= to).OrderByDescending(t => t.EntryDate), x.I("CurrentReg"), x.I("RegsByPage"));
    return new { Transits = items, MaxPages = max };
});
Api("POST", "ClientV2/BlockTransit", x =>
{
    var t = store.Transits.FirstOrDefault(t => t.ClientId == x.Client.ClientId && t.TransitId == x.L("TransitId")) ?? throw NotFound("The stay does not exist.");
    if (t.ExitDate != null) throw new ApiError(R.FIELD_INCORRECT, "Only a vehicle that is still inside can be locked.");
    if (t.Locked) throw new ApiError(R.FIELD_INCORRECT, "This stay is already locked.");
    t.Locked = true;
    return null;
});
Api("GET", "ClientV2/Purchases", x =>
{
    var (from, to) = (x.D("StartDate", DateTime.Today.AddDays(-30)), x.D("EndDate", DateTime.Now.AddDays(1)));
    var (items, max) = Store.Page(store.Purchases.Where(p => p.ClientId == x.Client.ClientId && p.PurchaseDate >= from && p.PurchaseDate < to).OrderByDescending(p => p.PurchaseDate), x.I("CurrentReg"), x.I("RegsByPage"));
    return new { Purchases = items, MaxPages = max };
});
Api("POST", "InvoicesV2/Request", x =>
{
    var ids = x.Body<InvoiceReq>().TicketsIds ?? [];
    if (ids.Count == 0) throw new ApiError(R.FIELD_EMPTY, "Choose the purchases to invoice.");
    if (x.Client.Billing == null) throw new ApiError(R.INVOICE_ADDRESS_REQUIRED, "Fill in your billing data first.");
    var list = ids.Distinct().Select(id => store.Purchases.FirstOrDefault(p => p.ClientId == x.Client.ClientId && p.PurchaseId == id) ?? throw NotFound($"The purchase {id} does not exist.")).ToList();
    if (list.FirstOrDefault(p => !string.IsNullOrEmpty(p.InvoiceId)) is { } done) throw new ApiError(R.FIELD_INCORRECT, $"The purchase {done.PurchaseId} is already in invoice {done.InvoiceId}.");
    var inv = new Invoice { ClientId = x.Client.ClientId, InvoiceId = store.NewId(), BillingDate = DateTime.Now, TotalAmount = Math.Round(list.Sum(p => p.Amount), 2) };
    inv.InvoiceNumber = $"{inv.BillingDate:yyyy}/{inv.InvoiceId:D6}";
    list.ForEach(p => p.InvoiceId = inv.InvoiceNumber);
    store.Invoices.Add(inv);
    Console.WriteLine($"[e-mail to {x.Client.Email}] Invoice {inv.InvoiceNumber} for {x.Client.Billing.Name}: {list.Count} purchase(s), total {inv.TotalAmount:0.00}");
    return null;
});
Api("GET", "InvoicesV2", x =>
{
    var (items, max) = Store.Page(store.Invoices.Where(i => i.ClientId == x.Client.ClientId).OrderByDescending(i => i.BillingDate), x.I("CurrentReg"), x.I("RegsByPage"));
    return new { Invoices = items, MaxPages = max };
});
Api("POST", "InvoicesV2/Resend", x =>
{
    var inv = store.Invoices.FirstOrDefault(i => i.ClientId == x.Client.ClientId && i.InvoiceId == x.L("InvoiceId")) ?? throw NotFound("The invoice does not exist.");
    Console.WriteLine($"[e-mail to {x.Client.Email}] Copy of invoice {inv.InvoiceNumber}, total {inv.TotalAmount:0.00}");
    return null;
});
#endregion

#region Passes and subscriptions
Api("GET", "ContractV2/Client", x =>
{
    store.Renew(x.Client);
    var (items, max) = Store.Page(store.Contracts.Where(k => k.ClientId == x.Client.ClientId && k.Type.ContractTypeId == x.I("ContractTypeId")).OrderByDescending(k => k.StartDate), x.I("CurrentReg"), x.I("RegsByPage"));
    return new { ClientContracts = items, MaxPages = max };
});
Api("GET", "ContractV2", x =>
{
    var (items, max) = Store.Page(store.Seed.Contracts.Where(t => t.CarParkIds.Contains(x.I("CarParkId")) && t.ContractTypeId == x.I("ContractTypeId") && t.ValidFrom <= DateTime.Now).Select(Store.TipoContrato), x.I("CurrentReg"), x.I("RegsByPage"));
    return new { Contracts = items, MaxPages = max };
});
ContractType Type(long id) => store.Seed.Contracts.FirstOrDefault(t => t.ContractId == id) ?? throw NotFound("The contract does not exist.");
Api("GET", "ParksV2/Contract", x => store.Seed.CarParks.Where(p => Type(x.L("ContractId")).CarParkIds.Contains(p.CarParkId)).Select(p => new { p.CarParkId, p.Name }).ToList());

// A pass whose start date is today starts at once, otherwise at midnight of that day.
(DateTime Start, DateTime End) PassDates(ContractType t, DateTime start) => start.Date == DateTime.Today ? (DateTime.Now, DateTime.Now.AddHours(t.Duration)) : (start.Date, start.Date.AddHours(t.Duration));

Api("POST", "ContractV2/CheckMultientry", x =>
{
    var r = x.Body<ContractReq>();
    var t = Type(r.ContractId);
    var plate = store.OwnPlate(x.Client, r.ClientsPlateId);
    var (start, end) = PassDates(t, DateTime.Today);
    var inside = store.Transits.FirstOrDefault(s => s.ClientsPlateId == plate.ClientsPlateId && s.ExitDate == null && t.CarParkIds.Contains(s.Park.CarParkId));
    var msg = $"The pass starts now, {start:dd/MM/yyyy HH:mm}, and ends on {end:dd/MM/yyyy HH:mm}." + (inside != null ? $" {plate.ClientsPlateNumber} is inside {inside.Park.Name}; the pass covers that stay." : "") + " Do you want to continue?";
    return new Env(true, 0, msg, null);
});
Api("POST", "ContractV2/Buy", x =>
{
    var r = x.Body<ContractReq>();
    var t = Type(r.TypeId);
    if (t.Stock <= 0) throw new ApiError(R.CONTRACT_OUT_STOCK, $"{t.Name} is out of stock.");
    var plates = (r.ClientsPlateIds ?? []).Distinct().Select(id => store.OwnPlate(x.Client, id)).ToList();
    if (plates.Count == 0) throw new ApiError(R.FIELD_EMPTY, "Choose a licence plate.");
    if (t.ContractTypeId == 1 && plates.Count > 1) throw new ApiError(R.FIELD_INCORRECT, "A pass is for one licence plate.");
    if (r.StartDate.Date < DateTime.Today) throw new ApiError(R.CONTRACT_ENTRY_DATE_ERROR, "The start date has passed.");
    var (start, end) = t.ContractTypeId == 1 ? PassDates(t, r.StartDate)
        : (r.StartDate.Date, new DateTime(r.StartDate.Year, r.StartDate.Month, 1).AddMonths(1).AddSeconds(-1));
    if (store.Contracts.FirstOrDefault(k => !k.Cancelled && k.Type.ContractTypeId == t.ContractTypeId && k.StartDate < end && start < k.ExpirationDate
            && k.ClientsPlates.Any(p => plates.Any(q => q.ClientsPlateId == p.ClientsPlateId)) && k.Type.CarParkIds.Intersect(t.CarParkIds).Any()) is { } clash)
        throw new ApiError(R.PARKING_ALREADY_CONTRACTED, $"{clash.ClientsPlates[0].ClientsPlateNumber} already has {clash.Type.Name} for those dates.");
    store.PayingCard(x.Client, plates[0]);
    var amount = t.Amount + t.SupplementAmount * (plates.Count - 1);
    t.Stock--;
    var snapshot = plates.Select(p => { var s = Store.Copy(p); s.Comprada = true; return s; }).ToList();
    store.Contracts.Add(new ClientContract { ClientId = x.Client.ClientId, Type = t, ClientsContractId = store.NewId(), ClientsPlates = snapshot, StartDate = start, OriginalStartDate = start, ExpirationDate = end, TransactionTime = DateTime.Now, PurchaseAmount = amount, AutoRenovation = t.ContractTypeId == 2 && r.AutoRenovation });
    store.Record(x.Client, t.ContractTypeId, t.Name, plates[0].ClientsPlateNumber, amount, start, end, x.Client.CountryId);
    return null;
});
ClientContract Own(Ctx x, long id) => store.Contracts.FirstOrDefault(k => k.ClientId == x.Client.ClientId && k.ClientsContractId == id) ?? throw NotFound("The contract does not exist.");
Api("POST", "ContractV2/Supplement", x =>
{
    var r = x.Body<ContractReq>();
    var k = Own(x, r.ClientsContractId);
    if (k.Type.ContractTypeId != 2) throw new ApiError(R.FIELD_INCORRECT, "Only subscriptions take extra plates.");
    if (k.Cancelled || k.ExpirationDate <= DateTime.Now) throw new ApiError(R.CONTRACT_EXPIRED, "The subscription has ended.");
    var plates = (r.ClientsPlateIds ?? []).Distinct().Select(id => store.OwnPlate(x.Client, id)).ToList();
    if (plates.Count == 0) throw new ApiError(R.FIELD_EMPTY, "Choose the extra licence plates.");
    if (plates.FirstOrDefault(p => k.ClientsPlates.Any(q => q.ClientsPlateId == p.ClientsPlateId)) is { } twice) throw new ApiError(R.PLATE_DUPLICATE, $"{twice.ClientsPlateNumber} is already in this subscription.");
    store.PayingCard(x.Client, store.Plates.FirstOrDefault(p => p.ClientsPlateId == k.ClientsPlates[0].ClientsPlateId) ?? plates[0]);
    k.ClientsPlates.AddRange(plates.Select(p => { var s = Store.Copy(p); s.Comprada = true; return s; }));
    var amount = k.Type.SupplementAmount * plates.Count;
    k.PurchaseAmount += amount;
    store.Record(x.Client, 3, k.Type.Name, string.Join(", ", plates.Select(p => p.ClientsPlateNumber)), amount, DateTime.Now, k.ExpirationDate, x.Client.CountryId);
    return null;
});
Api("PUT", "ContractV2/Renovation", x =>
{
    var r = x.Body<ContractReq>();
    var k = Own(x, r.ClientsContractId);
    if (k.Type.ContractTypeId != 2) throw new ApiError(R.FIELD_INCORRECT, "Only subscriptions renew.");
    if (k.Cancelled || k.ExpirationDate <= DateTime.Now) throw new ApiError(R.CONTRACT_EXPIRED, "The subscription has ended.");
    k.AutoRenovation = r.Renovation;
    return null;
});
Api("PUT", "ContractV2/Multientry", x =>
{
    var r = x.Body<ContractReq>();
    var k = Own(x, r.ClientsContractId);
    if (k.Type.ContractTypeId != 1 || k.Cancelled) throw new ApiError(R.FIELD_INCORRECT, "Only a pass that is not cancelled can change its start.");
    if (k.StartDate <= DateTime.Now) throw new ApiError(R.CONTRACT_ENTRY_DATE_ERROR, "The pass has already started.");
    if (r.NewStartDate.Date < DateTime.Today) throw new ApiError(R.CONTRACT_ENTRY_DATE_ERROR, "The new start date has passed.");
    (k.StartDate, k.ExpirationDate) = PassDates(k.Type, r.NewStartDate);
    return null;
});
#endregion

#region Car parks, meters and fines
Api("GET", "ParksV2/City", x => store.Parks(x.Client).ToList(), auth: false);
Api("GET", "ParksV2/Simplified", x => store.Parks(x.Client).Where(p => p.UsesEvteren).Select(p => new { p.CarParkId, p.Name }).ToList());
Api("GET", "ParksV2/SpecialDates", x => store.SpecialDates(x.I("CarParkId")));
Api("GET", "ParkingMeterV2/Simplified", x => store.Meters(x.Client).Select(m => new { CarParkId = m.ParkingMeterId, m.Name }).ToList());
Api("GET", "ParkingMeterV2/PhysicalZones", x =>
    (store.Seed.ParkingMeters.FirstOrDefault(m => m.ParkingMeterId == x.I("ParkingMeterId")) ?? throw NotFound("The parking meter does not exist.")).Zones.Select(Store.TipoContrato).ToList());
Api("GET", "ParkingMeterV2/GetServerTime", x => DateTime.UtcNow, auth: false);

Api("POST", "ParkingMeterV2", x =>
{
    var r = x.Body<MeterReq>();
    var (m, z) = store.Zone(r.ParkingMeterId, r.ContractId);
    var plate = store.OwnPlate(x.Client, r.ClientsPlateId);
    store.PayingCard(x.Client, plate);
    var (vf, now, days) = (z.CurrentValidFrom, DateTime.Now, store.SpecialDates(m.ParkingMeterId));
    var last = store.MeterTransits.Where(t => t.ClientsPlateId == plate.ClientsPlateId && t.ParkingMeterId == m.ParkingMeterId && t.ContractId == z.ContractId).MaxBy(t => t.ExitDate);
    if (z.ContractTypeId == 3 && last != null && last.ExitDate.Value.AddMinutes(vf.ParkingMeterElapsedMinutes) > now)
        throw new ApiError(R.PARKING_METER_BLUE_MAX_ELAPSED, "This vehicle must wait {0} between two stays in this zone.");
    DateTime end;
    decimal amount;
    if (z.ContractTypeId == 3)
    {
        var calc = rates.CalculateWithEndTime(z, now, r.EndTime, days);
        // Two minutes of slack for the seconds between the app's clock and this one.
        if (r.EndTime <= now || calc.PaidMinutes < vf.ParkingMeterMinStayMinutes - 2 || calc.PaidMinutes > vf.ParkingMeterMaxStayMinutes)
            throw new ApiError(R.PARKING_METER_BLUE_TIME_STAY, "The ticket must end between {0} and {1}.");
        (end, amount) = (calc.EndTime, calc.Amount);
    }
    else if (z.ContractTypeId == 4) (end, amount) = (now.AddMinutes(z.Duration), vf.Amount);
    else (end, amount) = (rates.CalculateWithMinutes(z, now, z.Duration, days).EndTime, 0m);
    store.MeterTransits.Add(new MeterTransit { ClientId = x.Client.ClientId, ZoneType = z.ContractTypeId, TransitId = store.NewId(), ClientsPlateId = plate.ClientsPlateId, ClientsPlateNumber = plate.ClientsPlateNumber, ParkingMeterId = m.ParkingMeterId, ParkingMeterName = m.Name, ContractId = z.ContractId, EntryDate = now, ExitDate = end, Amount = amount });
    store.Record(x.Client, 5, $"{m.Name} - {z.Name}", plate.ClientsPlateNumber, amount, now, end, m.CountryId);
    return null;
});
Api("POST", "ParkingMeterV2/Extend", x =>
{
    var r = x.Body<MeterReq>();
    var t = store.MeterTransits.FirstOrDefault(t => t.ClientId == x.Client.ClientId && t.TransitId == r.LastTransitId) ?? throw NotFound("The ticket does not exist.");
    if (t.ExitDate <= DateTime.Now) throw new ApiError(R.PARKING_METER_EXPIRED, "The ticket has ended and can no longer be extended.");
    if (!t.Extendable) throw new ApiError(R.FIELD_INCORRECT, "Only blue-zone tickets can be extended.");
    var (m, z) = store.Zone(t.ParkingMeterId, t.ContractId);
    var vf = z.CurrentValidFrom;
    var calc = rates.CalculateWithEndTime(z, t.ExitDate.Value, r.EndTime, store.SpecialDates(m.ParkingMeterId));
    if (r.EndTime <= t.ExitDate || calc.PaidMinutes < vf.ParkingMeterMinStayMinutes - 2 || calc.PaidMinutes > vf.ParkingMeterMaxStayMinutes)
        throw new ApiError(R.PARKING_METER_BLUE_TIME_STAY, "The ticket must end between {0} and {1}.");
    store.PayingCard(x.Client, store.Plates.FirstOrDefault(p => p.ClientsPlateId == t.ClientsPlateId));
    store.Record(x.Client, 5, $"{m.Name} - {z.Name}", t.ClientsPlateNumber, calc.Amount, t.ExitDate.Value, calc.EndTime, m.CountryId);
    (t.ExitDate, t.Amount) = (calc.EndTime, t.Amount + calc.Amount);
    return null;
});
Api("GET", "ParkingMeterV2/Transits", x =>
{
    var (from, to) = (x.D("StartDate", DateTime.Today.AddDays(-30)), x.D("EndDate", DateTime.Now));
    var (items, max) = Store.Page(store.MeterTransits.Where(t => t.ClientId == x.Client.ClientId && t.EntryDate >= from && t.EntryDate <= to).OrderByDescending(t => t.EntryDate), x.I("CurrentReg"), x.I("RegsByPage"));
    return new { Transits = items, MaxPages = max };
});
Api("GET", "ParkingMeterV2/Fines", x =>
{
    var (items, max) = Store.Page(store.Fines.Where(f => f.ClientId == x.Client.ClientId).OrderByDescending(f => f.IssueDateUTC), x.I("CurrentReg"), x.I("RegsByPage"));
    return new { Fines = items, MaxPages = max };
});
Api("POST", "ParkingMeterV2/CancelFine", x =>
{
    var f = store.Fines.FirstOrDefault(f => f.ClientId == x.Client.ClientId && f.FineId == x.Body<FineReq>().FineId) ?? throw NotFound("The fine does not exist.");
    if (f.State != 1) throw new ApiError(R.FIELD_INCORRECT, "This fine is already cancelled.");
    if (f.Deadline < DateTime.UtcNow) throw new ApiError(R.PARKING_METER_EXPIRED, "The time to cancel this fine has passed.");
    store.PayingCard(x.Client, store.Plates.FirstOrDefault(p => p.ClientId == x.Client.ClientId && p.ClientsPlateNumber == f.ClientsPlateNumber));
    (f.State, f.CancellationDate) = (2, DateTime.Now);
    store.Record(x.Client, 6, f.ParkingMeterName, f.ClientsPlateNumber, f.CancellationAmount, f.IssueDateUTC.ToLocalTime(), DateTime.Now, x.Client.CountryId);
    return null;
});
#endregion

#region Places and documents
Api("GET", "LocationV2/Countries", x => store.Seed.Countries.Select(c => new { c.CountryId, c.Name }).ToList(), auth: false);
Api("GET", "LocationV2/Provinces/Country", x => (store.Seed.Countries.FirstOrDefault(c => c.CountryId == x.I("CountryId"))?.Provinces ?? []).Select(p => new { p.ProvinceId, p.Name }).ToList(), auth: false);
Api("GET", "LocationV2/Cities/Province", x =>
    store.Seed.Countries.FirstOrDefault(c => c.CountryId == x.I("CountryId"))?.Provinces.FirstOrDefault(p => p.ProvinceId == x.I("ProvinceId"))?.Cities ?? [], auth: false);
Api("GET", "LocationV2/Zoom", x => store.Seed.Zoom, auth: false);
Api("GET", "Files/Charger", x =>
{
    var docs = store.Seed.ChargerDocument;
    return docs.GetValueOrDefault(x.Q("CultureId") ?? "") ?? docs["en-GB"];
}, auth: false);
#endregion

#region Charging
Api("GET", "Charges/Chargers", x => store.Seed.Chargers.Where(d => d.CarParkId == x.I("CarParkId")).ToList());
Api("GET", "Charges/Charger", x => store.Seed.Chargers.FirstOrDefault(d => d.CarParkId == x.I("CarParkId") && d.Name == x.Q("Name"))
    ?? throw new ApiError(R.DEVICE_NOT_FOUND, "There is no charger with this code in this car park."));
Api("GET", "Charges/Rates", x => (store.Seed.CarParks.FirstOrDefault(p => p.CarParkId == x.I("CarParkId")) ?? throw NotFound("The car park does not exist.")).ChargerRate
    ?? throw new ApiError(R.DEVICE_NOT_FOUND, "This car park has no chargers."));
Api("GET", "Charges", x =>
{
    var mine = store.Charges.Where(k => k.ClientId == x.Client.ClientId);
    mine = x.B("OnlyUnfinished") ? mine.Where(k => k.EndDate == null)
        : mine.Where(k => k.StartDate >= x.D("StartDate", DateTime.MinValue) && k.StartDate <= x.D("EndDate", DateTime.MaxValue));
    return mine.OrderByDescending(k => k.StartDate).Skip(x.I("CurrentReg")).Take(x.I("Registers")).ToList();
});
Api("POST", "Charges/Create", x =>
{
    var r = x.Body<ChargeReq>();
    var d = store.Seed.Chargers.FirstOrDefault(d => d.DeviceId == r.DeviceId) ?? throw new ApiError(R.DEVICE_NOT_FOUND, "The charger does not exist.");
    if (!d.Enabled || !d.Connected) throw new ApiError(R.CHARGE_CANT_ACTIVATE, "The charger is out of service.");
    if (d.Occupied) throw new ApiError(R.CHARGE_CANT_ACTIVATE, "The charger is busy.");
    var plate = store.OwnPlate(x.Client, r.ClientsPlateId);
    var stay = store.Transits.FirstOrDefault(t => t.ClientsPlateId == plate.ClientsPlateId && t.ExitDate == null && t.Park.CarParkId == d.CarParkId)
        ?? throw new ApiError(R.NO_PLATES_IN_PARK, $"{plate.ClientsPlateNumber} is not inside this car park.");
    if (store.Charges.Any(k => k.ClientsPlateId == plate.ClientsPlateId && k.EndDate == null)) throw new ApiError(R.CHARGE_DUPLICATED, $"{plate.ClientsPlateNumber} is already charging.");
    store.PayingCard(x.Client, plate);
    d.Occupied = true;
    store.Charges.Add(new Charge { ClientId = x.Client.ClientId, Device = d, PricePerKwh = stay.Park.ChargerRate?.AmountWithTax ?? 0, ChargeId = store.NewId(), CarParkName = stay.Park.Name, StartDate = DateTime.Now, StartDateUTC = DateTime.UtcNow, ClientsPlateId = plate.ClientsPlateId, ClientsPlateNumber = plate.ClientsPlateNumber });
    return null;
});
Api("PUT", "Charges", x =>
{
    var id = x.Body<ChargeReq>().ChargeId;
    var k = store.Charges.FirstOrDefault(k => k.ClientId == x.Client.ClientId && k.ChargeId == id && k.EndDate == null) ?? throw new ApiError(R.CHARGE_NOT_FOUND, "There is no running charge with this number.");
    k.EndDate = DateTime.Now;
    k.Device.Occupied = false;
    store.Record(x.Client, 7, $"{k.CarParkName} - {k.DeviceName}", k.ClientsPlateNumber, k.Amount, k.StartDate.Value, k.EndDate.Value, x.Client.CountryId);
    return null;
});
#endregion

app.Run();

/// <summary>One request: its query, its body and the client of its token.</summary>
public class Ctx(HttpContext http, string body)
{
    public HttpContext Http { get; } = http;
    public Client Client { get; set; }
    public IFormCollection FormData { get; set; }
    public string Q(string key) => Http.Request.Query.TryGetValue(key, out var v) && !string.IsNullOrEmpty(v) ? v.ToString() : null;
    public string Form(string key) => FormData != null && FormData.TryGetValue(key, out var v) && !string.IsNullOrEmpty(v) ? v.ToString() : null;
    public int I(string key) => int.TryParse(Q(key), out var v) ? v : 0;
    public long L(string key) => long.TryParse(Q(key), out var v) ? v : 0;
    public bool B(string key) => bool.TryParse(Q(key), out var v) && v;
    public DateTime D(string key, DateTime fallback) =>
        DateTime.TryParseExact(Q(key), ["yyyy-MM-ddTHH:mm:ss", "yyyy-MM-dd"], CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : fallback;
    public T Body<T>() => string.IsNullOrWhiteSpace(body) ? throw new ApiError(R.FIELD_EMPTY, "The request has no data.") : JsonSerializer.Deserialize<T>(body, Store.Json);
}

#region Request bodies (the app's request models, by their JSON names)
public record LoginReq(string Login, string Password, string TokenPush);
public record RecoverReq(string Email);
public record LanguageReq(string CultureId);
public record PassReq(string NewPassword, string OldPassword);
public record InvoiceReq(List<long> TicketsIds);
public record FineReq(int FineId);
public record ChargeReq(int DeviceId, long ClientsPlateId, int ChargeId);
public record MeterReq(int ParkingMeterId, int ContractId, DateTime EndTime, long ClientsPlateId, long LastTransitId);
/// <summary>RegistroRequest (e-mail as Login) and PerfilRequest (e-mail as Email).</summary>
public record ClientReq(string Name, string Surname, string DocumentIdentifier, DateTime BirthDate, string Telephone, string Login, string Email, string Password,
    string CultureId, string PostalCode, int CityId, int ProvinceId, int CountryId, bool? Mailing, string StudentId, int? UniversityId);
/// <summary>PagoRequest, ComprobarActivacionMultientradaRequest, ComprarSuplementosRequest, RenovacionRequest and ActualizarFechaMultientradaRequest.</summary>
public record ContractReq(long TypeId, int ContractId, long ClientsContractId, List<long> ClientsPlateIds, DateTime StartDate, bool AutoRenovation, long ClientsPlateId,
    bool Renovation, DateTime NewStartDate);
#endregion
