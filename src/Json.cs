/*
 * Wraps a System.Text.Json object for keyed reads and writes. A missing key reads as null, 0,
 * false or a null array, and serialized gives the compact JSON text of everything stored.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

namespace Trigger
{
	public class Json
	{
		readonly JsonObject _object;

		public Json()
			: this(new JsonObject())
		{
		}

		public Json(string text)
			: this(JsonNode.Parse(text).AsObject())
		{
		}

		public Json(TextAsset asset)
			: this(asset.text)
		{
		}

		Json(JsonObject jsonObject)
		{
			_object = jsonObject;
		}

		public static Json Read(TextAsset asset)
		{
			return new Json(asset);
		}

		public IDictionary<string, JsonNode> fields {
			get { return _object; }
		}

		public string serialized {
			get { return _object.ToJsonString(); }
		}

		public object this[string key] {
			set {
				var list = value as List<Json>;
				// Each Json in a list is deep-cloned, because a JsonNode can belong to only one
				// parent. Other values go through JsonSerializer.
				_object[key] = list != null
					? new JsonArray(list.Select(j => j._object.DeepClone()).ToArray())
					: JsonSerializer.SerializeToNode(value);
			}
		}

		public string ToString(string key)
		{
			var node = _object[key];
			return node == null ? null : node.GetValueKind() == JsonValueKind.String ? node.GetValue<string>() : node.ToJsonString();
		}

		public int ToInt(string key)
		{
			// Truncates toward zero: 2.9 gives 2.
			return (int)ToDouble(key);
		}

		public double ToDouble(string key)
		{
			double value;
			return double.TryParse(ToString(key), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0;
		}

		public bool ToBoolean(string key)
		{
			bool value;
			return bool.TryParse(ToString(key), out value) && value;
		}

		public T[] ToArray<T>(string key)
		{
			var array = _object[key] as JsonArray;
			if (array == null) {
				return null;
			}
			return array.Select(node => (T)(typeof(T) == typeof(Json) ? (object)new Json(node.AsObject()) : node.GetValue<string>())).ToArray();
		}
	}
}
