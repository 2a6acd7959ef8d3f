/*
 * NativeIntrasonics controls a native decoder through static Java calls and turns its callbacks
 * into C# delegates. Each Set...Callback method registers a handler with CallbackService under a
 * fixed type key, then hands Java the receiving GameObject name, the method name and that key.
 * Messages coming back are JSON whose "type" must match the key, and the handler parses the
 * remaining fields. Registering again replaces the previous handler.
 */
using System;
using UnityEngine;

namespace Trigger.Native
{
	internal static class NativeIntrasonics
	{
		const string ClassName = "com.cymenex.NativeIntrasonics";

		public static void SetErrorCallback(Action<int, DateTime, string> errorCallback)
		{
			// The handler is registered before Java learns the key, so a message sent right away
			// already finds it.
			Service.CallbackService.I.RegisterHandler("NativeIntrasonics.Error", message => {
				var json = new Json(message);
				var errorCode = json.ToInt("errorCode");
				var epochTime = json.ToDouble("epochTime");
				var description = json.ToString("description");
				// epochTime is read as a double, so fractional seconds survive the conversion.
				errorCallback(errorCode, ConvertToDateTime(epochTime), description);
			});
			using (var pluginClass = new AndroidJavaClass(ClassName)) {
				pluginClass.CallStatic("setErrorCallback", Service.CallbackService.I.GameObjectName, Service.CallbackService.I.MethodName, "NativeIntrasonics.Error");
			}
		}

		public static void SetEventCallback(Action<int, DateTime> eventCallback)
		{
			Service.CallbackService.I.RegisterHandler("NativeIntrasonics.Event", message => {
				var json = new Json(message);
				var eventCode = json.ToInt("eventCode");
				var epochTime = json.ToDouble("epochTime");
				eventCallback(eventCode, ConvertToDateTime(epochTime));
			});
			using (var pluginClass = new AndroidJavaClass(ClassName)) {
				pluginClass.CallStatic("setEventCallback", Service.CallbackService.I.GameObjectName, Service.CallbackService.I.MethodName, "NativeIntrasonics.Event");
			}
		}

		public static void SetConfidenceCallback(Action<int> confidenceCallback)
		{
			Service.CallbackService.I.RegisterHandler("NativeIntrasonics.Confidence", message => {
				var json = new Json(message);
				var confidence = json.ToInt("confidence");
				confidenceCallback(confidence);
			});
			using (var pluginClass = new AndroidJavaClass(ClassName)) {
				pluginClass.CallStatic("setConfidenceCallback", Service.CallbackService.I.GameObjectName, Service.CallbackService.I.MethodName, "NativeIntrasonics.Confidence");
			}
		}

		/// <summary>
		/// tokenJson is passed to Java as an unchanged string.
		/// </summary>
		public static void StartDecoder(string tokenJson)
		{
			using (var pluginClass = new AndroidJavaClass(ClassName)) {
				pluginClass.CallStatic("startDecoder", tokenJson);
			}
		}

		public static void StopDecoder()
		{
			using (var pluginClass = new AndroidJavaClass(ClassName)) {
				pluginClass.CallStatic("stopDecoder");
			}
		}

		/// <summary>
		/// IsDecoding and GetConfidence query Java synchronously on each call rather than reading
		/// values kept from callbacks.
		/// </summary>
		public static bool IsDecoding()
		{
			using (var pluginClass = new AndroidJavaClass(ClassName)) {
				return pluginClass.CallStatic<bool>("isDecoding");
			}
		}

		public static int GetConfidence()
		{
			using (var pluginClass = new AndroidJavaClass(ClassName)) {
				return pluginClass.CallStatic<int>("getConfidence");
			}
		}

		/// <summary>
		/// Adds the seconds to the Unix epoch, so 90.5 gives one and a half minutes past it. The
		/// result's Kind is Unspecified, so no time zone is attached.
		/// </summary>
		static DateTime ConvertToDateTime(double epochTime)
		{
			var epoch = new DateTime(1970, 1, 1, 0, 0, 0);
			return epoch.AddSeconds(epochTime);
		}
	}
}
