namespace Posh.Data
{
    /// <summary>
    /// A colour the order guide may name for a row, such as "#FFC0C0".
    /// </summary>
    public class CustomColor
    {
        public string ColorCode { get; set; } = null!;
    }
}
