/*
 * ProfilerException subtype used here for missing-file errors; its code defaults to the message
 * hash.
 */
namespace ClrProfilerManager.Kernel
{
	public class UserProfilerException : ProfilerException
	{
		public UserProfilerException(string message)
			: base(message)
		{
		}
	}
}
