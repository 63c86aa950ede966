/*
 * Carries a period name to messenger recipients, each of which may reply with an array of fast
 * turns for that period.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

using Posh.Data;

namespace Posh.Messages
{
    public class RequestFastTurnsForPeriod : CollectionRequestMessage<IFastTurn[]>
    {
        public string FastTurnPerid { get; init; }
        public RequestFastTurnsForPeriod(string fastTurnPeriod)
        {
            FastTurnPerid = fastTurnPeriod;
        }
    }
}
