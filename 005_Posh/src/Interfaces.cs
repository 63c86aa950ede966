/*
 * Declares a keyed store of ICommonStates objects, each with an IsLoading flag, and the outcome of
 * one validation check.
 */
using Posh.Core.Entities;

namespace Posh
{
    public interface ICommonStates
    {
        bool IsLoading { get; set; }
    }

    public interface ICommonStatesCollection
    {
        /// <summary>
        /// The new() constraint lets this overload construct T when no state is stored. TryGetState
        /// and SetState don't require it.
        /// </summary>
        T GetState<T>(string key) where T : ICommonStates, new();
        bool TryGetState<T>(string key, out T state) where T : ICommonStates;
        void SetState<T>(string key, T value) where T : ICommonStates;

        ICommonStates GetState(string key);
    }
 

    public interface IValidationResult 
    {
        bool IsValid { get; }

        int ExpectationID { get; }
        string Message { get; set; }
        string AssertionDescription { get; }
        IEntry MatchedOn { get; }
        ValidationStates State { get; }

    }
}
