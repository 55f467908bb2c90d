// Stand-in for UniTask's state-machine boxing (the library is not here): at an async method's first real await its
// state machine is copied to the heap once, and each later continuation resumes that copy.
using System;
using System.Runtime.CompilerServices;

namespace Cysharp.Threading.Tasks.CompilerServices
{
    internal sealed class StateMachineRunner<TStateMachine> where TStateMachine : IAsyncStateMachine
    {
        public TStateMachine StateMachine;
        public readonly Action MoveNext;

        public StateMachineRunner() { MoveNext = Run; }

        void Run() => StateMachine.MoveNext();

        // The runner is stored in the builder before the state machine (which holds the builder) is copied, so the
        // heap copy's builder already knows its runner.
        public static Action Get(ref Action runner, ref TStateMachine stateMachine)
        {
            if (runner != null) return runner;
            var box = new StateMachineRunner<TStateMachine>();
            runner = box.MoveNext;
            box.StateMachine = stateMachine;
            return runner;
        }
    }
}
