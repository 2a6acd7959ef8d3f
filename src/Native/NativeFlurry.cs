/*
 * NativeFlurry forwards an event name with zero, one or two name and value pairs to the static
 * "event" method of an Android Java class, opening and disposing a class handle on every call.
 */
using UnityEngine;

namespace Trigger.Native
{
	internal static class NativeFlurry
	{
		const string ClassName = "com.cymenex.NativeFlurry";

		public static void Event(string eventName)
		{
			using (var pluginClass = new AndroidJavaClass(ClassName)) {
				pluginClass.CallStatic("event", eventName);
			}
		}

		public static void Event(string eventName, string parameterName, string parameterValue)
		{
			using (var pluginClass = new AndroidJavaClass(ClassName)) {
				pluginClass.CallStatic("event", eventName, parameterName, parameterValue);
			}
		}

		public static void Event(string eventName, string parameterName, string parameterValue, string parameter2Name, string parameter2Value)
		{
			using (var pluginClass = new AndroidJavaClass(ClassName)) {
				// Arguments pass in order, so each name must directly precede its value.
				pluginClass.CallStatic("event", eventName, parameterName, parameterValue, parameter2Name, parameter2Value);
			}
		}
	}
}
