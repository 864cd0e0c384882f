namespace MessageHandler.Runtime.ConfigurationSettings
{
	/// <summary>
	/// Holds one setting object per type.
	/// </summary>
	public interface ISettings
	{
		/// <summary>
		/// Returns the setting of type T, created on first use.
		/// </summary>
		T GetOrCreate<T>() where T : new();
	}
}
