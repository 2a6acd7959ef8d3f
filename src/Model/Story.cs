/*
 * Story holds the id, start and duration shared by all story kinds. It picks the subclass from the
 * "type" field and converts time codes to seconds.
 */
using System;
using System.Linq;
using System.Globalization;
using UnityEngine;

namespace Trigger.Model
{
	public abstract class Story
	{
		public readonly string Id;
		public readonly float Start;
		public readonly float Duration;

		protected Story(string id, Json json)
		{
			Id = id;
			// Start and Duration are set here, before any subclass constructor reads its own
			// fields.
			Start = ParseTimeCode(json.ToString("start"));
			Duration = ParseTimeCode(json.ToString("duration"));
		}

		public static Story Parse(string id, Json json)
		{
			var type = json.ToString("type");
			switch (type) {
			case "game":
				return new Game(id, json);
			case "quiz":
				return new Quiz(id, json);
			case "finish":
				return new Finish(id, json);
			default:
				// Any type other than the three handled here stops parsing with an exception.
				throw new Exception("unknown story type");
			}
		}

		public static float ParseTimeCode(string timeCode)
		{
			// Requires four two-character fields; "00:01:00:12" gives 60 + 12/24 = 60.5, then
			// times 24/23.976, about 60.56.
			var tokens = timeCode.Split(':');
			if (tokens.Length != 4 || tokens.Any(t => t.Length != 2)) {
				throw new FormatException();
			}
			var h = int.Parse(tokens[0], NumberStyles.Integer);
			var m = int.Parse(tokens[1], NumberStyles.Integer);
			var s = int.Parse(tokens[2], NumberStyles.Integer);
			var ms = int.Parse(tokens[3], NumberStyles.Integer);
			return (h * 3600 + m * 60 + s + ms / 24f) * 24f / 23.976f;
		}
	}
}
