/*
 * NativeCamera reports camera access as always authorized and granted, with no settings to open.
 * It sends the auto focus, exposure and white balance switches to static methods of an Android
 * Java class.
 */
using System;
using UnityEngine;

namespace Trigger.Native
{
	internal static class NativeCamera
	{
		public enum AuthorizationStatus
		{
			NotDetermined = 0,
			Restricted,
			Denied,
			Authorized,
		}

		const string ClassName = "com.cymenex.NativeCamera";

		public static AuthorizationStatus GetAuthorizationStatus()
		{
			return AuthorizationStatus.Authorized;
		}

		public static void RequestAccess(Action<bool> completionHandler)
		{
			// The handler runs at once with true, before this method returns.
			completionHandler(true);
		}

		public static bool CanOpenSettings()
		{
			return false;
		}

		public static void OpenSettings()
		{
		}

		public static void SetContinuousAutoFocus()
		{
			// Each call creates a fresh class handle, and the using block disposes it after the
			// call.
			using (var pluginClass = new AndroidJavaClass(ClassName)) {
				pluginClass.CallStatic("setContinuousAutoFocus");
			}
		}

		public static void SetContinuousAutoExposure()
		{
			using (var pluginClass = new AndroidJavaClass(ClassName)) {
				pluginClass.CallStatic("setContinuousAutoExposure");
			}
		}

		public static void SetContinuousAutoWhiteBalance()
		{
			using (var pluginClass = new AndroidJavaClass(ClassName)) {
				pluginClass.CallStatic("setContinuousAutoWhiteBalance");
			}
		}
	}
}
