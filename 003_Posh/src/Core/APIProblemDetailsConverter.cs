/*
 * Turns a problem-details JSON object into APIProblemDetails by mapping its keys to the model's
 * properties by hand and choosing an icon from the status; writing is left to default
 * serialization.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Posh.Orders;

namespace Posh.Core;

public class APIProblemDetailsConverter : JsonConverter
{
	public override bool CanConvert(Type objectType)
	{
		return objectType == typeof(APIProblemDetails);
	}

	/// <summary>
	/// Because CanWrite is false, the serializer writes APIProblemDetails by its default rules and
	/// never calls WriteJson.
	/// </summary>
	public override bool CanWrite => false;

	public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
	{
		JObject jsonObject = JObject.Load(reader);

		var problemDetails = new APIProblemDetails
		{
			Title = "BelvoVex.io",
			Header = jsonObject.GetStringValue("title"),
			Type = jsonObject.GetStringValue("type"),
			Status = (int?)jsonObject["status"],
			MoreInfo = jsonObject.GetStringValue("moreInfo"),
			Icon = jsonObject.GetStringValue("icon")
		};

		// The detail text becomes the first message rather than a property of its own.
		problemDetails.AddMessage(jsonObject.GetStringValue("detail"));

		if (jsonObject["errors"] != null)
			problemDetails.Content = jsonObject["errors"]?.ToObject<Dictionary<string, List<string>>>() ?? new();

		// A missing status reads as 0, so only an explicit 400 gets the first icon. Any icon sent
		// in the JSON is overwritten here.
		if (problemDetails.Status.GetValueOrDefault() == 400)
			problemDetails.Icon = "&#xe402;";
		else
			problemDetails.Icon = "&#xe11d;";

		return problemDetails;
	}

	public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
	{
		throw new NotSupportedException();
	}
}
