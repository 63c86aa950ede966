// Stand-in for EFCore.BulkExtensions (not served by any registry): the three bulk operations
// Posh calls, done with plain EF Core. Each saves at once and leaves the given entities untracked.
using Microsoft.EntityFrameworkCore;

namespace EFCore.BulkExtensions;

public static class DbContextBulkExtensions
{
    public static void BulkInsert<T>(this DbContext context, IEnumerable<T> entities) where T : class
    {
        var items = entities.ToArray();
        context.Set<T>().AddRange(items);
        // EFCore.BulkExtensions writes the rows directly without calling SaveChanges, but this
        // stub does call it, so any other changes pending in the context are saved as well. The
        // two methods below behave the same way.
        context.SaveChanges();
        Detach(context, items);
    }

    public static async Task BulkDeleteAsync<T>(this DbContext context, IEnumerable<T> entities, CancellationToken cancellationToken = default) where T : class
    {
        var items = entities.ToArray();
        context.Set<T>().RemoveRange(items);
        await context.SaveChangesAsync(cancellationToken);
        Detach(context, items);
    }

    /// <summary>Updates the entities whose keys are stored already and inserts the others.</summary>
    public static async Task BulkInsertOrUpdateAsync<T>(this DbContext context, IEnumerable<T> entities, CancellationToken cancellationToken = default) where T : class
    {
        var items = entities.ToArray();
        var key = context.Model.FindEntityType(typeof(T))!.FindPrimaryKey()!;
        var set = context.Set<T>();
        var handled = new List<T>(items);
        foreach (var item in items)
        {
            var keyValues = key.Properties.Select(p => p.PropertyInfo!.GetValue(item)).ToArray();
            var stored = await set.FindAsync(keyValues, cancellationToken);
            if (stored == null)
            {
                set.Add(item);
            }
            else if (!ReferenceEquals(stored, item))
            {
                context.Entry(stored).CurrentValues.SetValues(item);
                handled.Add(stored);
            }
        }
        await context.SaveChangesAsync(cancellationToken);
        Detach(context, handled);
    }

    private static void Detach<T>(DbContext context, IEnumerable<T> items) where T : class
    {
        foreach (var entry in context.ChangeTracker.Entries<T>().ToArray())
        {
            if (items.Contains(entry.Entity)) entry.State = EntityState.Detached;
        }
    }
}
