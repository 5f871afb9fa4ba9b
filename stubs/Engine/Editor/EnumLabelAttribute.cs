// Stand-in for the editor extension that labels an enum field in Unity's inspector; nothing at run time reads it.
using System;

public class EnumLabelAttribute : Attribute
{
    public EnumLabelAttribute(string label) { }
}
