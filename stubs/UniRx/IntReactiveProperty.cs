// Stand-in for UniRx's UniRx.IntReactiveProperty (the library is not here): ReactiveProperty<int>.
using System;

namespace UniRx
{
    [Serializable]
    public class IntReactiveProperty : ReactiveProperty<int>
    {
        public IntReactiveProperty() { }
        public IntReactiveProperty(int initialValue) : base(initialValue) { }
    }
}
