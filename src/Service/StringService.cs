/*
 * StringService loads each StringData asset as a flat table of strings. Assets with a
 * "language-code" entry are stored under that code, and the rest are merged into a shared defaults
 * table used when a language lacks a key.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Trigger.Service
{
	public class StringService : Service<StringService>
	{
		public TextAsset[] StringData;

		readonly Dictionary<string, string> _defaults = new Dictionary<string, string>();
		readonly Dictionary<string, Dictionary<string, string>> _languages = new Dictionary<string, Dictionary<string, string>>();

		public StringService()
		{
		}

		protected override void InitService()
		{
			foreach (var asset in StringData) {
				var dictionary = new Json(asset);
				var languageDictionary = new Dictionary<string, string>();
				foreach (var key in dictionary.fields.Keys) {
					var value = dictionary.ToString(key);
					languageDictionary.Add(key, value);
				}
				if (languageDictionary.ContainsKey("language-code")) {
					// Dictionary.Add throws if two assets share a language code, and the defaults
					// loop throws the same way if default assets repeat a key.
					_languages.Add(languageDictionary["language-code"], languageDictionary);
				}
				if (!languageDictionary.ContainsKey("language-code")) {
					foreach (var kv in languageDictionary) {
						_defaults.Add(kv.Key, kv.Value);
					}
				}
			}
		}

		public string Get(string key)
		{
			// Throws if Language.Current has no loaded table. A missing key falls back to the
			// defaults, then to an empty string with an error logged.
			var language = _languages[Language.Current];
			if (language.ContainsKey(key)) {
				return language[key];
			} else if (_defaults.ContainsKey(key)) {
				return _defaults[key];
			} else {
				Debug.LogError("StringService.Get: " + key + " not found");
				return string.Empty;
			}
		}
	}
}
