/*
 * Declares an order as seen through its entries: the entry collection, its named entries such as
 * Body or Paint, model year, keys, message and progress text, together with the ids it gets from
 * IGarlavexOrderRefId.
 */
using Posh.Core;
using Posh.Core.Entities;

namespace Posh
{
    /// <summary>
    /// An order as its entries, with its ids and message.
    /// </summary>
    public interface IEntity : IGarlavexOrderRefId
    {
        IEntryCollection Entries { get; }
        string Message { get; set; }
        string ModelYear { get; }
        IEntityKeys Keys { get; }
        IEntry Body { get; }
        IEntry EntityCode { get; }
        IEntry OrderNumber { get; }
        IEntry Paint { get; }
        IEntry Pep { get; }
        IEntry Powertrain { get; }
        IEntry Priority { get; }
        IEntry Progress { get; }
        IEntry Trim { get; }
        IEntry Wheelbase { get; }
        string OrderProgress { get; }
    }
}
