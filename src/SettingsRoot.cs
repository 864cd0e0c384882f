namespace MessageHandler.Runtime.ConfigurationSettings
{
	/// <summary>
	/// Base of configuration objects that carry settings.
	/// </summary>
	public abstract class SettingsRoot
	{
		protected SettingsRoot() : this(new Settings())
		{
		}

		protected SettingsRoot(ISettings settings)
		{
			Settings = settings;
		}

		public ISettings Settings { get; }
	}
}
