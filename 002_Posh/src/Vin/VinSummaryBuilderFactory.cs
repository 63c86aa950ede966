/*
 * Turns an array of vehicle details into a unit count, a mean days-on-lot and a grid of per-field
 * distributions. CompileVinSummary fills one private array of formatted lines per field.
 * ToDataGridFriendly then transposes those columns into VinSummary rows, so the i-th row holds
 * each column's i-th most common value. Most column arrays are set only by CompileVinSummary, so
 * MaxSize and ToDataGridFriendly need it to have run first.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Posh.Data;

namespace Posh.Vin;

public class VinSummaryBuilderFactory
{
    public int NumberOfUnits { get; set; }

    public int AvgDOL { get; set; }

    public VinSummary[] Summaries { get; set; }

    private string[] ModelYears { get; set; }
    private string[] Bodys { get; set; }
    private string[] Peps { get; set; }
    private string[] Powertrains { get; set; }
    private string[] Paints { get; set; }
    private string[] Trims { get; set; }
    private string[] Wheelbases { get; set; }
    private string[] Axles { get; set; }
    private string[] Roofs { get; set; }
    private string[] Navigations { get; set; }
    private string[] Options1 { get; set; }
    private string[] Options2 { get; set; }
    private string[] Options3 { get; set; }
    private string[] Packages1 { get; set; }
    private string[] Packages2 { get; set; }
    private string[] Packages3 { get; set; }
    private string[] Options { get; set; } = Array.Empty<string>();

    public Task CompileVinSummaryAsync(VINDetail[] vinDetails)
    {
        // Runs the whole compile on the thread pool and writes the public properties there, so
        // read them only after the task completes.
        return Task.Run(() => CompileVinSummary(vinDetails));
    }

    public void CompileVinSummary(VINDetail[] vinDetails)
    {
        NumberOfUnits = vinDetails.Length;
        // Vehicles without a days-on-lot value are left out of the mean; if none have one, AvgDOL
        // keeps its previous value. The cast truncates, so values 10 and 15 give 12.
        var avg = vinDetails.Select(x => x.DaysOnLotNumber).Where(x => x.HasValue).ToArray();
        if (avg.Length > 0)
        {
            AvgDOL = (int)avg.Average(x => x)!;
        }

        Bodys = vinDetails.CalculateSummary(x => x.Body);
        ModelYears = vinDetails.CalculateSummary(x => x.ModelYear.ToString());
        Paints = vinDetails.CalculateSummary(x => x.Paint);
        Peps = vinDetails.CalculateSummary(x => x.Pep);
        Powertrains = vinDetails.CalculateSummary(x => x.Powertrain);
        Trims = vinDetails.CalculateSummary(x => x.Trim);
        Wheelbases = vinDetails.CalculateSummary(x => x.Wheelbase);
        Axles = vinDetails.CalculateSummary(x => x.Axle);
        Roofs = vinDetails.CalculateSummary(x => x.Roof); 
        Navigations = vinDetails.CalculateSummary(x => x.Navigation); 
        Options1 = vinDetails.CalculateSummary(x => x.Option1);
        Options2 = vinDetails.CalculateSummary(x => x.Option2);
        Options3 = vinDetails.CalculateSummary(x => x.Option3);
        Packages1 = vinDetails.CalculateSummary(x => x.Package1);
        Packages2 = vinDetails.CalculateSummary(x => x.Package2);
        Packages3 = vinDetails.CalculateSummary(x => x.Package3);
        // Each vehicle's Extra is split on commas, and every entry is wrapped in a detail so
        // CalculateSummary can group on it. Shares are of all option entries rather than of
        // vehicles, so "A,B" and "A" give A 67% and B 33%. Repeats within one Extra are counted,
        // and entries are not trimmed.
        Options = vinDetails.SelectMany(x => x.Extra?.Split(',') ?? Array.Empty<string>())
                          .Where(x => x != null)
                          .Select(x => new VINDetail { Extra = x})
                          .ToArray()
                          .CalculateSummary(x => x.Extra);

        // Rows are built last, once every column array is set.
        Summaries = ToDataGridFriendly();
    }

    public int MaxSize()
    {
        // The row count is the longest column; shorter columns leave nulls in the later rows.
        return new[]
        {
            ModelYears.Length, Bodys.Length, Peps.Length, Paints.Length, Powertrains.Length,
            Trims.Length, Options.Length, Wheelbases.Length, Axles.Length, Roofs.Length, 
            Navigations.Length, Options1.Length, Options2.Length, Options3.Length, 
            Packages1.Length, Packages2.Length, Packages3.Length
        }.Max();
    }

    public VinSummary[] ToDataGridFriendly()
    {
        var list = new VinSummary[MaxSize()];

        for (var i = 0; i < list.Length; i++)
        {
            // Each column is sorted by descending frequency, so row 0 holds every field's most
            // common value.
            list[i] = new VinSummary
            {
                Axle = Axles.TryFindByIndex(i),
                Body = Bodys.TryFindByIndex(i),
                ModelYear = ModelYears.TryFindByIndex(i),
                Option = Options.TryFindByIndex(i),
                Paint = Paints.TryFindByIndex(i),
                Pep = Peps.TryFindByIndex(i),
                Powertrain = Powertrains.TryFindByIndex(i),
                Trim = Trims.TryFindByIndex(i),
                Wheelbase = Wheelbases.TryFindByIndex(i),
                Roof = Roofs.TryFindByIndex(i),
                Navigation = Navigations.TryFindByIndex(i),
                Option1 = Options1.TryFindByIndex(i),
                Option2 = Options2.TryFindByIndex(i),
                Option3 = Options3.TryFindByIndex(i),
                Package1 = Packages1.TryFindByIndex(i),
                Package2 = Packages2.TryFindByIndex(i),
                Package3 = Packages3.TryFindByIndex(i)
            };
        }

        // These nine arrays are released once the rows exist, so MaxSize or another
        // ToDataGridFriendly call throws until CompileVinSummary runs again; the other columns are
        // kept.
        Axles = null;
        Bodys = null;
        ModelYears = null;
        Options = null;
        Paints = null;
        Peps = null;
        Powertrains = null;
        Trims = null;
        Wheelbases = null;

        return list;
    }
}
