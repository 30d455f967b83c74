/*
 * Data-less marker attribute for inspector use; its constructor does nothing.
 */
using UnityEngine;

public class TickTimeAttribute : PropertyAttribute
{
    public TickTimeAttribute()
    {
    }
}
