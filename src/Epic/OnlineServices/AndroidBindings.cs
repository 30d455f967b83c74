/*
 * Binds the native EOS_Initialize entry point from the EOS SDK library. The call passes the
 * Android initialisation options by reference and returns a Result.
 */
using System.Runtime.InteropServices;

namespace Epic.OnlineServices
{
	public static class AndroidBindings
	{
		[DllImport("EOSSDK-Win64-Shipping", EntryPoint = "EOS_Initialize")]
		internal static extern Result EOS_Initialize(ref Epic.OnlineServices.Platform.AndroidInitializeOptionsInternal options);
	}

}
