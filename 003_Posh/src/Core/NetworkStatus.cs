/*
 * Tracks a three-way network state and exposes boolean views of it, notifying binders of the state
 * and every derived flag when a different value is set.
 */
using System.ComponentModel;

namespace Posh.Core
{
	public class NetworkStatus : INotifyPropertyChanged
	{
		/// <summary>
		/// Starts at -1, so IsNetworkOffline is true before any assignment; values other than -1, 0
		/// and 1 make all three flags false.
		/// </summary>
		private int networkState = -1;

		public event PropertyChangedEventHandler PropertyChanged;

		public bool IsOnline => Status == 1;

		public bool IsBitviseOffline => Status == 0;

		public bool IsNetworkOffline => Status == -1;

		public int Status
		{
			get
			{
				return networkState;
			}
			set
			{
				// Reassigning the current value raises no events.
				if (networkState != value)
				{
					networkState = value;
					if (this.PropertyChanged != null)
					{
						this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Status"));
						this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsOnline"));
						this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsBitviseOffline"));
						this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsNetworkOffline"));
					}
				}
			}
		}
	}
}
