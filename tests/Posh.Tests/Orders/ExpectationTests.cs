/*
 * Every test here builds orders with Order(), loads expectations, runs Check and reads the
 * results. Those results are the outcomes in ActiveRules and QualifyingRules, and each feature's
 * ValidationInfo and Tooltips. Rules reach the cache through RuleToExpectationConverter. Templates
 * reach it through TemplateToExpectationConverter after being read from the local database. The
 * finder holds only the Tow anchor, and the cache and converters share it, so option codes in
 * rules and templates land in Tow's column.
 */
using Posh.Core;
using Posh.Data;
using Posh.Orders;
using Posh.Tests.Data;

namespace Posh.Tests.Orders;

/// <summary>
/// The dealer's rules and templates turned into expectations, and orders evaluated against them
/// as the order list does: auto-apply first (EntityProcessor), then evaluation (EntityEvaluator).
/// The template test reads the local database, so the class is in the "LocalDb" collection.
/// </summary>
[Collection("LocalDb")]
public class ExpectationTests
{
    /// <summary>
    /// Static and shared by the tests, but only read. Each test instance loads it into its own
    /// finder.
    /// </summary>
    private static readonly PofAnchorColumn Tow = new() { UniqueId = "Tow", IsStandard = true, Index = 20, OptionCodesString = "53A, 53B" };

    /// <summary>
    /// xUnit makes a new class instance per test, so each test gets an empty finder and cache.
    /// </summary>
    private readonly EntryKeyFinder finder = new();
    private readonly OrdersDataCache cache;

    public ExpectationTests()
    {
        // The finder is filled before the cache is built from it.
        finder.Load(new IPofAnchorColumn[] { Tow });
        cache = new OrdersDataCache(finder);
    }

    /// <summary>
    /// SelectMany lets a rule yield more than one expectation. Each call makes a new converter on
    /// the test's finder, so rule codes are mapped through the Tow anchor.
    /// </summary>
    private void AddRules(params Rule[] rules)
        => cache.AddExpectations(rules.SelectMany(new RuleToExpectationConverter(finder).ConvertFrom).ToArray());

    /// <summary>
    /// Auto-apply runs first, so the values it sets are in place when the evaluator checks the
    /// order. Both steps add outcomes to ActiveRules: the auto-apply test sees one AutoApply and
    /// two Valid outcomes.
    /// </summary>
    private void Check(FeaturesCollection features)
    {
        cache.EntityProcessor.AutoUpdateOrders(features);
        cache.EntityEvaluator.EvaluateOrders(features);
    }

    /// <summary>
    /// Body is always F150, so a test varies only trim and pep, and null leaves that feature empty.
    /// </summary>
    private static FeaturesCollection Order(string trim, string pep)
    {
        var features = new FeaturesCollection();
        features.Body.CurrentValue = "F150";
        features.Trim.CurrentValue = trim;
        features.Pep.CurrentValue = pep;
        return features;
    }

    /// <summary>
    /// The rule runs when Trim is XL and then needs Pep to be 300A or 301A. RulesRuleID 7 comes
    /// back as the outcome's ExpectationID, and isWarning switches the same rule to a warning.
    /// </summary>
    private static Rule XlNeeds300Package(bool isWarning = false) => new()
    {
        RulesRuleID = 7,
        RuleDesc = "XL orders need a 300 package",
        RunCondition = "XL",
        ApplyRunConditionTo = "Trim",
        Criteria = "300A, 301A",
        ApplyCriteriaTo = "Pep",
        IsWarning = isWarning
    };

    [Fact]
    public void A_rule_an_order_breaks_marks_its_feature_with_the_rules_message_until_the_order_meets_it()
    {
        AddRules(XlNeeds300Package());
        var broken = Order("XL", "200A");
        // This order differs from the first one only in trim. The rule never runs for it, so it
        // ends with no active rules.
        var otherTrim = Order("XLT", "200A");

        Check(broken);
        Check(otherTrim);

        var outcome = Assert.Single(broken.ActiveRules);
        Assert.False(outcome.IsValid);
        Assert.Equal(ValidationStates.Error, outcome.State);
        Assert.Equal("XL orders need a 300 package", outcome.Message);
        Assert.Equal(7, outcome.ExpectationID);
        Assert.Equal(new[] { 7 }, broken.QualifyingRules);
        Assert.Equal(ValidationStates.Error, broken.Pep.ValidationInfo.RuleState);
        // The tooltip is phrased from the criteria and their feature, while the outcome's Message
        // is the rule's description.
        Assert.Equal(new[] { "Pep must be 300A or 301A" }, broken.Pep.Tooltips);
        Assert.Empty(otherTrim.ActiveRules);

        // The order is edited as the grid does: change states and rule results cleared, value set,
        // then checked again.
        broken.ClearChangeStates();
        broken.Pep.CurrentValue = "301A";
        Check(broken);

        // The rule still runs for the XL trim and is now met, so there is still one outcome, and
        // it is valid.
        Assert.True(Assert.Single(broken.ActiveRules).IsValid);
        Assert.Equal(ValidationStates.Valid, broken.Pep.ValidationInfo.RuleState);
        Assert.Empty(broken.Pep.Tooltips);
    }

    [Fact]
    public void A_warning_rule_leaves_the_order_valid_and_a_disabled_rule_is_met()
    {
        var warning = XlNeeds300Package(isWarning: true);
        AddRules(warning);
        var order = Order("XL", "200A");

        Check(order);

        // A warning shows as Warning on the outcome, on Pep and on Progress, and no feature takes
        // the Error state.
        Assert.Equal(ValidationStates.Warning, Assert.Single(order.ActiveRules).State);
        Assert.Equal(ValidationStates.Warning, order.Pep.ValidationInfo.RuleState);
        Assert.Equal(ValidationStates.Warning, order.Progress.ValidationInfo.RuleState);
        Assert.DoesNotContain(order.OfType<Feature>(), x => x.ValidationInfo.RuleState == ValidationStates.Error);

        // The Rule object is changed after it was converted, and the next check sees it. The
        // disabled rule still gives one outcome, but a valid one, and Pep drops to None rather
        // than Valid.
        warning.IsEnabled = false;
        order.ClearChangeStates();
        Check(order);

        Assert.True(Assert.Single(order.ActiveRules).IsValid);
        Assert.Equal(ValidationStates.None, order.Pep.ValidationInfo.RuleState);
    }

    [Fact]
    public void An_auto_apply_rule_sets_its_value_on_the_orders_it_qualifies_on()
    {
        // Body F150 makes the rule run. Criteria 53a on Options with AutoAddCriteria makes the
        // processor set that option on the order.
        AddRules(new Rule
        {
            RulesRuleID = 3,
            RuleDesc = "F150 orders get the tow package",
            RunCondition = "F150",
            ApplyRunConditionTo = "Body",
            Criteria = "53a",
            ApplyCriteriaTo = "Options",
            AutoAddCriteria = true
        });
        var f150 = Order("XL", "300A");
        var f250 = Order("XL", "300A");
        f250.Body.CurrentValue = "F250";

        Check(f150);
        Check(f250);

        // The code is mapped to its anchor column, whatever its case.
        Assert.Equal("53a", f150.Options["Tow"].CurrentValue);
        // The applied value counts as an update with origin NoticedOnly.
        Assert.Equal(EntryState.Updated, f150.Options["Tow"].ChangeState);
        Assert.Equal(ChangeOrigins.NoticedOnly, f150.Options["Tow"].ChangeOrigin);
        Assert.Equal(new[] { ValidationStates.AutoApply, ValidationStates.Valid, ValidationStates.Valid }, f150.ActiveRules.Select(x => x.State));
        // F250 fails the run condition, so no option value is set on that order.
        Assert.DoesNotContain(f250.Options, x => x.CurrentValue is not null);
    }

    [Fact]
    public async Task A_template_from_the_local_database_becomes_expectations_an_order_is_checked_against()
    {
        // Dealer 1 and F-150 match the template's DealerID and VehicleName, which is how
        // GetOrderTemplatesAsync picks it.
        var vehicle = new DealerVehicle { DealerID = 1, DealerCode = "F12345", VehicleKey = "K1", VehicleName = "F-150" };
        using var dbs = new SqliteDatabases();
        // The template goes into the remote database and is read back through the local context,
        // as the test name says.
        dbs.AddToRemote(new PofOrderTemplate
        {
            TemplateName = "Work", VehicleName = "F-150", DealerID = 1,
            Body = "F150", Pep = "300A", Trim = "XL", Options = "53B"
        });
        PofOrderTemplate[] templates;
        using (var db = dbs.GetLocalContext())
            templates = await db.GetOrderTemplatesAsync(vehicle);
        cache.AddExpectations(TemplateToExpectationConverter.ConvertOrderTemplates(finder, templates));
        // Both orders start with body F150 from Order(). otherBody is switched to F250 so it fails
        // the template's body requirement.
        var order = Order(null, null);
        var otherBody = Order(null, null);
        otherBody.Body.CurrentValue = "F250";

        // Applied as the order list applies a template: its name as an option, then checked.
        foreach (var features in new[] { order, otherBody })
        {
            // The template's name is both the entry's key and its value.
            features.UpdateEntry(new EntryValue("Options", "Work", "Work"));
            Check(features);
        }

        // The template's Pep, Trim and option 53B are all applied, and 53B lands in Tow's column
        // through the finder.
        Assert.Equal(("300A", "XL", "53B"), (order.Pep.CurrentValue, order.Trim.CurrentValue, order.Options["Tow"].CurrentValue));
        // The first outcome is left out, so only the outcomes after it must be valid.
        Assert.All(order.ActiveRules.Skip(1), x => Assert.True(x.IsValid));
        Assert.Null(otherBody.Pep.CurrentValue);
        // Both the processor and the evaluator record the failed body check.
        Assert.All(otherBody.ActiveRules, x => Assert.Equal("Template Work requires Body F150", x.Message));
        Assert.Equal(2, otherBody.ActiveRules.Count(x => !x.IsValid));
        // The template's values stay unapplied on the failed order, and its Body is marked
        // AutoApplyFailed.
        Assert.Equal(ValidationStates.AutoApplyFailed, otherBody.Body.ValidationInfo.RuleState);
    }
}
