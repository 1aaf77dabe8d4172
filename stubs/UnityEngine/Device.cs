// Stand-in for the game engine's Application, Screen, Cursor and SystemInfo (UnityEngine): the machine the game runs on, headless.
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public enum SystemLanguage
	{
		Chinese,
		English,
		French,
		German,
		Italian,
		Russian,
		Spanish,
		ChineseSimplified,
		ChineseTraditional,
		Unknown
	}

	public enum FullScreenMode
	{
		ExclusiveFullScreen,
		FullScreenWindow,
		Windowed
	}

	public struct Resolution
	{
		public int width;
		public int height;
		public int refreshRate;

		public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
	}

	public static class Application
	{
		public static void Quit() { EnginePlayer.Quit = true; }

		// From the user's UI culture.
		public static SystemLanguage systemLanguage
		{
			get
			{
				CultureInfo c = CultureInfo.CurrentUICulture;
				switch (c.TwoLetterISOLanguageName)
				{
					case "en": return SystemLanguage.English;
					case "fr": return SystemLanguage.French;
					case "de": return SystemLanguage.German;
					case "it": return SystemLanguage.Italian;
					case "ru": return SystemLanguage.Russian;
					case "es": return SystemLanguage.Spanish;
					case "zh": return c.Name.Contains("Hant") || c.Name.EndsWith("TW") || c.Name.EndsWith("HK") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
					default: return SystemLanguage.Unknown;
				}
			}
		}
	}

	public static class Screen
	{
		static readonly Resolution[] modes =
		{
			new Resolution { width = 960, height = 540, refreshRate = 60 },
			new Resolution { width = 1280, height = 720, refreshRate = 60 },
			new Resolution { width = 1600, height = 900, refreshRate = 60 },
			new Resolution { width = 1920, height = 1080, refreshRate = 60 }
		};
		static Resolution current = modes[3];

		public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;

		public static int width { get { return current.width; } }
		public static int height { get { return current.height; } }
		public static Resolution currentResolution { get { return current; } }
		/// <summary>
		/// This stub gives a fixed list of four 60 Hz modes, with 1920 x 1080 current at start,
		/// where the engine lists the modes the display reports.
		/// </summary>
		public static Resolution[] resolutions { get { return (Resolution[])modes.Clone(); } }

		public static void SetResolution(int width, int height, FullScreenMode mode)
		{
			// In this stub the new size shows in width and height at once, whereas the engine
			// applies a resolution change only when the current frame ends.
			current = new Resolution { width = width, height = height, refreshRate = current.refreshRate };
			fullScreenMode = mode;
		}

		internal static void Reset()
		{
			current = modes[3];
			fullScreenMode = FullScreenMode.FullScreenWindow;
		}
	}

	public static class Cursor
	{
		public static bool visible { get; set; } = true;
	}

	public static class SystemInfo
	{
		static string id;

		// Stable for this machine: its machine id, else its host name.
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (id == null)
				{
					try { id = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : null; }
					catch (IOException) { }
					if (string.IsNullOrEmpty(id)) id = Environment.MachineName;
				}
				return id;
			}
		}

		public static string graphicsDeviceName { get { return "Null Device"; } }
	}
}
