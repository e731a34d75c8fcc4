// Stand-in for SolteNix's server (the real one can't be had here): the version check and site page,
// the cloud (Axb) call API, the SIP management API and the recordings, as shared/api.md describes.
// Every answer is computed from data.json and the request; changes are kept in memory while it runs.
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SystemHelper.Entity.AxbCloud;
using SystemHelper.Entity.CommServer.VOS;
using SystemHelper.Entity.InsidePart;
using SystemHelper.Helper;

// The fixed key of the SIP login, the same that the program's Global holds.
const string AESKey = "SolteNix.conf";

Data D = JsonConvert.DeserializeObject<Data>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddDistributedMemoryCache();
builder.Services.AddSession();
var app = builder.Build();
app.UseSession();
// An exception answers ErrorCode -1 with its message.
app.Use(async (ctx, next) =>
{
    try
    {
        await next();
    }
    catch (Exception ex)
    {
        await Answer(-1, ex.Message, null).ExecuteAsync(ctx);
    }
});

app.MapGet("/", () => Results.Content($"<html><body><h1>SolteNix</h1><p>最新版本：{D.Version}</p></body></html>", "text/html; charset=utf-8"));

app.MapGet("/api/downloadfile/CheckRenraFenVersion", () => Results.Content(JsonConvert.SerializeObject(new { NewVersion = D.Version, NewVersionStr = D.Version }), "application/json"));

app.MapGet("/api/Record/{file}", (string file) =>
{
    string FilePath = Path.Combine(AppContext.BaseDirectory, "records", file);
    return File.Exists(FilePath) ? Results.File(FilePath, "audio/wav") : Results.NotFound();
});

// Cloud login: a key for the session, then the account and its hashed password encrypted with it.
app.MapGet("/api/Login", (HttpContext ctx) =>
{
    string Key = Guid.NewGuid().ToString("N");
    ctx.Session.SetString("Key", Key);
    return Answer(0, null, Key);
});

app.MapPost("/api/Login/AxbUserLogin", async (HttpContext ctx, bool IsAdmin) =>
{
    string Key = ctx.Session.GetString("Key");
    if (Key == null)
    {
        return Answer(-2, "未登录", null);
    }
    JArray AP = JArray.Parse(CryptoHelper.DecryptString(Key, await Body(ctx)));
    string Account = (string)AP[0], Hash = (string)AP[1];
    lock (D)
    {
        Company C = IsAdmin ? D.Companies.FirstOrDefault(c => c.CompanyID.ToString() == Account) : null;
        AxbUserInfo U = IsAdmin ? null : D.Users.FirstOrDefault(u => u.Phone == Account);
        string Password = IsAdmin ? C?.Password : U?.Password;
        if (Password == null || CryptoHelper.GetMD5Code(Password, "MD5:") != Hash)
        {
            return Answer(1, "账号或者密码错误", null);
        }
        if ((IsAdmin ? C.IsEnable : U.IsEnable) == 0)
        {
            return Answer(1, "账号已停用", null);
        }
        return Answer(0, null, IsAdmin ? C : U);
    }
});

// Cloud actions, for the caller named by UserID and Admin whose password salts the body's Sign.
app.MapPost("/api/AxbCloud/{action}", async (HttpContext ctx, string action, int UserID, bool Admin, string Sign) =>
{
    string Json = await Body(ctx);
    lock (D)
    {
        AxbUserInfo U = Admin ? null : D.Users.FirstOrDefault(u => u.AxbCloudUserID == UserID);
        Company C = D.Companies.FirstOrDefault(c => c.CompanyID == (Admin ? UserID : U?.CompanyID));
        string Secret = Admin ? C?.Password : U?.Password;
        if (Secret == null || CryptoHelper.GetMD5Code(Json, Secret) != Sign)
        {
            return Answer(-2, "未登录", null);
        }
        bool IsCompanyAdmin = Admin && ctx.Request.Query["CompanyID"] == C.CompanyID.ToString();
        IEnumerable<AxbCDR> Calls = D.AxbCalls.Where(c => U == null ? c.CompanyID == C.CompanyID : c.UserID == U.AxbCloudUserID);
        switch (action)
        {
            case "CallTheNumber":
                AxbCallInfo ACI = JsonConvert.DeserializeObject<AxbCallInfo>(Json);
                if (U == null)
                {
                    return Answer(1, "管理员账号不能呼叫", null);
                }
                if (string.IsNullOrWhiteSpace(ACI.PhoneNumber))
                {
                    return Answer(1, "号码不能为空", null);
                }
                AxbCDR CDR = new AxbCDR
                {
                    ID = D.AxbCalls.Count == 0 ? 1 : D.AxbCalls.Max(c => c.ID) + 1,
                    CompanyID = C.CompanyID,
                    UserID = U.AxbCloudUserID,
                    CallerName = U.Name,
                    Caller = U.Phone,
                    MIDNumber = C.MidNumbers[D.AxbCalls.Count % C.MidNumbers.Count],
                    Called = ACI.PhoneNumber.Trim(),
                    StartTime = DateTime.Now,
                    CallStatus = "CALL_ING",
                };
                D.AxbCalls.Add(CDR);
                return Answer(0, null, $"正在呼叫 {CDR.Called}，请接听 {CDR.MIDNumber} 的来电");
            case "GetCompanyUserList":
                return IsCompanyAdmin ? Answer(0, null, D.Users.Where(u => u.CompanyID == C.CompanyID).ToList()) : Answer(1, "无权查看该公司", null);
            case "GetCompanyInfo":
                return IsCompanyAdmin ? Answer(0, null, C) : Answer(1, "无权查看该公司", null);
            case "ChangeUserInfo":
                AxbUserInfo Changed = JsonConvert.DeserializeObject<AxbUserInfo>(Json);
                AxbUserInfo Target = D.Users.FirstOrDefault(u => u.AxbCloudUserID == Changed.AxbCloudUserID && u.CompanyID == C.CompanyID);
                if (Target == null)
                {
                    return Answer(1, "用户不存在", null);
                }
                Target.Name = Changed.Name;
                Target.Password = Changed.Password;
                Target.UpdateTime = DateTime.Now;
                return Answer(0, null, null);
            default:
                return CallData(action, Calls, Json, ctx.Request);
        }
    }
});

// SIP management: a customer (A true) or one of its extensions logs in; the session keeps which.
app.MapPost("/api/Login/LoginWithoutCode", async (HttpContext ctx) =>
{
    JObject LI = JObject.Parse(CryptoHelper.DecryptString(AESKey, await Body(ctx)));
    string Account = (string)LI["U"];
    string Password = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String((string)LI["P"]));
    ctx.Session.Clear();
    lock (D)
    {
        if ((bool)LI["A"])
        {
            if (!D.Customers.Any(c => c.account == Account && c.CustomerPassword == Password))
            {
                return Answer(1, "账号或者密码错误", null);
            }
            ctx.Session.SetString("Customer", Account);
        }
        else
        {
            if (!D.Customers.SelectMany(c => c.Extensions).Any(e => e.A == Account && e.P == Password))
            {
                return Answer(1, "账号或者密码错误", null);
            }
            ctx.Session.SetString("Extension", Account);
        }
        return Answer(0, null, null);
    }
});

app.MapGet("/api/User", (HttpContext ctx) =>
{
    lock (D)
    {
        Customer C = LoggedCustomer(ctx);
        return C == null ? Answer(-2, "未登录", null) : Answer(0, null, C.Extensions);
    }
});

app.MapPost("/api/User", async (HttpContext ctx) =>
{
    Extension Changed = JsonConvert.DeserializeObject<Extension>(await Body(ctx));
    lock (D)
    {
        Customer C = LoggedCustomer(ctx);
        if (C == null)
        {
            return Answer(-2, "未登录", null);
        }
        Extension Target = C.Extensions.FirstOrDefault(e => e.A == Changed.A);
        if (Target == null)
        {
            return Answer(1, "分机不存在", null);
        }
        Target.N = Changed.N;
        Target.P = Changed.P;
        return Answer(0, null, null);
    }
});

app.MapGet("/api/User/GetAccountInfo", (HttpContext ctx) =>
{
    lock (D)
    {
        Customer C = LoggedCustomer(ctx);
        return C == null ? Answer(-2, "未登录", null) : Answer(0, null, new List<VosCustomerInfo> { C });
    }
});

// Call data: a customer's covers all its extensions, an extension's only its own calls.
app.MapPost("/api/CDR/{action}", async (HttpContext ctx, string action) =>
{
    string Json = await Body(ctx);
    lock (D)
    {
        Customer C = LoggedCustomer(ctx);
        string Ext = ctx.Session.GetString("Extension");
        if (C == null && Ext == null)
        {
            return Answer(-2, "未登录", null);
        }
        return CallData(action, D.SipCalls.Where(c => C == null ? c.Caller == Ext : C.Extensions.Any(e => e.A == c.Caller)), Json, ctx.Request);
    }
});

app.Run(app.Configuration["urls"] ?? "http://127.0.0.1:5081");

IResult Answer(int ErrorCode, string ErrorMsg, object Data)
{
    return Results.Content(JsonConvert.SerializeObject(new { ErrorCode, ErrorMsg, Data }), "application/json");
}

async Task<string> Body(HttpContext ctx)
{
    using StreamReader Reader = new StreamReader(ctx.Request.Body);
    return await Reader.ReadToEndAsync();
}

Customer LoggedCustomer(HttpContext ctx)
{
    string Account = ctx.Session.GetString("Customer");
    return D.Customers.FirstOrDefault(c => c.account == Account);
}

// GetCallHistory and GetCallStatistics over the caller's calls, on either side.
IResult CallData(string Action, IEnumerable<AxbCDR> Calls, string Json, HttpRequest Request)
{
    switch (Action)
    {
        case "GetCallHistory":
            return Answer(0, null, History(Calls, JsonConvert.DeserializeObject<CallHistoryArgument>(Json), Request));
        case "GetCallStatistics":
            return Answer(0, null, Statistics(Calls, JsonConvert.DeserializeObject<CallArgument>(Json)));
        default:
            return Answer(1, "未知操作：" + Action, null);
    }
}

// Newest first, Skip and Take applied; a recording's address goes in RP and the number dialled in RN.
List<CallHistoryInfo> History(IEnumerable<AxbCDR> Calls, CallHistoryArgument CHA, HttpRequest Request)
{
    string RecordUrl = $"{Request.Scheme}://{Request.Host}/api/Record/";
    return Calls.OrderByDescending(c => c.StartTime).Skip(CHA.Skip).Take(CHA.Take).Select(c => new CallHistoryInfo
    {
        CIN = c.ID.ToString(),
        CD = c.StartTime?.ToString("yyyy-MM-dd HH:mm:ss"),
        SS = c.AnswerTime?.ToString("yyyy-MM-dd HH:mm:ss"),
        ES = c.EndTime?.ToString("yyyy-MM-dd HH:mm:ss"),
        D = c.Duration,
        B = c.BillDuration,
        RP = c.RecordFile == null ? null : RecordUrl + c.RecordFile,
        RN = c.Called,
        HC = c.CallStatus,
    }).ToList();
}

// A row for each account and day from ST to ET: calls made, calls answered and seconds talked.
List<CallStatisticsInfo> Statistics(IEnumerable<AxbCDR> Calls, CallArgument CA)
{
    DateTime ST = CA.ST == null ? DateTime.MinValue : DateTime.Parse(CA.ST, CultureInfo.InvariantCulture);
    DateTime ET = CA.ET == null ? DateTime.MaxValue : DateTime.Parse(CA.ET, CultureInfo.InvariantCulture);
    return Calls.Where(c => c.StartTime >= ST && c.StartTime <= ET)
        .GroupBy(c => new { c.Caller, Date = c.StartTime.Value.ToString("yyyy-MM-dd") })
        .OrderBy(g => g.Key.Date).ThenBy(g => g.Key.Caller)
        .Select(g => new CallStatisticsInfo
        {
            AC = g.Key.Caller,
            Date = g.Key.Date,
            COA = g.Count(),
            COS = g.Count(c => c.AnswerTime != null),
            SS = g.Sum(c => c.Duration ?? 0),
        }).ToList();
}

class Data
{
    public string Version { get; set; }
    public List<Company> Companies { get; set; }
    public List<AxbUserInfo> Users { get; set; }
    public List<Customer> Customers { get; set; }
    public List<AxbCDR> AxbCalls { get; set; }
    public List<AxbCDR> SipCalls { get; set; }
}

/// <summary>
/// A cloud company with its pool of middle numbers.
/// </summary>
class Company : AxbCompanyInfo
{
    public List<string> MidNumbers { get; set; }
}

/// <summary>
/// A VOS customer with its extensions.
/// </summary>
class Customer : VosCustomerInfo
{
    public List<Extension> Extensions { get; set; }
}

class Extension
{
    public string A { get; set; }
    public string N { get; set; }
    public string P { get; set; }
}
