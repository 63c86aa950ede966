using System.Net.NetworkInformation;
using System.Net.Sockets;
using Posh.Core;

namespace Posh.Services;

/// <summary>
/// Keeps AppSettings.State.NetworkState current: 1 when the remote database answers at
/// AppSettings.RemoteDataSource, 0 when the network is up but it does not (the tunnel is down), -1
/// when there is no network. It checks when first used, then every few seconds.
/// </summary>
public sealed class NetworkStatusWatcher
{
    private const int PeriodSeconds = 5;
    private static readonly System.Threading.Timer timer;

    static NetworkStatusWatcher()
    {
        Check();
        timer = new System.Threading.Timer(_ => Check(), null, TimeSpan.FromSeconds(PeriodSeconds), TimeSpan.FromSeconds(PeriodSeconds));
    }

    public static bool IsOnline => AppSettings.State.NetworkState.IsOnline;

    public static void Check()
    {
        var connected = false;
        try
        {
            var hostAndPort = AppSettings.Default.RemoteDataSource.Split(',');
            using var client = new TcpClient();
            connected = client.ConnectAsync(hostAndPort[0], int.Parse(hostAndPort[1])).Wait(TimeSpan.FromSeconds(2)) && client.Connected;
        }
        catch (Exception)
        {
        }

        AppSettings.State.NetworkState.Status = connected ? 1 : NetworkInterface.GetIsNetworkAvailable() ? 0 : -1;
    }
}
