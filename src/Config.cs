using System.Collections.Generic;

namespace Trigger
{
	public static class Config
	{
		// video time in seconds at which the decoder hears each event code
		public static readonly Dictionary<int, float> EventCodeTimes = new Dictionary<int, float> {
			{ 164011, 0f },    // show start
			{ 164015, 30f },   // video 1
			{ 164013, 90f },   // idle, before story-game-1
			{ 164016, 240f },  // video 2
			{ 164014, 290f },  // quiz, before story-quiz-1
			{ 164017, 360f },  // video 3, before story-game-2
			{ 164018, 540f },  // video 4
			{ 164019, 600f },  // video 5
			{ 164020, 660f },  // video 6, before story-finish
		};

		// a video time inside story-game-1, past its intro
		public const float LobbySyncVideoTime = 150f;

		public static readonly string[] InvalidInitials = {
			"ASS", "CUM", "DIE", "FAG", "FUK", "FUC", "KKK", "NIG", "SEX", "TIT", "XXX",
		};
	}
}
