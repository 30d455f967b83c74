/*
 * Holds a shared checking flag and its start tick in one singleton instance.
 */
using UnityEngine;

namespace Biped
{
public class ConstCheckComponet : SimpleSingleton<ConstCheckComponet>
{

	public bool isChecking;
	public int startTickID;

	public ConstCheckComponet ()
	{
	}
}
}
