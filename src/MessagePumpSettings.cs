namespace MessageHandler.Runtime.AtomicProcessing
{
	using System;
	using ConfigurationSettings;

	/// <summary>
	/// Abstract message pump settings to create message pumps
	/// </summary>
	public abstract class MessagePumpSettings
	{
		/// <summary>
		/// Creates the message pump
		/// </summary>
		internal abstract IPumpMessages Create(ISettings settings, IServiceProvider container);
		/// <summary>
		/// The name of the entity to pull messages from
		/// </summary>
		public string EntityName { get; set; }
		/// <summary>
		/// The kind of transport to use
		/// </summary>
		public string TransportType { get; set; }
		/// <summary>
		/// The connectionstring to connect to the transport
		/// </summary>
		public string Connectionstring { get; set; }
		/// <summary>
		/// The library never reads this flag; the pump implementation interprets it.
		/// </summary>
		public bool AutoAbandon { get; set; }
	}
}
