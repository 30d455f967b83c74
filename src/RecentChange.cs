/*
 * Holds a public list of entity components, which Clear empties.
 */
using Biped;
using System.Collections.Generic;
using UnityEngine;

public class RecentChange
{
    public List<EntityComponent> chList = new List<EntityComponent>();
    public void Clear()
    {
        chList.Clear();
    }
}
