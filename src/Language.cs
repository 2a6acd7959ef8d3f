/*
 * Holds the current language code as a shared static field, "en" at start.
 */
namespace Trigger
{
	public static class Language
	{
		public static string Current = "en";
	}
}
