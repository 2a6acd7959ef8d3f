/*
 * ScoreEntry holds a name, score and rank, built either from a JSON object with those keys or
 * directly from values.
 */
namespace Trigger.Model
{
	public class ScoreEntry
	{
		public readonly string Name;
		public readonly int Score;
		public readonly int Rank;

		public ScoreEntry(Json json)
		{
			Name = json.ToString("name");
			Score = json.ToInt("score");
			Rank = json.ToInt("rank");
		}

		public ScoreEntry(string name, int score, int rank)
		{
			Name = name;
			Score = score;
			Rank = rank;
		}
	}
}
