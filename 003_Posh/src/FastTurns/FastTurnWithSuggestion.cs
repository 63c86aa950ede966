/*
 * Makes the dealer inventory total include the suggested quantity, cast back to short.
 */
namespace Posh.FastTurns
{
    public class FastTurnWithSuggestion : FastTurn
    {
        public override short DealerInventoryTotal
        {
            get => (short)(base.DealerInventoryTotal + Suggested);
        }

    }
}
