/*
 * Exposes the shared network state from AppSettings.State for binding, read again on each access.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Posh.Core;
using Prism.Commands;
using Prism.Regions;

namespace Posh.App.ViewModels
{
    public class NetworkStatusViewModel
    {
        public NetworkStatus NetworkStatus { get => AppSettings.State.NetworkState; }
    }
}
