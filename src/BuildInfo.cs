/*
 * Holds the build timestamp as a static string, which AppVersion shows in parentheses after the
 * version number.
 */
using UnityEngine;

public class BuildInfo
{
	 public static string buildDateTime = "02.04.2025_14:59";
}
