/*
 * Game is a story whose events are timed relative to its Start. Parsing reads ready, level and an
 * events array, and lookup picks the event in effect at a given video time.
 */
using System.Linq;

namespace Trigger.Model
{
	public class Game : Story
	{
		public readonly float Ready;
		public readonly int Level;
		public readonly GameEvent[] Events;

		public Game(string id, Json json)
			: base(id, json)
		{
			Ready = ParseTimeCode(json.ToString("ready"));
			Level = json.ToInt("level");
			Events = json.ToArray<Json>("events").Select(j => new GameEvent(j)).ToArray();
		}

		public GameEvent GetCurrentEvent(float videoTime)
		{
			// Returns the last event in array order whose Start plus Time has been reached, or
			// null before the first one; e.g. with Start 10 and event times 0 and 5, video time 12
			// gives the first event.
			return Events.LastOrDefault(e => videoTime >= Start + e.Time);
		}
	}

	public class GameEvent
	{
		public readonly float Time;
		public readonly bool Shoot;
		public readonly bool Swipe;
		public readonly string Note;

		public GameEvent(Json json)
		{
			Time = Story.ParseTimeCode(json.ToString("time"));
			Shoot = json.ToBoolean("shoot");
			Swipe = json.ToBoolean("swipe");
			Note = json.ToString("note");
		}
	}
}
