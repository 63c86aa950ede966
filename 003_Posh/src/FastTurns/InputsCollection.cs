/*
 * Holds six sets of fast-turn calculator inputs and chooses one for each fast turn by its data
 * format level, sub-category and sub-category code. Option codes are sorted into medium and high
 * priority sets, read from comma-separated strings; any other option code falls to the low set. A
 * static Inputs instance is shared, and the static helpers route calls to it, replace it with a
 * JSON copy, or store a copy in app settings and save them. The private priority sets carry
 * JsonProperty so they survive those JSON round trips.
 */
using Posh.Core;
using Posh.Data;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System;

namespace Posh.FastTurns;

public class InputsCollection
{
    [JsonProperty]
    private HashSet<string> highPriorityOptions = new();
    [JsonProperty]
    private HashSet<string> mediumPriorityOptions = new();
    
    public InputsCollection()
    {
        // Each quantity basis starts at 100, and region numbers are ignored only when the active
        // dealer vehicle's division code is "L".
        SummaryInputs = new()
        {
            IgnoreRegionNumbers = AppSettings.State.ActiveDealerVehicle.DivisionCode == "L",
            DemandScoreQtyBasis = 100,
            SupplyRegionSalesQtyBasis = 100,
            TurnRateRegionSalesQtyBasis = 100
        };
        DetailInputs = new();
        PaintInputs = new();
        OptionMediumInputs = new();
        OptionHighInputs = new();
        OptionLowInputs = new();
    }

    public FastTurnInputs SummaryInputs { get; set; }
    public FastTurnInputs DetailInputs { get; set; }
    public FastTurnInputs PaintInputs { get; set; }
    public FastTurnInputs OptionMediumInputs { get; set; }
    public FastTurnInputs OptionHighInputs { get; set; }
    public FastTurnInputs OptionLowInputs { get; set; }

    public void SetOptionInputs(FastTurnCalculatorOptionPriority optionPriorities)
    {
        // A null or empty string keeps the existing set rather than clearing it. Split does not
        // trim, so "A, B" gives "A" and " B".
        if (!String.IsNullOrEmpty(optionPriorities.MediumPriorityOptions))
        {
            mediumPriorityOptions = optionPriorities.MediumPriorityOptions.Split(',').ToHashSet();
        }
        
        if (!String.IsNullOrEmpty(optionPriorities.HighPriorityOptions))
        {
            highPriorityOptions = optionPriorities.HighPriorityOptions.Split(',').ToHashSet();
        }
    }

    public FastTurnInputs GetCalculatorInputs(IFastTurn fastTurn)
    {
        // The order of checks matters: a Summary-level turn gets SummaryInputs even when its
        // sub-category is Paint or Options.
        if (fastTurn.DataFormatLevel == "Summary")
        {
            return SummaryInputs;
        }

        if (fastTurn.SubCategory == "Paint")
        {
            return PaintInputs;
        }

        if (fastTurn.SubCategory == "Options")
        {
            // A code listed in both sets resolves to medium because medium is checked first.
            if (mediumPriorityOptions.Contains(fastTurn.SubCategoryCode ?? string.Empty))
            {
                return OptionMediumInputs;
            }
            
            if (highPriorityOptions.Contains(fastTurn.SubCategoryCode ?? string.Empty))
            {
                return OptionHighInputs;
            }

            return OptionLowInputs;
        }
        
        return DetailInputs;
    }

    public static void SetFastTurnOptionInputs(FastTurnCalculatorOptionPriority optionPriorities)
    {
        Inputs.SetOptionInputs(optionPriorities);
    }
    
    public static FastTurnInputs GetInputs(IFastTurn fastTurn)
    {
        return Inputs.GetCalculatorInputs(fastTurn);
    }
    
    public static void RestoreInputs(InputsCollection inputs)
    {
        // The serialize and deserialize round trip makes Inputs an independent copy, so later
        // edits to the argument do not reach it.
        var inputString = JsonConvert.SerializeObject(inputs);
        Inputs = JsonConvert.DeserializeObject<InputsCollection>(inputString);
    }
    
    public static void CacheInputs()
    {
        var inputString = JsonConvert.SerializeObject(Inputs);
        // The same round trip stores a separate copy in settings before saving.
        AppSettings.Default.FastTurnInputs = JsonConvert.DeserializeObject<InputsCollection>(inputString);
        AppSettings.Default.Save();
    }
    
    public static InputsCollection Inputs
    { 
        get; 
        set; 
    } = new();
}
