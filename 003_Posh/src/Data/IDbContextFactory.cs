namespace Posh.Data
{
    /// <summary>
    /// Hands out contexts over the local cache and over the remote database; the caller disposes
    /// them.
    /// </summary>
    public interface IDbContextFactory
    {
        LocalDb GetLocalContext();
        LocalDb GetRemoteContext();
    }

    /// <summary>
    /// Lets a local context open the remote database when its cache lacks data.
    /// </summary>
    public interface IRemoteDbContextAccessor
    {
        LocalDb Get();
    }
}
