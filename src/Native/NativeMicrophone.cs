/*
 * NativeMicrophone reports record permission as granted at once, calling the handler
 * synchronously.
 */
using System;
using UnityEngine;

namespace Trigger.Native
{
	internal static class NativeMicrophone
	{
		public static void RequestRecordPermission(Action<bool> completionHandler)
		{
			completionHandler(true);
		}
	}
}
