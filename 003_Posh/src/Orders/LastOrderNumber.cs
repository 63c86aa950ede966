namespace Posh.Orders;

/// <summary>
/// The last order number a dealer used, as the order API keeps it.
/// </summary>
public class LastOrderNumber
{
    public string OrderNumber { get; set; }
    public DateTime OrderCreatedOn { get; set; }

    /// <summary>
    /// Makes this the next number to use.
    /// </summary>
    public void IncrementOrderNumber() => OrderNumber = IncrementOrderNumbers(OrderNumber).First();

    /// <summary>
    /// The count numbers that follow start: the trailing digits go up by one and keep their width,
    /// e.g. A099 gives A100, A101; A999 gives A1000; a number without digits gets a 1.
    /// </summary>
    public static IEnumerable<string> IncrementOrderNumbers(string start, int count = 1)
    {
        var number = start;
        for (var i = 0; i < count; i++)
        {
            var digits = number.Reverse().TakeWhile(char.IsDigit).Count();
            var prefix = number[..^digits];
            var next = (digits == 0 ? 0 : long.Parse(number[^digits..])) + 1;
            number = prefix + next.ToString().PadLeft(digits, '0');
            yield return number;
        }
    }
}
