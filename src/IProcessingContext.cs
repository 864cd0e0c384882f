namespace MessageHandler.Runtime
{
	/// <summary>
	/// Marks a context that travels through a pipeline.
	/// </summary>
	public interface IProcessingContext
	{
	}
}
