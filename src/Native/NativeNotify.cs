/*
 * NativeNotify makes no permission request and vibrates the device through Unity's Handheld API.
 */
using UnityEngine;

namespace Trigger.Native
{
	internal static class NativeNotify
	{
		const string ClassName = "com.cymenex.NativeNotify";

		public static void RequestPermission()
		{
		}

		public static void ForceVibrate()
		{
			Handheld.Vibrate();
		}
	}
}
