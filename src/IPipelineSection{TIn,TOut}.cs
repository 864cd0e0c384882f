namespace MessageHandler.Runtime
{
	using System;
	using System.Threading.Tasks;

	/// <summary>
	/// A section that takes one context and hands the next section another.
	/// </summary>
	public interface IPipelineSection<TIn, TOut> : IPipelineSection
	{
		Task Invoke(TIn context, Func<TOut, Task> next);
	}
}
