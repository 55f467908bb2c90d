// Stand-in for Odin Inspector's Sirenix.OdinInspector.FoldoutGroupAttribute (the library is not here): an inspector
// grouping, a plain attribute here.
using System;

namespace Sirenix.OdinInspector
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public class FoldoutGroupAttribute : Attribute
    {
        public string GroupName;

        public FoldoutGroupAttribute(string groupName)
        {
            GroupName = groupName;
        }
    }
}
