/*
 * Request data for a background change: the mode (REPLACE by default) and an optional target
 * place, given directly or by name.
 */
using JetBrains.Annotations;

namespace Background
{
	public class ChangeBackgroundArgs : BackgroundArgs
	{
		public BackgroundChangeMode ChangeMode = BackgroundChangeMode.REPLACE;
		[CanBeNull]
		public IBackgroundPlace Place;

		[CanBeNull]
		public string PlaceName;
	}

	public class CommandBackgroundArgs : ChangeBackgroundArgs
	{
		
	}
}
