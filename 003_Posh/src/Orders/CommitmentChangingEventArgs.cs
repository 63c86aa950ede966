/*
 * Carries the old and new integer values of a commitment change to handlers of the matching
 * delegate, with both values set at construction.
 */
using System;

namespace Posh.Orders
{
    public delegate void CommitmentChangingEventHandler(object sender, CommitmentChangingEventArgs e);

    public class CommitmentChangingEventArgs : EventArgs
    {
        public int OldValue { get; init; }
        public int NewValue { get; init; }

        public CommitmentChangingEventArgs(int oldValue, int newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }
    }
}
