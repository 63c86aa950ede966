/*
 * Holds the user's settings, saved as indented JSON in a per-user folder, along with static
 * app-wide values that are never saved. Load replaces the shared Default instance from the file,
 * CreateSettingsFileIfMissing writes Default out when no file exists, and Save writes any instance
 * back. The folder, and with it the settings, log and local database paths, depends on whether the
 * shared AppState has demo mode on. Switching that mode points every path at a separate folder.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;

using CommunityToolkit.Mvvm.ComponentModel;

using Newtonsoft.Json;

using Posh.FastTurns;

using Precision.Common;

using Serilog;
using Serilog.Events;

namespace Posh.Core;

public partial class AppSettings : ObservableObject
{
	public const string FILE_NAME = "appsettings.json";
	public const bool Workflow_Navigaion_IsControlDown = false;
	/// <summary>
	/// Static members, like this one and UseMockData, are not serialized, so they return to their
	/// initializers on every start.
	/// </summary>
	public static bool Filter_IsControlDown = true;

	/// <summary>
	/// The generator turns each [ObservableProperty] field into a public property, such as
	/// AppFontSize, that raises change notifications. The generated property, not the private
	/// field, is what gets saved.
	/// </summary>
	[ObservableProperty]
	private double appFontSize = 12d;

	/// <summary>
	/// The property: target puts JsonIgnore on the generated ShowDebug property, so it is never
	/// saved and starts false after each Load.
	/// </summary>
	[property: JsonIgnore]
	[ObservableProperty]
	private bool showDebug;

	[ObservableProperty]
	private int orders_DaysBack = 7;

	[ObservableProperty]
	private int allOrders_DaysBack = 7;

	public double AppHeight { get; set; } = 1000d;
	public double AppWidth { get; set; } = 1000d;

	public double AppTop { get; set; } = 250d;
	public double AppLeft { get; set; } = 250d;

	public string AppDockLayout { get; set; } = "default";
	public bool AppMaximized { get; set; } = true;

	public FastTurn_Options FastTurnOptions { get; set; } = new FastTurn_Options();

	public LogEventLevel LogEventLevel { get; set; } = LogEventLevel.Information;

	public TimeSpan OrderRefreshInterval { get; set; } = TimeSpan.FromSeconds(3);

	public string PrecisionUrl { get; set; } = "https://belvovex.io/wbdo-v2/";

	/// <summary>
	/// Host and port of the remote database, "host,port": the local end of the tunnel to it.
	/// </summary>
	public string RemoteDataSource { get; set; } = "127.0.0.1,3413";

	/// <summary>
	/// The update host, which answers "latest" with the newest version and its download.
	/// </summary>
	public string UpdateUrl { get; set; } = "https://updates.example/posh/";

	/// <summary>
	/// The WBDO portal, whose vehicle pages the toolbar opens and the wholesale commitments go to.
	/// </summary>
	public string WbdoUrl { get; set; } = "https://wbdo.example/";

	public int[] PreferredDealerIDs { get; set; } = Array.Empty<int>();
	public string[] PreferredVehicles { get; set; } = Array.Empty<string>();

	public bool? PreserveBrowserWindow { get; set; } = true;

	public string Theme { get; set; } = "Blue";
	public static bool UseMockData { get; set; } = false;

	public bool UseAutoFilter { get; set; } = false;

	public string UsersName { get; set; } = Environment.UserName;

	public string WindowState { get; set; } = "Normal";
	public bool AutoSaveLayout { set; get; } = false;
	public bool NewOrdersOnTop { set; get; } = true;
	public Dictionary<string, string> ViewPanes { get; set; } = new();

	[JsonProperty]
	public InputsCollection? FastTurnInputs { set; get; } = null;

	public static string LogFile
		=> Path.Combine(ApplicationDataDirectory, "logs", "Posh.txt");

	/// <summary>
	/// Load swaps this reference, so code that kept the old instance keeps seeing the old values.
	/// </summary>
	public static AppSettings Default { get; set; } = new();

	public static string ApplicationDataDirectory
	{
		get
		{
			if (State.IsDemoModeEnabled)
				return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GALMEVAN", "Posh Demo");

			var x = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GALMEVAN", "Posh Preview");
			return x;
		}
	}

	private static string SettingsFilePath => Path.Combine(ApplicationDataDirectory, FILE_NAME);

	public static AppState State { get; } = new AppState();

	public int CurrentDealerID { set; get; }

	[SuppressMessage("ReSharper", "InconsistentNaming")]
	public bool ShowZeros { set; get; }

	/// <summary>
	/// Errors are logged and swallowed, so the caller is never told that saving failed.
	/// </summary>
	public void Save()
	{
		try
		{
			string fileContent = JsonConvert.SerializeObject(this, Formatting.Indented);
			Directory.CreateDirectory(ApplicationDataDirectory);
			File.WriteAllText(SettingsFilePath, fileContent);
		}
		catch (Exception e)
		{
			Log.Error(e, "Failed to save Settings File");
		}
	}

	public static void CreateSettingsFileIfMissing()
	{
		// Runs only when no file exists, so saved settings are never overwritten. It writes
		// whatever Default holds at that moment.
		if (!File.Exists(SettingsFilePath)) Default.Save();
	}

	/// <summary>
	/// Reads the settings file into Default. Without a file Default stays as it is; a file that
	/// cannot be read is logged and leaves it too.
	/// </summary>
	public static void Load()
	{
		try
		{
			if (File.Exists(SettingsFilePath))
				Default = JsonConvert.DeserializeObject<AppSettings>(File.ReadAllText(SettingsFilePath)) ?? Default;
		}
		catch (Exception e)
		{
			Log.Error(e, "Failed to load Settings File");
		}
	}

	public static FileVersionInfo GetAppVersion()
	{
		// Reads the file version of the entry assembly's file on disk.
		var file = Assembly.GetEntryAssembly().Location;
		var version = FileVersionInfo.GetVersionInfo(file);
		return version;
	}

	/// <summary>
	/// Saved nested under FastTurnOptions in the same settings file.
	/// </summary>
	public class FastTurn_Options
	{
		public bool SyncFilter { get; set; } = true;
		public bool SyncRowSelect { get; set; } = true;
		public bool ShowRegion { get; set; } = true;

		public string OTDTargetMixPeriod { get; set; } = "Current";
	}
}
