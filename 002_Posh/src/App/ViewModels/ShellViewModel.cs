/*
 * Gives the shell window a fixed title and holds the Prism region manager passed in at
 * construction.
 */
using Prism.Regions;

namespace Posh.App.ViewModels
{
    public class ShellViewModel 
    {
        public string Title
        {
            get { return "POSH"; }
        }

        protected IRegionManager RegionManager { get; private set; }
        private readonly Serilog.ILogger log = Logging.ForContext("ShellViewModel");

        public ShellViewModel(IRegionManager manager)
        {
            RegionManager = manager;
        }
    }
}
