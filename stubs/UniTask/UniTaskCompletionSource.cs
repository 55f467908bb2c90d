// Stand-in for Cysharp's Cysharp.Threading.Tasks.UniTaskCompletionSource (the library is not here): a UniTask that
// completes when TrySetResult is called; code awaiting Task resumes inside that call.
namespace Cysharp.Threading.Tasks
{
    public class UniTaskCompletionSource
    {
        readonly UniTaskPromise _promise = new UniTaskPromise();

        public UniTask Task => new UniTask(_promise);

        // False when the source has already completed.
        public bool TrySetResult() => _promise.TrySetResult();
    }
}
