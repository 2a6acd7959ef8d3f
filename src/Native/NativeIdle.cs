/*
 * NativeIdle passes a number of seconds to the Java side's enterIdle method.
 */
using UnityEngine;

namespace Trigger.Native
{
	internal static class NativeIdle
	{
		const string ClassName = "com.cymenex.NativeIdle";

		public static void EnterIdle(float seconds)
		{
			using (var pluginClass = new AndroidJavaClass(ClassName)) {
				pluginClass.CallStatic("enterIdle", seconds);
			}
		}
	}
}
