/// <summary>
/// Settings of the client's frame time profiling.
/// </summary>
public static class SimpleProfiler
{
	/// <summary>
	/// Number of frames a measured average is taken over.
	/// </summary>
	public static int FrameCountForAverage = 1;
}
