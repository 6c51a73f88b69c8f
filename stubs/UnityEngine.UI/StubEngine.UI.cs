// Stand-in engine hook for the UI module's stand-ins (WWW, Analytics): StubEngine.Reset clears their handlers and records, for a new test.
namespace UnityEngine
{
	public static partial class StubEngine
	{
		static partial void UiReset()
		{
			WWW.ClearHandlers();
			Analytics.Analytics.Sent.Clear();
		}
	}
}
