/*
 * Declares Win_Hacks, an attribute type with no members of its own.
 */
using UnityEngine;
using Biped;

public class Win_Hacks : System.Attribute { }
