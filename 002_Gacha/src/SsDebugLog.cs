/// <summary>
/// Debug logging entry points; every body is empty, so calls do nothing.
/// </summary>
public static class SsDebugLog
{
	public static void Close()
	{
	}

	public static void Printf(string format, object[] objs)
	{
	}

	public static void Print(string str)
	{
	}


	public static void PrintLn(string str)
	{
	}
}
