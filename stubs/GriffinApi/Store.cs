// Stand-in for the Pegasus Griffin back end (the REST server behind URLs.cs / ApiServices), which cannot be had
// here. Store.cs: the models (property names are the JSON names the app reads and sends), the in-memory state
// and the few rules shared by several routes. The catalogue (countries, car parks, contracts, meters, chargers...)
// comes from seed.json; everything a client does lives in memory until the process ends.
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using Pegasus.Griffin.ParkingMeterRates.Dtos;

namespace GriffinApi;

/// <summary>A refused request: Result code (ResponseResults of the app) and the message the app shows.</summary>
public class ApiError(int code, string message) : Exception(message)
{
    public int Code { get; } = code;
}

/// <summary>The envelope of every reply.</summary>
public record Env(bool Success, int Result, string ResultMessage, object Data);

/// <summary>The ResponseResults codes this server answers with (002_PegasusGriffin/src/Models/ResponseModels/ResponseResults.cs).</summary>
public static class R
{
    public const int UNEXPECTED_ERROR = 1, FIELD_EMPTY = 4, FIELD_INCORRECT = 5, TOKEN_INCORRECT = 6, ENTITY_NOTFOUND = 7,
        CARD_EXPIRED = 8, CLIENT_DUPLICATE = 11, CLIENT_NOT_FOUND = 12, CLIENT_WITH_PLATES = 13, CONTRACT_ENTRY_DATE_ERROR = 14,
        CONTRACT_EXPIRED = 15, CONTRACT_OUT_STOCK = 16, LOGIN_INCORRECT = 18, PARKING_ALREADY_CONTRACTED = 20,
        PARKING_METER_BLUE_MAX_ELAPSED = 22, PARKING_METER_BLUE_TIME_STAY = 24, PARKING_METER_EXPIRED = 25, PASSWORD_INCORRECT = 30,
        PLATE_DUPLICATE = 40, PLATE_IN_USE = 41, PLATE_INVALID = 42, PLATE_MAX_PERMITED = 43, PLATE_TRANSIT = 44,
        MUST_CHANGE_PASSWORD = 48, MUST_UPDATE_DATA = 49, CLIENT_BIRTHDATE_REQUIRED = 51, CLIENT_POSTALCODE_REQUIRED = 54,
        CLIENT_TELEPHONE_REQUIRED = 56, DNI_REQUIRED = 58, INVOICE_ADDRESS_REQUIRED = 59, PASS_ERROR = 63, NO_PLATES_IN_PARK = 67,
        DEVICE_NOT_FOUND = 68, CHARGE_DUPLICATED = 69, CHARGE_CANT_ACTIVATE = 72, CHARGE_NOT_FOUND = 73, CLIENT_WITH_CHARGES = 75,
        CITY_NOT_FOUND = 79;
}

#region Catalogue (seed.json)
public class Seed
{
    public string MinVersion { get; set; }
    public int Zoom { get; set; }
    public List<Country> Countries { get; set; }
    public List<Entity> AssociatedEntities { get; set; }
    public Dictionary<string, string> ChargerDocument { get; set; }
    public Msg WelcomeMessage { get; set; }
    public List<CarPark> CarParks { get; set; }
    public List<ContractType> Contracts { get; set; }
    public List<Meter> ParkingMeters { get; set; }
    public List<DiasEspecialesDto> SpecialDates { get; set; }
    public List<Charger> Chargers { get; set; }
    public List<OfficeClient> Clients { get; set; }
}
/// <summary>An account a car-park office opened: name, e-mail and the password handed out; the rest is missing.</summary>
public class OfficeClient { public string Name { get; set; } public string Email { get; set; } public string Password { get; set; } public int CountryId { get; set; } public string CultureId { get; set; } }
public class Country { public int CountryId { get; set; } public string Name { get; set; } public decimal TaxValue { get; set; } public List<Province> Provinces { get; set; } }
public class Province { public int ProvinceId { get; set; } public string Name { get; set; } public List<City> Cities { get; set; } }
public class City { public int CityId { get; set; } public string Name { get; set; } }
public class Entity { public int AssociatedEntityId { get; set; } public string Name { get; set; } }
public class Msg { public int MessageId { get; set; } public string Title { get; set; } public string Message { get; set; } public DateTime? StartDisplayDateUTC { get; set; } }
public class Characteristic { public int CharacteristicId { get; set; } public string Name { get; set; } }
public class ChargerRate { public decimal Amount { get; set; } public decimal AmountWithTax { get; set; } public string TaxName { get; set; } }

/// <summary>A car park as ParksV2/City sends it (Aparcamiento).</summary>
public class CarPark
{
    public int CarParkId { get; set; }
    public int CountryId { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public string CityName { get; set; }
    public decimal GeoLocationX { get; set; }
    public decimal GeoLocationY { get; set; }
    public int Spaces { get; set; }
    public int FreeSpaces { get; set; }
    public bool ReceivesFreeSpaces { get; set; }
    public string Address { get; set; }
    public string Contact { get; set; }
    public string Clearance { get; set; }
    public int CarSpaces { get; set; }
    public int DisabledSpaces { get; set; }
    public int ElectricSpaces { get; set; }
    public int MotorbikeSpaces { get; set; }
    public string Rate { get; set; }
    public bool UsesEvteren { get; set; }
    public List<Characteristic> Characteristics { get; set; }
    public decimal PricePerMinute { get; set; }
    public ChargerRate ChargerRate { get; set; }
}

/// <summary>A multi-entry pass (ContractTypeId 1, Duration in hours) or monthly subscription (2) on sale.</summary>
public class ContractType
{
    public int ContractId { get; set; }
    public int ContractTypeId { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public int Duration { get; set; }
    public decimal Amount { get; set; }
    public decimal SupplementAmount { get; set; }
    public int Stock { get; set; }
    public DateTime ValidFrom { get; set; }
    public List<int> CarParkIds { get; set; }
}

/// <summary>A street parking meter; its zones are 004's contracts (type 3 blue, 4 fixed, 5 free stay).</summary>
public class Meter { public int ParkingMeterId { get; set; } public int CountryId { get; set; } public string Name { get; set; } public List<ParkingMeterContractDto> Zones { get; set; } }

/// <summary>A charger (Dispositivo).</summary>
public class Charger
{
    public int DeviceId { get; set; }
    public int DeviceNumber { get; set; }
    public int CarParkId { get; set; }
    public string Name { get; set; }
    public string ShortName { get; set; }
    public string IpAddress { get; set; }
    public bool Occupied { get; set; }
    public bool Connected { get; set; }
    public bool Enabled { get; set; }
    public decimal ChargerSpeed { get; set; }
    public int ChargeCapacity { get; set; }
}
#endregion

#region What clients do
/// <summary>A client; the public members are PerfilResponse.</summary>
public class Client
{
    public int ClientId { get; set; }
    public string Name { get; set; }
    public string Surname { get; set; }
    public string DocumentIdentifier { get; set; }
    public DateTime BirthDate { get; set; }
    public string Telephone { get; set; }
    public string Email { get; set; }
    public string PostalCode { get; set; }
    public int CityId { get; set; }
    public int ProvinceId { get; set; }
    public int RegionId { get; set; }
    public int CountryId { get; set; }
    public string StudentId { get; set; }
    public int? UniversityId { get; set; }
    [JsonIgnore] public string Password { get; set; }
    [JsonIgnore] public bool MustChangePassword { get; set; }
    [JsonIgnore] public string CultureId { get; set; }
    [JsonIgnore] public string TokenPush { get; set; }
    [JsonIgnore] public bool[] Settings { get; } = Enumerable.Repeat(true, 13).ToArray();
    [JsonIgnore] public Billing Billing { get; set; }
    [JsonIgnore] public Rating Rating { get; set; }
    [JsonIgnore] public Msg Message { get; set; }
    [JsonIgnore] public bool Seeded { get; set; }
}
public class Billing { public string Name { get; set; } public string DocumentIdentifier { get; set; } public string Address { get; set; } public string PostalCode { get; set; } public int CityId { get; set; } public int ProvinceId { get; set; } public int CountryId { get; set; } public string TradeRegisterNumber { get; set; } }
public class Rating { public string RatingChoice { get; set; } public DateTime NextRating { get; set; } }
public class Card { [JsonIgnore] public int ClientId { get; set; } public long ClientsCardId { get; set; } public string ClientsCardNumber { get; set; } public string Expiration { get; set; } }

/// <summary>A plate (Matricula); also the body of PlatesV2 POST/PUT (MatriculaRequest/EditarMatriculaRequest).</summary>
public class Plate
{
    [JsonIgnore] public int ClientId { get; set; }
    public long ClientsPlateId { get; set; }
    public string ClientsPlateNumber { get; set; }
    public string ClientDiscountName { get; set; } = "";
    public string QR { get; set; }
    public long ClientsCardId { get; set; } = -1;
    public string Tarjeta { get; set; } = "";
    public bool Comprada { get; set; }
    public bool AssociatedEntityMember { get; set; }
    public int AssociatedEntityId { get; set; }
    public string AssociatedEntityMemberId { get; set; } = "";
    public int AssociatedEntityMemberStatusId { get; set; }
}
public class Exclusion { [JsonIgnore] public int ClientId { get; set; } public long Id { get; set; } public int CarParkId { get; set; } public long ClientsPlateId { get; set; } public string CarParkName { get; set; } public string ClientsPlateNumber { get; set; } }

/// <summary>A purchase (Compra). TypeId: 0 stay, 1 pass, 2 subscription, 3 supplement, 5 meter, 6 fine, 7 charge.</summary>
public class Purchase
{
    [JsonIgnore] public int ClientId { get; set; }
    public int TypeId { get; set; }
    public long PurchaseId { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public DateTime PurchaseDate { get; set; }
    public double Amount { get; set; }
    public string ClientPlateNumber { get; set; }
    public string Name { get; set; }
    public string InvoiceId { get; set; }
    public decimal TaxValue { get; set; }
}
public class Invoice { [JsonIgnore] public int ClientId { get; set; } public long InvoiceId { get; set; } public string InvoiceNumber { get; set; } public DateTime BillingDate { get; set; } public double TotalAmount { get; set; } }

/// <summary>A stay in a car park (Transito); an open one (no ExitDate) costs what has run so far.</summary>
public class Transit
{
    private decimal amount;
    [JsonIgnore] public int ClientId { get; set; }
    [JsonIgnore] public long ClientsPlateId { get; set; }
    [JsonIgnore] public CarPark Park { get; set; }
    public long TransitId { get; set; }
    public string ClientsPlateNumber { get; set; }
    public string CarParkName => Park.Name;
    public DateTime EntryDate { get; set; }
    public DateTime? ExitDate { get; set; }
    public decimal Amount { get => ExitDate == null ? Math.Round((decimal)(DateTime.Now - EntryDate).TotalMinutes * Park.PricePerMinute, 2) : amount; set => amount = value; }
    public bool Locked { get; set; }
    public bool Cancelled { get; set; }
    public List<string> AppliedRates { get; set; }
}

/// <summary>A parking-meter ticket (TransitoParquimetro); blue-zone tickets can be extended while they run.</summary>
public class MeterTransit
{
    [JsonIgnore] public int ClientId { get; set; }
    [JsonIgnore] public int ZoneType { get; set; }
    public long TransitId { get; set; }
    public long ClientsPlateId { get; set; }
    public string ClientsPlateNumber { get; set; }
    public int ParkingMeterId { get; set; }
    public string ParkingMeterName { get; set; }
    public int ContractId { get; set; }
    public DateTime EntryDate { get; set; }
    public DateTime? ExitDate { get; set; }
    public decimal Amount { get; set; }
    public bool Extendable => ZoneType == 3 && ExitDate > DateTime.Now;
}

/// <summary>A client's pass or subscription (Contrato).</summary>
public class ClientContract
{
    [JsonIgnore] public int ClientId { get; set; }
    [JsonIgnore] public ContractType Type { get; set; }
    [JsonIgnore] public bool Renewed { get; set; }
    public long ClientsContractId { get; set; }
    public List<Plate> ClientsPlates { get; set; }
    public DateTime ExpirationDate { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime TransactionTime { get; set; }
    public DateTime OriginalStartDate { get; set; }
    public object Contract => Store.TipoContrato(Type);
    public decimal PurchaseAmount { get; set; }
    public bool Cancelled { get; set; }
    public bool AutoRenovation { get; set; }
    public bool Active => !Cancelled && StartDate <= DateTime.Now && DateTime.Now < ExpirationDate;
}

/// <summary>A parking fine (Multa). Stored state 1 pending, 2 cancelled (paid); a pending one past its deadline reads 3.</summary>
public class Fine
{
    [JsonIgnore] public int ClientId { get; set; }
    [JsonIgnore] public int State { get; set; }
    public int FineId { get; set; }
    public int FineStateId => State == 1 && Deadline < DateTime.UtcNow ? 3 : State;
    public string FineStateName => FineStateId switch { 1 => "Pendiente", 2 => "Anulada", _ => "No anulable" };
    public int ParkingMeterId { get; set; }
    public string ParkingMeterName { get; set; }
    public string ClientsPlateNumber { get; set; }
    public DateTime IssueDateUTC { get; set; }
    public int CancellationMinutes { get; set; }
    public decimal CancellationAmount { get; set; }
    public DateTime? CancellationDate { get; set; }
    [JsonIgnore] public DateTime Deadline => IssueDateUTC.AddMinutes(CancellationMinutes);
}

/// <summary>A charge (Carga); time, energy and cost run until it is stopped.</summary>
public class Charge
{
    [JsonIgnore] public int ClientId { get; set; }
    [JsonIgnore] public Charger Device { get; set; }
    [JsonIgnore] public decimal PricePerKwh { get; set; }
    public int ChargeId { get; set; }
    public string CarParkName { get; set; }
    public DateTime? StartDate { get; set; }
    public DateTime? StartDateUTC { get; set; }
    public decimal ChargerSpeed => Device.ChargerSpeed;
    public string DeviceName => Device.Name;
    public int DeviceId => Device.DeviceId;
    public int ChargeCapacity => Device.ChargeCapacity;
    public string ClientsPlateNumber { get; set; }
    public long ClientsPlateId { get; set; }
    public DateTime? EndDate { get; set; }
    public int MinutesDuration => (int)((EndDate ?? DateTime.Now) - StartDate.Value).TotalMinutes;
    public int Minutes => MinutesDuration;
    public decimal UsedKW => Math.Round(ChargerSpeed * MinutesDuration / 60m, 2);
    public decimal Amount => Math.Round(UsedKW * PricePerKwh, 2);
    public decimal ChargerSpeedFormat => ChargerSpeed;
    public decimal ChargeCapacityFormat => ChargeCapacity;
}
#endregion

/// <summary>All state, guarded by one lock taken around each request.</summary>
public class Store
{
    public static readonly JsonSerializerOptions Json = new()
    {
        PropertyNamingPolicy = null,
        PropertyNameCaseInsensitive = true,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
        NumberHandling = JsonNumberHandling.AllowReadingFromString,
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
    };

    public Seed Seed { get; private init; }
    public List<Client> Clients { get; } = [];
    public Dictionary<string, (int ClientId, DateTime Expires)> Tokens { get; } = [];
    public List<Card> Cards { get; } = [];
    public List<Plate> Plates { get; } = [];
    public List<Exclusion> Exclusions { get; } = [];
    public List<ClientContract> Contracts { get; } = [];
    public List<Purchase> Purchases { get; } = [];
    public List<Invoice> Invoices { get; } = [];
    public List<Transit> Transits { get; } = [];
    public List<MeterTransit> MeterTransits { get; } = [];
    public List<Fine> Fines { get; } = [];
    public List<Charge> Charges { get; } = [];
    private int lastId = 1000;

    public static Store Load(string path)
    {
        var store = new Store { Seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(path), Json) };
        foreach (var o in store.Seed.Clients ?? [])
            store.Clients.Add(new Client { ClientId = store.NewId(), Name = o.Name, Email = o.Email, Password = Hash(o.Password), CountryId = o.CountryId, CultureId = o.CultureId });
        return store;
    }

    public int NewId() => ++lastId;

    public static string Hash(string password) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(password ?? "")));

    /// <summary>The app's own rule (Utils.ComprobarContrasena): 8 or more characters with a letter and a digit.</summary>
    public static void CheckPassword(string p)
    {
        if (p == null || p.Length < 8 || !p.Any(char.IsAsciiLetter) || !p.Any(char.IsAsciiDigit))
            throw new ApiError(R.PASS_ERROR, "The password needs at least 8 characters with letters and digits.");
    }

    public static (List<T> Items, int MaxPages) Page<T>(IEnumerable<T> all, int skip, int size)
    {
        var list = all.ToList();
        size = size > 0 ? size : 10;
        return (list.Skip(Math.Max(skip, 0)).Take(size).ToList(), Math.Max(1, (list.Count + size - 1) / size));
    }

    /// <summary>The city must belong to the province and the province to the country.</summary>
    public void CheckPlace(int countryId, int provinceId, int cityId)
    {
        var ok = Seed.Countries.FirstOrDefault(c => c.CountryId == countryId)?.Provinces.FirstOrDefault(p => p.ProvinceId == provinceId)?.Cities.Any(c => c.CityId == cityId);
        if (ok != true) throw new ApiError(R.CITY_NOT_FOUND, "Choose a country, province and city from the lists.");
    }

    public decimal Tax(int countryId) => Seed.Countries.FirstOrDefault(c => c.CountryId == countryId)?.TaxValue ?? 0;

    /// <summary>Car parks of the client's country (all of them when none is of that country or there is no client).</summary>
    public IEnumerable<CarPark> Parks(Client c) =>
        c != null && Seed.CarParks.Any(p => p.CountryId == c.CountryId) ? Seed.CarParks.Where(p => p.CountryId == c.CountryId) : Seed.CarParks;

    public IEnumerable<Meter> Meters(Client c) =>
        c != null && Seed.ParkingMeters.Any(m => m.CountryId == c.CountryId) ? Seed.ParkingMeters.Where(m => m.CountryId == c.CountryId) : Seed.ParkingMeters;

    public Plate OwnPlate(Client c, long id) =>
        Plates.FirstOrDefault(p => p.ClientId == c.ClientId && p.ClientsPlateId == id) ?? throw new ApiError(R.ENTITY_NOTFOUND, "The licence plate does not exist.");

    /// <summary>The card that pays for a plate; it must not have expired (Expiration is MMYY).</summary>
    public Card PayingCard(Client c, Plate p)
    {
        var card = Cards.FirstOrDefault(k => k.ClientId == c.ClientId && k.ClientsCardId == p?.ClientsCardId) ?? Cards.FirstOrDefault(k => k.ClientId == c.ClientId)
            ?? throw new ApiError(R.CARD_EXPIRED, "Add a payment card first.");
        var end = new DateTime(2000 + int.Parse(card.Expiration[2..]), int.Parse(card.Expiration[..2]), 1).AddMonths(1);
        if (end <= DateTime.Now) throw new ApiError(R.CARD_EXPIRED, $"The card **** {card.ClientsCardNumber} has expired.");
        return card;
    }

    public Purchase Record(Client c, int type, string name, string plate, decimal amount, DateTime start, DateTime end, int countryId)
    {
        var p = new Purchase { ClientId = c.ClientId, TypeId = type, PurchaseId = NewId(), Name = name, ClientPlateNumber = plate, Amount = (double)amount, StartDate = start, EndDate = end, PurchaseDate = DateTime.Now, TaxValue = Tax(countryId) };
        Purchases.Add(p);
        return p;
    }

    public static object TipoContrato(ContractType t) => new
    {
        t.Description, t.Name, t.ContractId, t.Duration, t.ContractTypeId, OutOfStock = t.Stock <= 0,
        ContractsValidFrom = new { t.ValidFrom, t.Amount, t.SupplementAmount, ParkingMeterMinStayMinutes = 0, ParkingMeterMaxStayMinutes = 0, ParkingMeterElapsedMinutes = 0, ContractWeekdays = Array.Empty<object>() },
    };

    public static object TipoContrato(ParkingMeterContractDto z) => new
    {
        z.Description, z.Name, z.ContractId, z.Duration, z.ContractTypeId, OutOfStock = false, ContractsValidFrom = z.CurrentValidFrom,
    };

    public (Meter Meter, ParkingMeterContractDto Zone) Zone(int meterId, int contractId)
    {
        var m = Seed.ParkingMeters.FirstOrDefault(x => x.ParkingMeterId == meterId) ?? throw new ApiError(R.ENTITY_NOTFOUND, "The parking meter does not exist.");
        return (m, m.Zones.FirstOrDefault(z => z.ContractId == contractId) ?? throw new ApiError(R.ENTITY_NOTFOUND, "The zone does not belong to this parking meter."));
    }

    public List<DiasEspecialesDto> SpecialDates(int group) => Seed.SpecialDates.Where(d => d.CarParkGroupId == group).ToList();

    /// <summary>An object's JSON with one more member (e.g. a plate with its CarParkId).</summary>
    public static JsonObject With(object o, string key, JsonNode value)
    {
        var n = JsonSerializer.SerializeToNode(o, o.GetType(), Json).AsObject();
        n[key] = value;
        return n;
    }

    public static T Copy<T>(T o) => JsonSerializer.Deserialize<T>(JsonSerializer.Serialize(o, Json), Json);

    /// <summary>
    /// What car-park equipment would have recorded for a client's first plate: a dozen stays over the last four
    /// weeks (one still inside, one refunded) with their payments, and a few meter fines (two pending, three past their
    /// cancellation deadline, one already paid).
    /// </summary>
    public void SeedActivity(Client c, Plate p)
    {
        c.Seeded = true;
        var parks = Parks(c).ToList();
        var now = DateTime.Now;
        for (int i = 0; i < 12; i++)
        {
            var park = parks[i % parks.Count];
            var entry = now.Date.AddDays(-(2 * i + 1)).AddHours(8 + i * 5 % 10).AddMinutes(i * 7 % 60);
            var exit = entry.AddMinutes(30 + i * 53 % 400);
            var amount = Math.Round((decimal)(exit - entry).TotalMinutes * park.PricePerMinute, 2);
            var t = new Transit { ClientId = c.ClientId, ClientsPlateId = p.ClientsPlateId, ClientsPlateNumber = p.ClientsPlateNumber, Park = park, TransitId = NewId(), EntryDate = entry, ExitDate = exit, Amount = amount, Cancelled = i == 5, AppliedRates = [park.Rate] };
            Transits.Add(t);
            if (!t.Cancelled) Record(c, 0, park.Name, p.ClientsPlateNumber, amount, entry, exit, park.CountryId).PurchaseDate = exit;
        }
        Transits.Add(new Transit { ClientId = c.ClientId, ClientsPlateId = p.ClientsPlateId, ClientsPlateNumber = p.ClientsPlateNumber, Park = parks[0], TransitId = NewId(), EntryDate = now.AddMinutes(-95), AppliedRates = [parks[0].Rate] });

        var meters = Meters(c).Where(m => m.CountryId == c.CountryId).ToList();
        if (meters.Count == 0) return;
        var utc = DateTime.UtcNow;
        Fine F(int meter, int minutesAgo, int window, decimal amount, int state) => new()
        {
            ClientId = c.ClientId, FineId = NewId(), State = state, ParkingMeterId = meters[meter % meters.Count].ParkingMeterId, ParkingMeterName = meters[meter % meters.Count].Name,
            ClientsPlateNumber = p.ClientsPlateNumber, IssueDateUTC = utc.AddMinutes(-minutesAgo), CancellationMinutes = window, CancellationAmount = amount,
        };
        Fines.Add(F(0, 20, 120, 10m, 1));
        Fines.Add(F(1, 45, 60, 6m, 1));
        Fines.Add(F(0, 2 * 24 * 60, 120, 10m, 1));
        Fines.Add(F(1, 5 * 24 * 60, 60, 6m, 1));
        Fines.Add(F(0, 12 * 24 * 60, 120, 10m, 1));
        var paid = F(1, 10 * 24 * 60, 60, 6m, 2);
        paid.CancellationDate = paid.IssueDateUTC.AddMinutes(25).ToLocalTime();
        Fines.Add(paid);
        Record(c, 6, paid.ParkingMeterName, p.ClientsPlateNumber, paid.CancellationAmount, paid.IssueDateUTC.ToLocalTime(), paid.CancellationDate.Value, c.CountryId).PurchaseDate = paid.CancellationDate.Value;
    }

    /// <summary>Subscriptions with automatic renewal that have ended are bought again for the next month.</summary>
    public void Renew(Client c)
    {
        foreach (var k in Contracts.Where(k => k.ClientId == c.ClientId && k.AutoRenovation && !k.Renewed && !k.Cancelled && k.ExpirationDate <= DateTime.Now).ToList())
        {
            k.Renewed = true;
            if (k.Type.Stock <= 0) continue;
            k.Type.Stock--;
            var start = k.ExpirationDate.Date.AddDays(1);
            var next = new ClientContract { ClientId = c.ClientId, Type = k.Type, ClientsContractId = NewId(), ClientsPlates = k.ClientsPlates, StartDate = start, OriginalStartDate = start, ExpirationDate = start.AddMonths(1).AddSeconds(-1), TransactionTime = DateTime.Now, PurchaseAmount = k.PurchaseAmount, AutoRenovation = true };
            Contracts.Add(next);
            Record(c, 2, k.Type.Name, k.ClientsPlates[0].ClientsPlateNumber, next.PurchaseAmount, next.StartDate, next.ExpirationDate, c.CountryId);
        }
    }
}
