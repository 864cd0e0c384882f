namespace MessageHandler.Runtime
{
	/// <summary>
	/// A step of a pipeline, resolved from the container and chained by the compiler.
	/// </summary>
	public interface IPipelineSection
	{
	}
}
