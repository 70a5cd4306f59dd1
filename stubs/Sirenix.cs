// Stands in for the Odin Inspector attributes on Block's editor buttons; outside the Unity editor they do nothing.
using System;

namespace Sirenix.OdinInspector
{
    public class ButtonAttribute : Attribute
    {
    }

    public class ShowIfAttribute : Attribute
    {
        public ShowIfAttribute(string condition, object value)
        {
        }
    }
}
