/*
 * Quiz adds a reveal time, an image number, a question, its answers and a lettered correct answer
 * to the shared story fields.
 */
namespace Trigger.Model
{
	public class Quiz : Story
	{
		public readonly float Reveal;
		public readonly int Image;
		public readonly string Question;
		public readonly string[] Answers;
		public readonly int Correct;

		public Quiz(string id, Json json)
			: base(id, json)
		{
			Reveal = ParseTimeCode(json.ToString("reveal"));
			Image = json.ToInt("image");
			Question = json.ToString("question");
			Answers = json.ToArray<string>("answers");
			Correct = ParseAnswerIndex(json.ToString("correct"));
		}

		/// <summary>
		/// Maps "A", "B" and "C" to indexes 0 to 2; any other value, including null, falls back to
		/// 0.
		/// </summary>
		private int ParseAnswerIndex(string letter)
		{
			switch (letter) {
			case "A":
				return 0;
			case "B":
				return 1;
			case "C":
				return 2;
			default:
				return 0;
			}
		}
	}
}
