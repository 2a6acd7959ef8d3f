/*
 * Checks the parsing rules under the model: time codes, story JSON and the order stories play in,
 * string lookup that falls back to the defaults, and the Json reader and writer with its values
 * for missing fields.
 */
using System;
using System.Collections.Generic;
using Trigger.Model;
using Trigger.Service;
using Xunit;

namespace Trigger.Tests
{
	// The rules the jobs rest on: time codes, stories, strings and JSON.
	public class RuleTests
	{
		[Fact]
		public void TimeCodesAreFramesAt23976()
		{
			// 01:02:03:12 is 3723.5 seconds at 24 frames a second, or 89364 frames, which over
			// 23.976 gives about 3727.227, checked to three places.
			Assert.Equal((3600 + 2 * 60 + 3 + 12 / 24f) * 24f / 23.976f, Story.ParseTimeCode("01:02:03:12"), 3);
			// Only four two-digit fields are accepted, so three fields, a one-digit hour or five
			// fields throw.
			foreach (var bad in new[] { "01:02:03", "1:02:03:04", "01:02:03:04:05" }) {
				Assert.Throws<FormatException>(() => Story.ParseTimeCode(bad));
			}
		}

		[Fact]
		public void StoriesParseByTypeAndTheNextIsTheFirstNotStarted()
		{
			Assert.IsType<Finish>(Story.Parse("f", new Json("{\"type\":\"finish\",\"start\":\"00:00:01:00\",\"duration\":\"00:00:01:00\"}")));
			Assert.Throws<Exception>(() => Story.Parse("x", new Json("{\"type\":\"movie\"}")));
			using (new Scene()) {
				var stories = Service<StoryService>.I;
				Assert.Equal("story-game-1", stories.GetNext(0).Id);
				// A story counts as started at its own start time, so from story-game-1's start
				// the next is story-quiz-1.
				Assert.Equal("story-quiz-1", stories.GetNext(stories.Get("story-game-1").Start).Id);
				Assert.Null(stories.GetNext(stories.Get("story-finish").Start));
			}
		}

		[Fact]
		public void StringsFallBackToTheDefaults()
		{
			using (var scene = new Scene()) {
				Language.Current = "jp";
				var strings = Service<StringService>.I;
				Assert.Equal("OK", strings.Get("save-okay"));
				Assert.Equal("https://trigger.example/howto.mp4", strings.Get("url-howto"));
				// An unknown key gives an empty string and a printed message instead of an
				// exception.
				Assert.Equal(string.Empty, strings.Get("no-such-key"));
				Assert.Contains("StringService.Get: no-such-key not found", scene.Output);
			}
		}

		[Fact]
		public void JsonReadsAndWrites()
		{
			var json = new Json("{\"s\":\"text\",\"i\":164011,\"d\":1.5e9,\"b\":true,\"a\":[\"x\",\"y\"],\"o\":[{\"n\":1}]}");
			Assert.Equal("text", json.ToString("s"));
			Assert.Equal(164011, json.ToInt("i"));
			Assert.Equal(1.5e9, json.ToDouble("d"));
			Assert.True(json.ToBoolean("b"));
			Assert.Equal(new[] { "x", "y" }, json.ToArray<string>("a"));
			Assert.Equal(1, json.ToArray<Json>("o")[0].ToInt("n"));
			// Missing fields read as null, 0, false and null, and the keys keep their order in the
			// text.
			Assert.Null(json.ToString("missing"));
			Assert.Equal(0, json.ToInt("missing"));
			Assert.False(json.ToBoolean("missing"));
			Assert.Null(json.ToArray<Json>("missing"));
			Assert.Equal(new[] { "s", "i", "d", "b", "a", "o" }, json.fields.Keys);

			var written = new Json();
			written["name"] = "A\"B";
			written["score"] = 42;
			written["list"] = new List<Json> { json.ToArray<Json>("o")[0], new Json() };
			Assert.Equal("{\"name\":\"A\\u0022B\",\"score\":42,\"list\":[{\"n\":1},{}]}", written.serialized);
			Assert.Equal("A\"B", new Json(written.serialized).ToString("name"));
		}
	}
}
