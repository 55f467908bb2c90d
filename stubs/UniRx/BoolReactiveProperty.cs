// Stand-in for UniRx's UniRx.BoolReactiveProperty (the library is not here): ReactiveProperty<bool>.
using System;

namespace UniRx
{
    [Serializable]
    public class BoolReactiveProperty : ReactiveProperty<bool>
    {
        public BoolReactiveProperty() { }
    }
}
