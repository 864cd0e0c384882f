namespace MessageHandler.Runtime
{
	using Microsoft.Extensions.DependencyInjection;

	/// <summary>
	/// The caller's registrations, copied first into every pipeline's container.
	/// </summary>
	public class ConfigurationRoot
	{
		public IServiceCollection ServiceCollection { get; } = new ServiceCollection();
	}
}
