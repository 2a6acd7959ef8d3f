/*
 * CallbackService routes string messages sent to its GameObject to handlers keyed by each
 * message's JSON "type" field. Native code is given GameObjectName and MethodName so it can
 * address HandleCallbackMessage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Trigger.Service
{
	public class CallbackService : Service<CallbackService>
	{
		Dictionary<string, Action<string>> _handlers;

		protected override void InitService()
		{
			// Handlers can be registered and dispatched only after this has run.
			_handlers = new Dictionary<string, Action<string>>();
		}

		public string GameObjectName {
			get { return gameObject.name; }
		}

		public string MethodName {
			get { return "HandleCallbackMessage"; }
		}

		protected void HandleCallbackMessage(string message)
		{
			var json = new Json(message);
			var type = json.ToString("type");
			if (_handlers.ContainsKey(type)) {
				// The raw message is passed on unparsed, so each handler parses it again for its
				// own fields.
				_handlers[type](message);
			} else {
				Debug.LogWarning("CallbackService.HandleCallbackMessage: unknown message [" + message + "]");
			}
		}

		public void RegisterHandler(string messageType, Action<string> handler)
		{
			// A later registration for the same type replaces the earlier handler.
			_handlers[messageType] = handler;
		}
	}
}
