// Stand-in for the engine's Debug (UnityEngine), written for this project's callers.
using System;

namespace UnityEngine
{
	// Each log call prints one line to standard output; warnings and errors are prefixed "Warning: " and "Error: ".
	public static class Debug
	{
		private static void Write(string prefix, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			text = text.Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' ');
			Console.Out.WriteLine(prefix + text);
		}

		public static void Log(object message)
		{
			Write(string.Empty, message);
		}

		public static void LogWarning(object message)
		{
			Write("Warning: ", message);
		}

		public static void LogError(object message)
		{
			Write("Error: ", message);
		}

		public static void LogException(Exception exception)
		{
			string where = string.Empty;
			if (exception.StackTrace != null)
			{
				string[] frames = exception.StackTrace.Split('\n');
				if (frames.Length > 0)
				{
					where = " " + frames[0].Trim();
				}
			}
			Write("Exception: ", exception.GetType().Name + ": " + exception.Message + where);
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color)
		{
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest)
		{
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color)
		{
		}
	}
}
