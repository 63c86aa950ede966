/*
 * Exception with a fixed message, thrown where local-cache code receives a non-SQLite context.
 */
using System;

namespace Posh.Data
{
    public sealed class NotLocalDbException: ApplicationException
    {
        public NotLocalDbException(): base("Database MUST be of type LocalDb NOT RemoteDb")
        {

        }
    }
}
