/*
 * A Story subclass that passes its id and Json straight to Story and adds nothing.
 */
namespace Trigger.Model
{
	public class Finish : Story
	{
		public Finish(string id, Json json)
			: base(id, json)
		{
		}
	}
}
