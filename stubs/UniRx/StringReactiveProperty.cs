// Stand-in for UniRx's UniRx.StringReactiveProperty (the library is not here): ReactiveProperty<string>.
using System;

namespace UniRx
{
    [Serializable]
    public class StringReactiveProperty : ReactiveProperty<string>
    {
        public StringReactiveProperty() { }
    }
}
