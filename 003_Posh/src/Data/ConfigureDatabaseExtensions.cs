using Microsoft.EntityFrameworkCore;
using Posh.Core;
using Prism.Ioc;

namespace Posh.Data;

public static class ConfigureDatabaseExtensions
{
    /// <summary>
    /// Creates the local cache's folder and, in a new file, its tables from the model. The schema
    /// version is part of the file name (localv5.db), so a changed schema starts a new file.
    /// </summary>
    public static IContainerRegistry ConfigureDatabase(this IContainerRegistry containerRegistry)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(AppSettings.State.LocalDbPath)!);
        using var db = new PoshDbContext(DbContextProvider.GetLocalDbContextOptions());
        db.Database.EnsureCreated();
        return containerRegistry;
    }
}
