/*
 * Holds one wholesale commitment line, comparing the Wbdo count with the analyst count and
 * exposing the resulting audit text through Message. Entity, Body and Powertrain live in a
 * FeaturesCollection, and setting Entity can also fill Body and Powertrain from it. Changing the
 * analyst count first resets audit state and raises CommitmentChanging. SetValidationResults
 * recomputes the audit from both counts. Both paths raise PropertyChanged for Message so views
 * refresh the combined tooltip text.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection.PortableExecutable;
using Newtonsoft.Json;
using Posh.Core;
using Posh.Shared;
using Precision.Common;

namespace Posh.Orders;

#nullable disable
public class WholesaleOtdCommitment : INotifyPropertyChanged
{
    public event CommitmentChangingEventHandler CommitmentChanging;
    public event PropertyChangedEventHandler PropertyChanged;

    public string Entity
    {
        get => Features.EntityCode.CurrentValue ?? string.Empty;
        set
        {
            Features.EntityCode.CurrentValue = value;
            // A dotted code fills Body from the first segment and Powertrain from the last, so
            // "A.B.C" gives Body "A" and Powertrain "C"; without a dot, both keep their previous
            // values.
            if (value.Contains('.'))
            {
                Features.Powertrain.CurrentValue = value.Split('.').Last();
                Features.Body.CurrentValue = value?.Split('.').First();
            }
        }
    }
    public string Body => Features.Body.CurrentValue ?? string.Empty;

    public string Powertrain => Features.Powertrain.CurrentValue ?? string.Empty;

    /// <summary>
    /// Union drops repeated tooltip lines before they are joined with newlines, and a null
    /// AuditResults adds nothing.
    /// </summary>
    public string Message => Features.EntityCode.ValidationInfo.Tooltips
        .Union(Features.Body.ValidationInfo.Tooltips)
        .Union(Features.Powertrain.ValidationInfo.Tooltips)
        .Union(AuditResults?.Tooltips ?? new())
        .StringJoin("\n");

    [JsonConverter(typeof(NullToZeroConverter))]
    public int WbdoCommitmentCount
    {
        get => wbdoCommitmentCount;
        set
        {
            var oldCount = wbdoCommitmentCount;
            // Raises only on an actual change; SetValidationResults raises this name again after
            // recomputing the audit.
            if (oldCount != value)
            {
                wbdoCommitmentCount = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(WbdoCommitmentCount)));
            }
        }
    }
	
    public int AnalystCommitmentCount 
	{ 
		get => analystCommitmentCount;
        // Every analyst count change goes through RaiseCommitmentChanged, so audit state is reset
        // and listeners are warned before the value moves.
        set => RaiseCommitmentChanged(value);
	}

    public int? DemandCount 
	{
		get => demandCount;
		set 
		{
			var oldDemand = demandCount;
			if (oldDemand != value)
			{
				demandCount = value;
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DemandCount)));
			}
		}
	}
    public void RaiseCommitmentChanged(int newValue)
    {
        var oldCount = analystCommitmentCount;
        if (oldCount != newValue)
        {
            // The previous audit is discarded and entry change states cleared, so Message stops
            // showing results computed for the old count.
            AuditResults = new Feature();
            Features.ClearChangeStates();
            // Fires before the field is updated, so handlers reading AnalystCommitmentCount still
            // see the old count, with both counts in the event args.
            CommitmentChanging?.Invoke(this, new CommitmentChangingEventArgs(oldCount, newValue));
            analystCommitmentCount = newValue;

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(AnalystCommitmentCount)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Message)));
        }
    }

    /// <summary>
    /// The first value for each property acts as a filter and a missing one matches anything, so an
    /// empty array returns true; values holding only Body "A" match every line whose Body is "A",
    /// and any differing value returns false.
    /// </summary>
    public bool IntersectsWith(EntryValue[] values)
    {
        var entity = values.Where(x => x.PropertyName == "Entity").Select(x => x.Value).FirstOrDefault();
        var body = values.Where(x => x.PropertyName == "Body").Select(x => x.Value).FirstOrDefault();
        var powertrain = values.Where(x => x.PropertyName == "Powertrain").Select(x => x.Value).FirstOrDefault();

        if (entity != null && entity != Entity)
            return false;
        if (body != null && body != Body)
            return false;
        if (powertrain != null && powertrain != Powertrain)
            return false;

        return true;
    }

    public void SetValidationResults()
    {
        var results = new ValidationResults();

        results.AuditState = ValidationStates.Compliant;

        // Both counts at zero leave nothing to audit (None); unequal counts, such as 3 against 2,
        // keep the Compliant state but add the mismatch text as a tooltip; equal non-zero counts,
        // such as 3 and 3, become a plain Success.
        if (WbdoCommitmentCount == 0 && AnalystCommitmentCount== 0)
        {
            results.AuditState = ValidationStates.None;
        }
        else
        {
            if (WbdoCommitmentCount != AnalystCommitmentCount)
            {
                results.AuditResults.Message = "Wbdo & Analyst don't match";
                results.Tooltips.Add(results.AuditResults.Message);
            }
            else
            {
                results = new ValidationResults { AuditState = ValidationStates.Success };
            }
        }

        // AuditResults is replaced rather than edited, then Message is raised so it picks up the
        // new tooltip.
        AuditResults = new Feature { ValidationInfo = results };
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(WbdoCommitmentCount)));
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Message)));
    }

    [JsonIgnore]
    public Feature  AuditResults { get; private set; } = new Feature();

    [JsonIgnore]
    public FeaturesCollection Features { get;  } = new FeaturesCollection();

    [JsonProperty("Description")]
    public string EntityDescription { get; set; } = String.Empty;

    public string EntityID { get; set; } = String.Empty;

    public string WholesaleVehicleName { get; set; } = String.Empty;

    public string RegAllocVlCode { get; set; } = String.Empty;

    private int analystCommitmentCount;
    private int wbdoCommitmentCount;
    private int? demandCount;
}
#nullable restore
