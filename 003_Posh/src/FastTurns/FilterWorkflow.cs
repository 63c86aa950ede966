/*
 * Builds a filter message from workflow steps and broadcasts it through the default weak-reference
 * messenger as an IFilterCodeMessage. The constructor turns each non-summary step into a filter
 * entry that carries one shared action, and the modifier-key flags always report false.
 */
using CommunityToolkit.Mvvm.Messaging;
using Posh.App.Core;
using Posh.Messages;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Posh.FastTurns;

public class FilterWorkflow : IFilterCodeMessage
{
    private readonly FilterWorkflowStep[] filters;

    public static void SendFilterMessage(WorkflowStep step, WorkflowChangedAction action) => SendFilterMessage(new[] { step }, action);

    public static void SendFilterMessage(IEnumerable<WorkflowStep> steps, WorkflowChangedAction action)
    {
        var message = new FilterWorkflow(steps, action);

        WeakReferenceMessenger.Default.Send<IFilterCodeMessage>(message);
    }

    private class FilterWorkflowStep : ICodeFilter, ICategoryFilter
    {
        public string[] Codes { get; set; }
        public string CategoryName { get; set; }
        public FilterMessageActions FilterAction { get; set; }

        public FilterWorkflowStep(WorkflowStep step, FilterMessageActions filterMessageAction)
        {
            this.FilterAction = filterMessageAction;

            // A "Filter" step names its category in its first code, which must exist, and filters
            // by category alone with no codes.
            if (step?.CategoryName == "Filter")
            {
                this.CategoryName = step.Codes.First();
                this.Codes = Array.Empty<string>();
            }
            else
            {
                // The null step used for ClearFilter lands here, giving a null category and an
                // empty code list.
                this.CategoryName = step?.CategoryName;
                this.Codes = step?.Codes ?? Array.Empty<string>();                
            }
        }
    }

    public bool IsCtrlDown => false;
    public bool IsShiftDown => false;
    public bool IsAltDown => false;


    public ICodeFilter[] GetFilters() => filters;

    public FilterWorkflow(IEnumerable<WorkflowStep> steps, WorkflowChangedAction action)
    {
        var filterMessageAction = action == WorkflowChangedAction.Add ? FilterMessageActions.FilterTo : FilterMessageActions.RemoveFromFilter;
        // Summary steps never become filters; any action other than Add maps to
        // RemoveFromFilter.
        filters = steps.Where(x => x.CategoryName != "Summary").Select(x => new FilterWorkflowStep(x, filterMessageAction)).ToArray();

        // For example, removing only a Summary step leaves zero filters, so one ClearFilter entry
        // is sent instead; an Add with no usable steps still sends an empty array.
        if (filters.Length == 0 && filterMessageAction == FilterMessageActions.RemoveFromFilter)
        {
            filters = new[] { new FilterWorkflowStep(null, FilterMessageActions.ClearFilter) };
        }
    }
}
