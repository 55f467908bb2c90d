// Stand-in for Odin Inspector's Sirenix.OdinInspector.HideReferenceObjectPickerAttribute (the library is not here):
// an inspector marking, a plain attribute here.
using System;

namespace Sirenix.OdinInspector
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public class HideReferenceObjectPickerAttribute : Attribute
    {
    }
}
