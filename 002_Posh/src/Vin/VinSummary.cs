/*
 * One display row of the summary grid. Each property carries the formatted value-and-percent line
 * from the matching column at this row's index, or null where that column has fewer entries.
 */
namespace Posh.Vin;

public class VinSummary
{
    public string ModelYear { get; set; }
    public string Body { get; set; }
    public string Pep { get; set; }
    public string Engine { get; set; }
    public string Transmission { get; set; }
    public string Paint { get; set; }
    public string Powertrain { get; set; }
    public string Trim { get; set; }
    public string Option { get; set; }
    public string Wheelbase { get; set; }
    public string Axle { get; set; }
    public string Roof { get; set; }
    public string Navigation { get; set; }
    public string Option1 { get; set; }
    public string Option2 { get; set; }
    public string Option3 { get; set; }
    public string Package1 { get; set; }
    public string Package2 { get; set; }
    public string Package3 { get; set; }
}
