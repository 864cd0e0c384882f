namespace MessageHandler.Runtime
{
	using System.Threading.Tasks;

	/// <summary>
	/// A named pipeline that processes contexts.
	/// </summary>
	public interface IPipeline
	{
		string Name { get; }

		Task Invoke(IProcessingContext context);
	}
}
