/*
 * Class-level attribute that lists property types; because the constructor uses params, callers
 * can pass any number of types.
 */
using System;

[AttributeUsage(AttributeTargets.Class)]
public class PropertyTypeAttribute : Attribute
{
    public Type[] Types { get; private set; }

    public PropertyTypeAttribute(params Type[] types)
    {
        Types = types;
    }
}
