namespace MessageHandler.Runtime
{
	using System.Collections.Generic;

	/// <summary>
	/// The sections of a pipeline, in the order they run.
	/// </summary>
	public class PipelineSections : List<PipelineSectionSettings>
	{
	}
}
