#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace Posh.Db.Migrations
{
    using Microsoft.EntityFrameworkCore.Infrastructure;
    using Microsoft.EntityFrameworkCore.Migrations;
    using Posh.Data;

    /// <inheritdoc />
    [DbContext(typeof(PoshDbContext))]
    [Migration("20240708213605_InitialCreate")]
    public partial class InitialCreate : Migration
    {
    }
}
