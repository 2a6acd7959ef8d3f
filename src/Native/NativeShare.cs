/*
 * NativeShare encodes textures to PNG bytes and passes them to an Android Java class to save or
 * share. It also shows alerts and toasts there, and lets the user pick a photo whose path arrives
 * asynchronously through CallbackService. Share permission is always reported as authorized.
 */
using System;
using UnityEngine;

namespace Trigger.Native
{
	internal static class NativeShare
	{
		public enum AuthorizationStatus
		{
			NotDetermined = 0,
			Restricted,
			Denied,
			Authorized,
		}

		const string ClassName = "com.cymenex.NativeShare";

		public static AuthorizationStatus GetAuthorizationStatus()
		{
			return AuthorizationStatus.Authorized;
		}

		public static void SavePhoto(Texture2D texture, Action<bool> completionHandler)
		{
			var png = texture.EncodeToPNG();
			using (var pluginClass = new AndroidJavaClass(ClassName)) {
				// The handler receives Java's boolean result synchronously, inside this call.
				completionHandler(pluginClass.CallStatic<bool>("savePhoto", png));
			}
		}

		public static void SharePhoto(Texture2D texture, string caption)
		{
			var png = texture.EncodeToPNG();
			using (var pluginClass = new AndroidJavaClass(ClassName)) {
				pluginClass.CallStatic("sharePhoto", png, caption);
			}
		}

		public static void PickPhoto(Action<string> completionHandler)
		{
			// The reply must be JSON with type "NativeShare.PickPhoto" and a "path" field. A
			// second PickPhoto made before the reply replaces this handler, so the reply reaches
			// only the latest one.
			Service.CallbackService.I.RegisterHandler("NativeShare.PickPhoto", message => {
				var json = new Json(message);
				var photoPath = json.ToString("path");
				completionHandler(photoPath);
			});
			using (var pluginClass = new AndroidJavaClass(ClassName)) {
				pluginClass.CallStatic("pickPhoto", Service.CallbackService.I.GameObjectName, Service.CallbackService.I.MethodName, "NativeShare.PickPhoto");
			}
		}

		public static void ShowAlert(string message, string button)
		{
			using (var pluginClass = new AndroidJavaClass(ClassName)) {
				pluginClass.CallStatic("showAlert", message, button);
			}
		}

		public static void ShowToast(string message)
		{
			using (var pluginClass = new AndroidJavaClass(ClassName)) {
				pluginClass.CallStatic("showToast", message);
			}
		}
	}
}
