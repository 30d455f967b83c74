/*
 * Uses reflection to collect the types that carry a given attribute and, when an interface type is
 * given, can be assigned to it. The search covers either one assembly or every loaded assembly.
 * The constructor does all the work, and the matches are read from results afterwards.
 */
using System;
using System.Collections.Generic;
using System.Reflection;


public class ClassEnumerator
{
	public List<Type> results
	{
		get
		{
			return Results;
		}
	}

	protected List<Type> Results = new List<Type>();

	private Type AttributeType;
	private Type InterfaceType;

	public ClassEnumerator(Type InAttributeType, Type InInterfaceType, Assembly InAssembly, bool bIgnoreAbstract = true, bool bInheritAttribute = false, bool bShouldCrossAssembly = false)
    {
        AttributeType = InAttributeType;
        InterfaceType = InInterfaceType;

        // Any exception, such as a type load failure in GetTypes, is logged and ends the scan, and
        // the types found before it stay in Results.
        try
        {
            if (bShouldCrossAssembly)
            {
                Assembly[] InAssemblyList = AppDomain.CurrentDomain.GetAssemblies();
                if (InAssemblyList != null)
                {
                    for (int i = 0; i < InAssemblyList.Length; i++)
                    {
                        Assembly Ab = InAssemblyList[i];
                        CheckInAssembly(Ab, bIgnoreAbstract, bInheritAttribute);
                    }
                }
            }
            else
            {
                CheckInAssembly(InAssembly, bIgnoreAbstract, bInheritAttribute);
            }
        }
        catch (Exception e)
        {
            Logger.LogError("Error in enumerate classes :" + e.Message);
        }
    }

	protected void CheckInAssembly(Assembly InAssembly, bool bInIgnoreAbstract, bool bInInheritAttribute)
	{
		Type[] types = InAssembly.GetTypes();
		if (types != null)
		{
			for (int i = 0; i < types.Length; i++)
			{
				Type type = types[i];
				if (InterfaceType != null && !InterfaceType.IsAssignableFrom(type))
				{
					continue;
				}
				// This keeps a type unless abstract types are ignored and the type is abstract;
				// interfaces also report IsAbstract, so they drop out as well.
				if (!bInIgnoreAbstract || (bInIgnoreAbstract && !type.IsAbstract))
				{
					if (type.GetCustomAttributes(AttributeType, bInInheritAttribute).Length != 0)
					{
						Results.Add(type);
					}
				}
			}
		}
	}
}
