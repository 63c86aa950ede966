/*
 * Shared entry keys named after order fields, each built from its own member name with a null
 * second argument, so callers reuse one instance per field instead of constructing keys.
 * RequiredFeatures bundles eight of them into one array.
 */
using Posh.Core.Entities.Internal;

namespace Posh.Data;

public static class MemberKeys
{
	/// <summary>
	/// The converter uses Body as the key of the body-requirement assertion, and Wheelbase, Pep,
	/// Powertrain and Trim as criteria keys of a template expectation.
	/// </summary>
	public static readonly IEntryKey Body = new EntryKey(nameof(Body), null);
	public static readonly IEntryKey Comment = new EntryKey(nameof(Comment), null);
	public static readonly IEntryKey GarlavexOrderRefId = new EntryKey(nameof(GarlavexOrderRefId), null);
	public static readonly IEntryKey Entity = new EntryKey(nameof(Entity), null);
	public static readonly IEntryKey Message = new EntryKey(nameof(Message), null);
	public static readonly IEntryKey ModelYear = new EntryKey(nameof(ModelYear), null);
	public static readonly IEntryKey OrderNumber = new EntryKey(nameof(OrderNumber), null);
	public static readonly IEntryKey Paint = new EntryKey(nameof(Paint), null);
	public static readonly IEntryKey Pep = new EntryKey(nameof(Pep), null);
	public static readonly IEntryKey Powertrain = new EntryKey(nameof(Powertrain), null);
	public static readonly IEntryKey PreviewStatus = new EntryKey(nameof(PreviewStatus), null);
	public static readonly IEntryKey Priority = new EntryKey(nameof(Priority), null);
	public static readonly IEntryKey Progress = new EntryKey(nameof(Progress), null);
	public static readonly IEntryKey Trim = new EntryKey(nameof(Trim), null);
	public static readonly IEntryKey UpdatedOn = new EntryKey(nameof(UpdatedOn), null);
	public static readonly IEntryKey UpdatedTs = new EntryKey(nameof(UpdatedTs), null);
	public static readonly IEntryKey Wheelbase = new EntryKey(nameof(Wheelbase), null);
	public static readonly IEntryKey OrderTypeName = new EntryKey(nameof(OrderTypeName), null);

	/// <summary>
	/// Unlike the keys above, this field is not readonly, so the array or any of its elements can
	/// be reassigned, and every reader of it would see that change.
	/// </summary>
	public static IEntryKey[] RequiredFeatures = { Body, OrderNumber, Paint, Pep, Powertrain, Priority, Trim, Wheelbase };
}
