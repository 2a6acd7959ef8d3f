/*
 * StoryService parses each StoryData asset into a Story keyed by the asset name. It keeps them
 * sorted by Start for lookup by id or by video time.
 */
using System.Linq;
using Trigger.Model;
using UnityEngine;

namespace Trigger.Service
{
	public class StoryService : Service<StoryService>
	{
		public TextAsset[] StoryData;

		Story[] _stories;

		public StoryService()
		{
		}

		protected override void InitService()
		{
			_stories = StoryData.Select(asset => Story.Parse(asset.name, Json.Read(asset))).OrderBy(s => s.Start).ToArray();
		}

		public Story Get(string storyId)
		{
			// Returns null for an unknown id, and throws if two assets share a name.
			return _stories.SingleOrDefault(s => s.Id == storyId);
		}

		public Story GetNext(float videoTime)
		{
			// Returns the first story starting strictly after videoTime, or null; with starts 10
			// and 30, time 10 gives the story at 30.
			return _stories.FirstOrDefault(s => videoTime < s.Start);
		}
	}
}
