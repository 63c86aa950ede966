/*
 * Provides design-time sample view models for the XAML designer. Each static property returns a
 * populated instance only while running inside the designer and returns null at run time.
 * Constructor dependencies are passed as null, so these instances are only good for showing layout
 * and sample values. Collection properties are filled with collection initializers, which call Add
 * on the collection the object already holds.
 */
using Posh.Data;
using Posh.Orders;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Posh.App.ViewModels;
using Posh.App.Core;
using Posh.Core;
using Posh.FastTurns;
using System.Collections.ObjectModel;

namespace Posh.App.ViewModels
{
    /// <summary>
    /// Every property is static and builds a fresh object on each access.
    /// </summary>
    internal static class Designer
    {
        /// <summary>
        /// Evaluated once, when the class is first used. The later properties call
        /// GetIsInDesignMode again on every access instead.
        /// </summary>
        static bool isDesignMode = DesignerProperties.GetIsInDesignMode(new System.Windows.DependencyObject());

        public static OrderCountViewModel OrderCountViewModel => isDesignMode ?
            new OrderCountViewModel()
            {
                RetailCount = 11,
                StockCount = 5
            }
            :
            null;

        /// <summary>
        /// The TotalsSync initializer has no new, so it sets values on the TotalsSync object the
        /// view model already created.
        /// </summary>
        public static AllOrdersViewModel AllOrdersViewModel => isDesignMode
            ? new AllOrdersViewModel(null, null, new OrdersCollection())
            {
                TotalsSync =
                {
                    TotalSuccessCount = 5,
                    TotalFailedCount = 3,
                    TotalPendingCount = 1
                }
            }
            :
            null;

        /// <summary>
        /// Has one enabled rule and one disabled rule, so both states can be seen in the designer.
        /// </summary>
        public static RulesListViewModel RulesListViewModel => isDesignMode
            ? new RulesListViewModel(null)
            {
                Rules = new ObservableCollection<ObservableRule>() { new ObservableRule(new Rule()
                {
                    RuleDesc = "Warning:  Are you sure you want a manual P8F?* ",
                    RuleAction = "Warning",
                    Tags = "GALMEVAN guidance",
                    Criteria = "F/U",
                    RunCondition = "P8F",
                    AssignmentCategory = "Country",
                    RulesRuleID = 125,
                    IsEnabled = true
                }),
                new ObservableRule(new Rule()
                {
                    RuleDesc = "Im a disabled rule!",
                    RuleAction = "Warning",
                    Tags = "IR",
                    Criteria = "F/U",
                    RunCondition = "P8F",
                    AssignmentCategory = "Country",
                    RulesRuleID = 1111,
                    IsEnabled = false
                })
                }
            }
            :
            null;

        /// <summary>
        /// The service is built with null dependencies and is set to look like it is running with
        /// one failure, which gives the widget data to show in the designer.
        /// </summary>
        public static OrderProgressWidgetViewModel OrderProgressWidgetViewModel => isDesignMode
            ? new OrderProgressWidgetViewModel(new RefreshOrdersService(null, null)
            {
                IsRunning = true,
                FailedCount = 1
            })
            : null;

        /// <summary>
        /// Summaries is filled through Add on the existing collection, not replaced.
        /// </summary>
        public static WholesaleSummaryViewModel WholesaleSummaryViewModel => isDesignMode
            ? new WholesaleSummaryViewModel()
            {
                Summaries =
                {
                    new WholesaleSummary()
                    { Allocation = 5, Entered = 2, InWbdo = 1, Updated = DateTime.Now, WholesaleVehicleName = "Expedition" }
                }
            }
            :
            null;

        /// <summary>
        /// Its four commitments are the same sample set as PickEntityDialogViewModel below, so the
        /// two views show matching data.
        /// </summary>
        public static WholesaleCommitmentsViewModel WholesaleCommitmentsViewModel => isDesignMode ?
            new WholesaleCommitmentsViewModel(null)
            {
                Commitments =
                {
                    new WholesaleOtdCommitment()
                    {
                        EntityDescription = "U0G 1.5L 4x2 Active",
                        Entity = "U0G.P/T",
                        WbdoCommitmentCount = 1,
                        WholesaleVehicleName = "Expedition"
                    },
                    new WholesaleOtdCommitment { EntityDescription = "U9N 2.5L 4x4 ST Line Select", Entity = "U9N.P/T", WbdoCommitmentCount = 3, WholesaleVehicleName = "Expedition" },
                    new WholesaleOtdCommitment { EntityDescription = "U0M 1.5L 4X2 ST Line", Entity = "U0M.P/T", WbdoCommitmentCount = 4, WholesaleVehicleName = "Expedition" },
                    new WholesaleOtdCommitment { EntityDescription = "U0M 2.5L 4X2 ST Line", Entity = "U0M.P/G", WbdoCommitmentCount = 6, WholesaleVehicleName = "Expedition" }
                }
            }
            :
            null;

        /// <summary>
        /// Two controls are used, one with fewer selections than its target (2 of 5) and one that
        /// is full (3 of 3).
        /// </summary>
        public static WholesaleControlsViewModel WholesaleControlsViewModel => isDesignMode ?
            new WholesaleControlsViewModel()
            {
                WholesaleControls =
                {
                    new WholesaleOtdControls()
                    {
                        Description = "U0G 1.5",
                        TargetCount = 5,
                        SelectionCount = 2,
                        ControlType = "DNE"
                    },
                    new WholesaleOtdControls()
                    {
                        Description = "U9N 2.5",
                        TargetCount = 3,
                        SelectionCount = 3,
                        ControlType = "MM"
                    }
                }
            }
            :
            null;

        /// <summary>
        /// The sample commitments are repeated here because each property builds its own instances.
        /// </summary>
        public static PickEntityDialogViewModel PickEntityDialogViewModel => isDesignMode ? new PickEntityDialogViewModel()
        {
            Commitments = {
                    new WholesaleOtdCommitment()
                    {
                        EntityDescription = "U0G 1.5L 4x2 Active", Entity = "U0G.P/T",
                        WbdoCommitmentCount = 1,
                        WholesaleVehicleName = "Expedition"
                    },
                    new WholesaleOtdCommitment { EntityDescription = "U9N 2.5L 4x4 ST Line Select", Entity = "U9N.P/T", WbdoCommitmentCount = 3, WholesaleVehicleName = "Expedition" },
                    new WholesaleOtdCommitment { EntityDescription = "U0M 1.5L 4X2 ST Line", Entity = "U0M.P/T", WbdoCommitmentCount = 4, WholesaleVehicleName = "Expedition" },
                    new WholesaleOtdCommitment { EntityDescription = "U0M 2.5L 4X2 ST Line", Entity = "U0M.P/G", WbdoCommitmentCount = 6, WholesaleVehicleName = "Expedition" }
            }
        } : null;



        /// <summary>
        /// Checks design mode on each access rather than using the cached flag.
        /// </summary>
        public static DealerVehicleToolbarViewModel DealerVehicleToolbarViewModel => DesignerProperties.GetIsInDesignMode(new System.Windows.DependencyObject()) ?
            new DealerVehicleToolbarViewModel(null, null) { PreserveBrowserWindow = false }
            : null;

        /// <summary>
        /// Sets the user name on the shared AppSettings.Default before building the view model.
        /// AppSettingsProperties.User reads that name, so the dialog shows a sample user.
        /// </summary>
        public static AppSettingsDialogViewModel AppSettingsDialogViewModel
        {
            get
            {
                if (!DesignerProperties.GetIsInDesignMode(new System.Windows.DependencyObject()))
                {
                    return null;
                }
                AppSettings.Default.UsersName = "Taylor";
                return new AppSettingsDialogViewModel();
            }
        }

        /// <summary>
        /// Uses long text and a dictionary entry whose value list is null. This shows wrapping,
        /// scrolling and an entry with no sub-messages.
        /// </summary>
        public static NotificationDialogViewModel NotificationDialogView => DesignerProperties.GetIsInDesignMode(new System.Windows.DependencyObject()) ?
            new NotificationDialogViewModel(null)
            {
                Context = new APIProblemDetails
                {
                    Header = "Unknown Failure Of Stuff",
                    Icon = "&#xe403;",
                    Messages = { "This is a message", "This is another message" },
                    MoreInfo = "This will display multiple lines\r\nThis is a lot of text to show that it will overflow and the text will scroll.This is a lot of text to show that it will overflow and the text will scroll. This is a lot of text to show that it will overflow and the text will scroll. This is a lot of text to show that it will overflow and the text will scroll.",
                    Content =
                    {
                        {"ABC123", new List<string> {"Unknown Code:ABC", "Another error"} },
                        {"This is a really really long text", new List<string> {"Foo bar deo"} },
                        {"Wrap text This is a really really long text with no extra content Wrap text This is a really really long text with no extra content Wrap text This is a really really long text with no extra content ", null }
                    }
                }
            }
            :
            null;



        /// <summary>
        /// Average is hidden while count and sum are shown.
        /// </summary>
        public static AutoCalculateModel AutoCalculateModel => DesignerProperties.GetIsInDesignMode(new System.Windows.DependencyObject()) ? new AutoCalculateModel()
        {
            Average = 0,
            Count = 100,
            Sum = 100.7,
            IsAverageVisible = false,
            IsCountVisible = true,
            IsSumVisible = true
        }
        :
        null;

        /// <summary>
        /// Builds two steps through AddStep, one with two codes and one with a single code.
        /// </summary>
        public static WorkflowCollection Workflow
        {
            get
            {
                if (!DesignerProperties.GetIsInDesignMode(new System.Windows.DependencyObject()))
                {
                    return null;
                }
                var x = new WorkflowCollection();
                x.AddStep(new WorkflowStep("Body", "R9C", "R9B"));
                x.AddStep(new WorkflowStep("Pep", "101A"));

                return x;
            }
        }

        /// <summary>
        /// ReportDate uses today's date, so the designer shows the current day.
        /// </summary>
        public static ReportDetails ReportInfo => DesignerProperties.GetIsInDesignMode(new System.Windows.DependencyObject()) ?
            new ReportDetails()
            {
                Dealer = "Sample Motors Dealership",
                ReportName = "2024 Ford Escape",
                ReportDate = DateTime.Today,
                CompiledDate = "11/30 03:08P"
            }
            :
            null;

        /// <summary>
        /// Uses a FastTurnOptions with only its default values.
        /// </summary>
        public static FastTurnOptions DesignerOptions => DesignerProperties.GetIsInDesignMode(new System.Windows.DependencyObject()) ?
            new FastTurnOptions()
            :
            null;
    }
}
