namespace MessageHandler.Runtime.ConfigurationSettings
{
	using System;
	using System.Collections.Concurrent;

	/// <summary>
	/// Settings kept in memory, one instance per type.
	/// </summary>
	public class Settings : ISettings
	{
		readonly ConcurrentDictionary<Type, object> _settings = new();

		public T GetOrCreate<T>() where T : new()
		{
			return (T)_settings.GetOrAdd(typeof(T), _ => new T());
		}
	}
}
