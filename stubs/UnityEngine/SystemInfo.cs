// Stand-in for the engine's SystemInfo (UnityEngine), written for this project's callers.
using System;
using System.IO;

namespace UnityEngine
{
	public static class SystemInfo
	{
		public static int systemMemorySize
		{
			get { return EngineHost.MemoryMB; }
		}

		// The id kept in the data folder (device_id.txt); made once from the host's seed when missing.
		public static string deviceUniqueIdentifier
		{
			get
			{
				Directory.CreateDirectory(EngineHost.DataFolder);
				string file = Path.Combine(EngineHost.DataFolder, "device_id.txt");
				if (File.Exists(file))
				{
					return File.ReadAllText(file);
				}
				byte[] hash = System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes("device-" + EngineHost.Seed));
				string made = Convert.ToHexString(hash).ToLowerInvariant();
				File.WriteAllText(file, made);
				return made;
			}
		}
	}
}
