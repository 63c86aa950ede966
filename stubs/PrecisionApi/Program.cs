// Stand-in for the order web API that Posh's PrecisionHttpClient calls (outside; it cannot be had
// here): an ASP.NET Core server on loopback serving each endpoint the client calls, under the
// address the setting PrecisionUrl names. It keeps in memory what it is sent (OrderBook) and
// answers from it. Start: dotnet run --project stubs/PrecisionApi -- --urls http://127.0.0.1:5080
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Mvc;

namespace PrecisionApi;

public static class Program
{
    public static void Main(string[] args) => Build(args).Run();

    public static WebApplication Build(params string[] args)
    {
        var app = WebApplication.CreateBuilder(args).Build();
        var book = new OrderBook();

        app.MapPost("orders/posh/analyst", (OrderRequest r) => book.Find(r, _ => true));
        app.MapPost("orders/posh/wbdo", (OrderRequest r) => book.Find(r, OrderBook.IsInWbdo));
        app.MapPost("orders/posh/ev", (OrderRequest r) => book.Find(r, o => OrderBook.Text(o, "OrderType") == "EV"));
        app.MapPost("wholesale/posh/extraIncoming", (OrderRequest r) => book.Find(r, OrderBook.IsExtraIncoming));
        app.MapPost("orders/posh/analyst/save", async (HttpRequest r) => book.Save(await ReadAsync(r)));
        app.MapPost("orders/posh/audit", ([FromBody] string[] ids) => book.Audit(ids));
        app.MapPost("orders/posh/analyst/refresh", ([FromBody] string[] ids) => book.Refresh(ids));
        app.MapPost("orders/posh/analyst/delete", ([FromBody] string[] ids) => book.Delete(ids));
        app.MapGet("orders/posh/orderNumbers", (int dealerID) => book.OrderNumbers(dealerID));
        app.MapGet("wholesale/posh", (string d, string v) => book.WholesaleDetails(d, v));
        app.MapPost("wholesale/posh", (string d, string v, string u, CommitmentSave[] sent) => book.SaveCommitments(d, v, u, sent));
        app.MapGet("wholesale/posh/wbdo", (string d, string v) => book.Commitments(d, v));
        return app;
    }

    private static async Task<JsonArray> ReadAsync(HttpRequest request)
    {
        using var reader = new StreamReader(request.Body);
        return JsonNode.Parse(await reader.ReadToEndAsync(), new JsonNodeOptions { PropertyNameCaseInsensitive = true }).AsArray();
    }
}

/// <summary>The body of the order loads; Scopes are flags: 1 unscheduled, 2 scheduled, 4 locked, 8 ownership.</summary>
public record OrderRequest(int Scopes, string DealerCode, int DealerID, string VehicleName, string VehicleKey, string CreatedBy, int DaysBack = -1);

public record CommitmentSave(string Entity, string EntityID, int CommitmentCount, string RegAllocVlCode, int DemandCount);
