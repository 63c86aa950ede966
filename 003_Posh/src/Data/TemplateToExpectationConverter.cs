/*
 * Converts order templates into expectations. Each template gives one auto-add expectation that
 * applies its wheelbase, PEP, powertrain, trim and option codes. When the template names a body, a
 * second auto-remove expectation also asserts that body. An optional key finder maps each option
 * code to its unique id.
 */
using Posh.Core.Entities.Internal;
using Posh.Core;

using Precision.Common;

namespace Posh.Data;


public class TemplateToExpectationConverter : IEntityEvaluationConverter<PofOrderTemplate>
{
	private readonly IEntryKeyFinder _finder;

	/// <summary>
	/// Results are flattened in input order; two templates, where only the second has a Body, give
	/// three expectations.
	/// </summary>
	public static Expectation[] ConvertOrderTemplates(IEntryKeyFinder finder, params PofOrderTemplate[] templates)
	{
		var c = new TemplateToExpectationConverter(finder);
		return templates.SelectMany(c.ConvertFrom).ToArray();
	}

	public TemplateToExpectationConverter(IEntryKeyFinder finder) { _finder = finder; }

	public IEnumerable<Expectation> ConvertFrom(PofOrderTemplate template)
	{
		var autoApplyEntries = CreateActionEntries(template).ToArray();
		var expectation = new Expectation(autoApplyEntries, new TemplateRule(template))
		{
			Qualifications = CreateQualifications(template).ToArray(),
			Mode = Expectation.AutoApplyModes.AutoAdd
		};
		// Built after the expectation so that its ToString can fill AssertionDescription.
		var defaultOutcome = new Outcome
		{
			ExpectationID = expectation.RuleID,
			Message = template.Description ?? template.TemplateName,
			State = ValidationStates.AutoApply,
			AssertionDescription = expectation.ToString() ?? string.Empty
		};
		// Codes and keys are taken from the same fields in the same order, so Wheelbase set with
		// Options "A,B" gives three of each, matched index by index.
		expectation.Criteria = new Assertion(string.Empty, true, SelectCodes(template).ToArray(), CreateEntryKeys(template).ToArray())
		{
			Description = "Template " + template.TemplateName
		};
		expectation.Criteria.SetDefaultOutcome(defaultOutcome);
		yield return expectation;
		// An empty Body, not just a null one, produces no second expectation.
		if (template.Body.IsNotNullOrEmpty()) { yield return CreateBodyErrorMessage(template); }
	}

	private IEnumerable<IEntryKey> CreateEntryKeys(PofOrderTemplate template)
	{
		if (template.Wheelbase.IsNotNullOrEmpty()) yield return MemberKeys.Wheelbase;

		if (template.Pep.IsNotNullOrEmpty()) yield return MemberKeys.Pep;

		if (template.Powertrain.IsNotNullOrEmpty()) yield return MemberKeys.Powertrain;

		if (template.Trim.IsNotNullOrEmpty()) yield return MemberKeys.Trim;

		if (template.Options.IsNotNullOrEmpty())
		{
			// Values are not trimmed: "A, B" yields "A" and " B", and each is looked up as is.
			var values = template.Options.Split(',');
			foreach (var value in values)
			{
				var uniqueId = "Options";
				// Without a finder every option key gets the literal id "Options".
				if (_finder != null) uniqueId = _finder.GetUniqueIdFromOption(value);
				yield return new EntryKey(uniqueId, "Options");
			}
		}
	}
	private IEnumerable<string> SelectCodes(PofOrderTemplate template)
	{
		if (template.Wheelbase.IsNotNullOrEmpty()) yield return template.Wheelbase;
		if (template.Pep.IsNotNullOrEmpty()) yield return template.Pep;
		if (template.Powertrain.IsNotNullOrEmpty()) yield return template.Powertrain;
		if (template.Trim.IsNotNullOrEmpty()) yield return template.Trim;
		if (template.Options.IsNotNullOrEmpty())
		{
			var values = template.Options.Split(',');
			foreach (var value in values)
			{
				yield return value;
			}
		}
	}
	private IEnumerable<Condition> CreateQualifications(PofOrderTemplate template)
	{
		// This condition is always present and carries the template's own name.
		yield return new Condition("Options", true, template.TemplateName);
		if (template.Body.IsNotNullOrEmpty()) yield return new Condition("Body", true, template.Body);
	}

	internal IEnumerable<EntryValue> CreateActionEntries(PofOrderTemplate template)
	{
		// Only null is tested here, unlike the criteria builders, so an empty Trim still adds an
		// applied entry with an empty value.
		if (template.Wheelbase is not null) yield return new EntryValue("Wheelbase", template.Wheelbase, EntryState.Applied);
		if (template.Pep is not null) yield return new EntryValue("Pep", template.Pep, EntryState.Applied);
		if (template.Powertrain is not null) yield return new EntryValue("Powertrain", template.Powertrain, EntryState.Applied);
		if (template.Trim is not null) yield return new EntryValue("Trim", template.Trim, EntryState.Applied);
		if (template.Options is not null)
		{
			var values = template.Options.Split(',');
			foreach (var value in values)
			{
				var uniqueId = "Options";
				if (_finder != null) uniqueId = _finder.GetUniqueIdFromOption(value);
				yield return new EntryValue("Options", uniqueId, value, EntryState.Applied);
			}
		}

		// Comes last, in Created state, recording the template under Options with its name as both
		// id and value.
		yield return new EntryValue("Options", template.TemplateName, template.TemplateName, EntryState.Created);
	}
	private Expectation CreateBodyErrorMessage(PofOrderTemplate template)
	{
		// Holds the same Created entry that CreateActionEntries ends with.
		var appliedEntries = new[] {
			new EntryValue("Options", template.TemplateName, template.TemplateName, EntryState.Created)
		};
		var err = new Expectation(appliedEntries, new TemplateRule(template))
		{
			Qualifications = new[] {
					new Condition("Options", true, template.TemplateName),
					new Condition("Body", false, template.Body)
				},
			Mode = Expectation.AutoApplyModes.AutoRemove
		};
		err.Criteria = new Assertion("Body", true, new[] { template.Body }, new[] { MemberKeys.Body })
		{
			Description = "Template " + template.TemplateName + " requires Body " + template.Body
		};
		// Uses ExpectationID 0 and the AutoApplyFailed state, with the same text as the assertion
		// description.
		var outcome = new Outcome
		{
			ExpectationID = 0,
			Message = "Template " + template.TemplateName + " requires Body " + template.Body,
			State = ValidationStates.AutoApplyFailed
		};
		err.Criteria.SetDefaultOutcome(outcome);
		return err;
	}
}
