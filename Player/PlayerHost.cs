// The host: builds a scene the way the engine would load it, runs frames, feeds scripted input and
// prints the log and the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>
/// Defaults for a run; Parse overrides only the flags that are given.
/// </summary>
public class PlayerOptions
{
	public string Scene = "game";
	public int Frames = 600;
	public string InputFile = null;
	public int Width = 1024;
	public int Height = 768;
	public RuntimePlatform Platform = RuntimePlatform.LinuxPlayer;
	public SystemLanguage Language = SystemLanguage.English;
	public int MemoryMB = 2048;
	public string DataFolder = null;
	public int Seed = 0;
	public string ObbSource = null;
	public string DebugSwitches = null;
	public NetworkReachability Network = NetworkReachability.NotReachable;

	public static PlayerOptions Parse(string[] args)
	{
		PlayerOptions o = new PlayerOptions();
		for (int i = 0; i < args.Length; i++)
		{
			// Every flag takes the next argument as its value and skips past it. A flag given last
			// gets an empty string, which the number and enum parsers reject with an exception.
			string value = i + 1 < args.Length ? args[i + 1] : "";
			switch (args[i])
			{
			case "--scene": o.Scene = value; i++; break;
			case "--frames": o.Frames = int.Parse(value); i++; break;
			case "--input": o.InputFile = value; i++; break;
			case "--screen":
				// For example, "--screen 800x600" gives Width 800 and Height 600.
				string[] wh = value.Split('x');
				o.Width = int.Parse(wh[0]);
				o.Height = int.Parse(wh[1]);
				i++;
				break;
			case "--platform": o.Platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), value, true); i++; break;
			case "--language": o.Language = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), value, true); i++; break;
			case "--memory": o.MemoryMB = int.Parse(value); i++; break;
			case "--data": o.DataFolder = value; i++; break;
			case "--seed": o.Seed = int.Parse(value); i++; break;
			case "--obb-source": o.ObbSource = value; i++; break;
			case "--debug": o.DebugSwitches = value; i++; break;
			case "--network": o.Network = (NetworkReachability)Enum.Parse(typeof(NetworkReachability), value, true); i++; break;
			// An unknown flag, or a stray value, stops parsing with an exception.
			default: throw new ArgumentException("unknown flag " + args[i]);
			}
		}
		return o;
	}
}

public class PlayerHost
{
	private class Gesture
	{
		public int m_start;
		public int m_frames;
		public Vector2 m_from;
		public Vector2 m_to;
	}

	private readonly PlayerOptions m_options;
	/// <summary>
	/// Maps a frame number to the commands for that frame, each command being the words that follow
	/// the number. The sorted keys keep frames in order, and commands for the same frame keep their
	/// file order.
	/// </summary>
	private readonly SortedDictionary<int, List<string[]>> m_script = new SortedDictionary<int, List<string[]>>();
	private readonly List<Gesture> m_gestures = new List<Gesture>();
	/// <summary>
	/// Keys pressed by a script command are released at the start of the next Step, so each press
	/// lasts one frame.
	/// </summary>
	private readonly List<KeyCode> m_keysToRelease = new List<KeyCode>();
	private bool m_touching;
	private int m_frame;
	private static string m_debugSwitches;

	public PlayerHost(PlayerOptions options)
	{
		m_options = options;
	}

	public bool Quit { get; private set; }

	public void LoadScript(IEnumerable<string> lines)
	{
		foreach (string raw in lines)
		{
			string line = raw.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
			{
				continue;
			}
			// Splitting on null separates the line on any whitespace. For example, "120 tap 512
			// 384" adds ["tap","512","384"] under frame 120.
			string[] parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			int frame = int.Parse(parts[0]);
			if (!m_script.ContainsKey(frame))
			{
				m_script[frame] = new List<string[]>();
			}
			m_script[frame].Add(parts.Skip(1).ToArray());
		}
	}

	public void Start()
	{
		// The invariant culture keeps number parsing and formatting the same on every machine.
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		EngineHost.Reset();
		EngineHost.ScreenWidth = m_options.Width;
		EngineHost.ScreenHeight = m_options.Height;
		EngineHost.Platform = m_options.Platform;
		EngineHost.Language = m_options.Language;
		EngineHost.MemoryMB = m_options.MemoryMB;
		EngineHost.Seed = m_options.Seed;
		EngineHost.InternetReachability = m_options.Network;
		if (m_options.DataFolder != null)
		{
			EngineHost.DataFolder = Path.GetFullPath(m_options.DataFolder);
		}
		GooglePlayDownloader.SourceFile = m_options.ObbSource;
		m_debugSwitches = m_options.DebugSwitches;
		EngineHost.SceneBuilder = BuildScene;
		// The switches are stored before the first scene is built, because BuildScene reads them
		// from the static field.
		BuildScene(m_options.Scene);
	}

	/// <summary>
	/// The objects a scene holds that nothing in the code creates.
	/// </summary>
	public static void BuildScene(string name)
	{
		// Scene names match regardless of case, and "obb" is a second name for
		// "downloadobbexample".
		switch (name.ToLowerInvariant())
		{
		case "game":
			if (m_debugSwitches != null)
			{
				// The switchboard is created before the other objects of the scene.
				AddDebugProperties(m_debugSwitches);
			}
			new GameObject("AnalyticsManager").AddComponent<AnalyticsManager>();
			new GameObject("Game").AddComponent<Game>();
			break;
		case "obb":
		case "downloadobbexample":
			new GameObject("DownloadObbExample").AddComponent<DownloadObbExample>();
			break;
		default:
			throw new ArgumentException("no scene named " + name);
		}
	}

	/// <summary>
	/// The debug switchboard with its switches given as name=value pairs, set as the inspector sets
	/// them: before its Awake.
	/// </summary>
	private static void AddDebugProperties(string switches)
	{
		GameObject go = new GameObject("DebugProperties");
		// Because the object is inactive, Unity delays the component's Awake until SetActive(true)
		// below, after all fields are set.
		go.SetActive(false);
		DebugProperties debug = go.AddComponent<DebugProperties>();
		foreach (string pair in switches.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
		{
			string[] nv = pair.Split('=');
			FieldInfo field = typeof(DebugProperties).GetField(nv[0].Trim(), BindingFlags.Public | BindingFlags.Instance);
			if (field == null)
			{
				throw new ArgumentException("DebugProperties has no switch " + nv[0]);
			}
			// A switch given without "=" is set to "true". Enum fields parse by name, ignoring
			// case.
			string value = nv.Length > 1 ? nv[1].Trim() : "true";
			field.SetValue(debug, field.FieldType.IsEnum ? Enum.Parse(field.FieldType, value, true)
				: Convert.ChangeType(value, field.FieldType, CultureInfo.InvariantCulture));
		}
		go.SetActive(true);
	}

	public void Run(TextWriter output)
	{
		// Stops early once a quit command or an engine quit request sets Quit.
		for (int frame = 0; frame < m_options.Frames && !Quit; frame++)
		{
			Step(frame, output);
		}
		// If the run ends because the frame count is reached, the engine is still told to quit,
		// exactly once.
		if (!Quit)
		{
			EngineHost.Quit();
		}
	}

	/// <summary>
	/// Applies the input of the script's frame and runs it.
	/// </summary>
	public void Step(int frame, TextWriter output)
	{
		m_frame = frame;
		// Last frame's key presses are released before this frame's commands are applied.
		foreach (KeyCode key in m_keysToRelease)
		{
			Input.HostSetKey(key, false);
		}
		m_keysToRelease.Clear();

		List<string[]> commands;
		bool dump = false;
		if (m_script.TryGetValue(m_frame, out commands))
		{
			foreach (string[] c in commands)
			{
				if (c[0] == "dump")
				{
					// The dump is held back until after the frame runs, so it shows what that
					// frame produced.
					dump = true;
				}
				else
				{
					Apply(c, output);
				}
			}
		}
		// Gestures are applied after the commands, so a gesture added in this frame already
		// presses in this frame.
		ApplyGestures();
		if (Quit)
		{
			// A quit command skips running the frame altogether.
			return;
		}
		EngineHost.Frame();
		if (EngineHost.QuitRequested)
		{
			output.WriteLine("[player] quit requested at frame " + m_frame);
			EngineHost.Quit();
			Quit = true;
			return;
		}
		if (dump)
		{
			output.Write(Dump());
		}
	}

	private void Apply(string[] c, TextWriter output)
	{
		CultureInfo ci = CultureInfo.InvariantCulture;
		switch (c[0])
		{
		case "tap":
			float x, y;
			// Two numbers are read as a point. Anything else is widget text rejoined with single
			// spaces, so "tap Start Race" looks for a widget showing "Start Race".
			Vector2 at = c.Length == 3 && float.TryParse(c[1], NumberStyles.Float, ci, out x) && float.TryParse(c[2], NumberStyles.Float, ci, out y)
				? new Vector2(x, y) : FindWidget(string.Join(" ", c.Skip(1)));
			m_gestures.Add(new Gesture { m_start = m_frame, m_frames = 1, m_from = at, m_to = at });
			break;
		case "hold":
			Vector2 p = new Vector2(float.Parse(c[1], ci), float.Parse(c[2], ci));
			// The arguments are x, y and the number of frames to hold; drag takes two points and
			// then a frame count.
			m_gestures.Add(new Gesture { m_start = m_frame, m_frames = int.Parse(c[3]), m_from = p, m_to = p });
			break;
		case "drag":
			m_gestures.Add(new Gesture { m_start = m_frame, m_frames = int.Parse(c[5]),
				m_from = new Vector2(float.Parse(c[1], ci), float.Parse(c[2], ci)),
				m_to = new Vector2(float.Parse(c[3], ci), float.Parse(c[4], ci)) });
			break;
		case "key":
			KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), c[1], true);
			Input.HostSetKey(key, true);
			m_keysToRelease.Add(key);
			break;
		case "axis":
			Input.HostSetAxis(c[1], float.Parse(c[2], ci));
			break;
		case "tilt":
			Input.HostSetAcceleration(new Vector3(float.Parse(c[1], ci), float.Parse(c[2], ci), float.Parse(c[3], ci)));
			break;
		case "gyro":
			Input.HostSetRotationRate(new Vector3(float.Parse(c[1], ci), float.Parse(c[2], ci), float.Parse(c[3], ci)));
			break;
		case "pause":
			output.WriteLine("[player] application paused at frame " + m_frame);
			EngineHost.SetPaused(true);
			break;
		case "resume":
			output.WriteLine("[player] application resumed at frame " + m_frame);
			EngineHost.SetPaused(false);
			break;
		case "quit":
			output.WriteLine("[player] quit at frame " + m_frame);
			EngineHost.Quit();
			Quit = true;
			break;
		default:
			throw new ArgumentException("unknown input command " + c[0]);
		}
	}

	/// <summary>
	/// A gesture holds the pointer down for its frames, moving from its start to its end point, and
	/// lets go in the frame after.
	/// </summary>
	private void ApplyGestures()
	{
		// Only the earliest-added gesture whose window covers this frame acts. The window is
		// m_frames pressed frames plus one release frame.
		Gesture g = m_gestures.FirstOrDefault(x => m_frame >= x.m_start && m_frame <= x.m_start + x.m_frames);
		bool mobile = m_options.Platform == RuntimePlatform.Android || m_options.Platform == RuntimePlatform.IPhonePlayer;
		if (g == null)
		{
			// With no gesture active, the pointer is lifted once, and only if it was down.
			if (m_touching)
			{
				Input.HostSetMouse(Input.mousePosition.x, Input.mousePosition.y, false);
				Input.HostSetTouches(new Touch[0]);
				m_touching = false;
			}
			return;
		}
		int elapsed = m_frame - g.m_start;
		bool down = elapsed < g.m_frames;
		// The progress t runs from 0 to 1 over the pressed frames. A 5-frame drag gives 0, 0.25,
		// 0.5, 0.75 and 1, and its release frame clamps to 1 at the end point. A 1-frame tap
		// presses at its start frame and releases on the next.
		float t = g.m_frames <= 1 ? 1.0f : Mathf.Clamp01((float)elapsed / (g.m_frames - 1));
		Vector2 pos = g.m_from + (g.m_to - g.m_from) * t;
		Input.HostSetMouse(pos.x, pos.y, down);
		// The mouse is set on every platform, but touches only on Android and iPhone.
		if (mobile)
		{
			Input.HostSetTouches(down ? new Touch[] { new Touch { fingerId = 0, position = pos } } : new Touch[0]);
		}
		m_touching = down;
		if (!down)
		{
			m_gestures.Remove(g);
		}
	}

	public struct WidgetView
	{
		public string Kind;
		public string Text;
		public Rect Rect;
		public int Depth;
		public float Alpha;
		public Color Color;
	}

	/// <summary>
	/// Every visible NGUI widget with its pixel rectangle (origin bottom left).
	/// </summary>
	public static List<WidgetView> VisibleWidgets()
	{
		List<WidgetView> views = new List<WidgetView>();
		foreach (UIWidget w in UnityEngine.Object.FindObjectsOfType(typeof(UIWidget)))
		{
			// Widgets that are disabled, inactive or fully transparent are left out.
			if (!w.enabled || !w.gameObject.activeInHierarchy || w.color.a <= 0.0f)
			{
				continue;
			}
			Vector3 pos = w.transform.position;
			Vector3 scale = w.transform.lossyScale;
			Vector2 rel = w.relativeSize;
			float width = Mathf.Abs(scale.x * rel.x);
			float height = Mathf.Abs(scale.y * rel.y);
			float fx = 0.5f, fy = 0.5f;
			string pivot = w.pivot.ToString();
			// fx and fy are the pivot's offset from the left and the top, with world positions
			// taken as pixels. For example, a Bottom pivot at (512,0) with size 100×20 gives the
			// rectangle (462,0,100,20).
			if (pivot.EndsWith("Left")) fx = 0.0f;
			if (pivot.EndsWith("Right")) fx = 1.0f;
			if (pivot.StartsWith("Top")) fy = 0.0f;
			if (pivot.StartsWith("Bottom")) fy = 1.0f;
			Rect r = new Rect(pos.x - fx * width, pos.y + fy * height - height, width, height);
			UIPanel panel = NGUITools.FindInParents<UIPanel>(w.gameObject);
			if (panel != null && panel.clipping != UIDrawCall.Clipping.None)
			{
				Vector4 c = panel.clipRange;
				// The clip range holds a centre and a size in the panel's local space; it is moved
				// and scaled into world units.
				Vector3 centre = panel.transform.TransformPoint(new Vector3(c.x, c.y, 0.0f));
				Vector3 ps = panel.transform.lossyScale;
				Rect clip = new Rect(centre.x - c.z * ps.x / 2, centre.y - c.w * ps.y / 2, c.z * ps.x, c.w * ps.y);
				r = Intersect(r, clip);
			}
			// Cut to the screen; anything left with no area is dropped.
			r = Intersect(r, new Rect(0, 0, Screen.width, Screen.height));
			if (r.width <= 0.0f || r.height <= 0.0f)
			{
				continue;
			}
			WidgetView v = new WidgetView { Rect = r, Depth = w.depth, Alpha = w.color.a, Color = w.color };
			if (w is UILabel)
			{
				v.Kind = "label";
				v.Text = ((UILabel)w).text;
			}
			else if (w is UISprite)
			{
				v.Kind = "sprite";
				v.Text = ((UISprite)w).spriteName;
			}
			else
			{
				v.Kind = w.GetType().Name;
				v.Text = w.name;
			}
			views.Add(v);
		}
		// Sorted by depth, then top to bottom, then left to right.
		return views.OrderBy(v => v.Depth).ThenByDescending(v => v.Rect.yMax).ThenBy(v => v.Rect.x).ToList();
	}

	private static Rect Intersect(Rect a, Rect b)
	{
		float x0 = Math.Max(a.xMin, b.xMin), y0 = Math.Max(a.yMin, b.yMin);
		float x1 = Math.Min(a.xMax, b.xMax), y1 = Math.Min(a.yMax, b.yMax);
		// Rectangles that do not overlap give a zero width or height, which the caller treats as
		// not visible.
		return new Rect(x0, y0, Math.Max(0, x1 - x0), Math.Max(0, y1 - y0));
	}

	private static Vector2 FindWidget(string text)
	{
		// The deepest widget is tried first, so the topmost match wins. Immediate-mode GUI items
		// come next; their y is measured from the top, so it is flipped here.
		foreach (WidgetView v in VisibleWidgets().OrderByDescending(x => x.Depth))
		{
			if (v.Text == text)
			{
				return v.Rect.center;
			}
		}
		foreach (GUI.HostItem g in GUI.HostDrawn)
		{
			if (g.Text == text)
			{
				return new Vector2(g.Rect.center.x, Screen.height - g.Rect.center.y);
			}
		}
		// No match throws, which ends the run from Step.
		throw new ArgumentException("no visible widget shows " + text);
	}

	public static string Dump()
	{
		CultureInfo ci = CultureInfo.InvariantCulture;
		StringBuilder sb = new StringBuilder();
		sb.AppendLine(string.Format(ci, "=== screen at frame {0} ({1}x{2}) state {3} ===", Time.frameCount, Screen.width, Screen.height,
			GameStateSystem.m_currentState == null ? "none" : GameStateSystem.m_currentState.GetType().Name));
		foreach (WidgetView v in VisibleWidgets())
		{
			// Newlines are escaped so that each widget stays on one line.
			string text = (v.Text ?? "").Replace("\n", "\\n");
			sb.AppendLine(string.Format(ci, "{0,-7} \"{1}\" [{2:0},{3:0} {4:0}x{5:0}] depth {6} alpha {7:0.00} colour #{8:X2}{9:X2}{10:X2}",
				v.Kind, text, v.Rect.x, v.Rect.y, v.Rect.width, v.Rect.height, v.Depth, v.Alpha,
				(int)(v.Color.r * 255), (int)(v.Color.g * 255), (int)(v.Color.b * 255)));
		}
		foreach (GUI.HostItem g in GUI.HostDrawn)
		{
			sb.AppendLine(string.Format(ci, "gui-{0} \"{1}\" [{2:0},{3:0} {4:0}x{5:0}]", g.Kind, g.Text, g.Rect.x, g.Rect.y, g.Rect.width, g.Rect.height));
		}
		AudioObject[] playing = AudioController.GetPlayingAudioObjects(false);
		if (playing != null)
		{
			foreach (AudioObject a in playing)
			{
				// An object without an AudioSource reports its own volume and a pitch of 1.
				sb.AppendLine(string.Format(ci, "audio   \"{0}\" category {1} volume {2:0.00} pitch {3:0.00}",
					a.audioID, a.category == null ? "" : a.category.Name, a.audio == null ? a.volume : a.audio.volume, a.audio == null ? 1.0f : a.audio.pitch));
			}
		}
		// Sources the game plays itself, outside the toolkit (engine sweeps, wind, pops, scrapes), by clip.
		foreach (AudioSource s in UnityEngine.Object.FindObjectsOfType(typeof(AudioSource)))
		{
			// Sources that carry an AudioObject are skipped, because the list above already covers
			// them.
			if (s.isPlaying && s.GetComponent<AudioObject>() == null)
			{
				sb.AppendLine(string.Format(ci, "audio   \"{0}\" source volume {1:0.00} pitch {2:0.00}",
					s.clip == null ? "" : s.clip.name, s.volume, s.pitch));
			}
		}
		sb.AppendLine("=== end of screen ===");
		return sb.ToString();
	}
}
