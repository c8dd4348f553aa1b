// Stand-in for the device: input and taps come from the console. Each line on standard input is either
// `key <KeyCode>` (that key is down for one frame) or `<GameObject name> <method> [argument]` (the name in
// double quotes when it has spaces), which calls that public method on a component of the named active
// object, as a button's listener in the scene would have, the argument converted to the parameter's type.
// Lines are read on a background thread (started by EngineLoop.Run) and applied at the start of a frame.
// Enqueue feeds a line the same way (for tests).
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public static partial class ConsoleDevice
	{
		static readonly ConcurrentQueue<string> s_lines = new ConcurrentQueue<string>();

		public static void Enqueue(string line) { s_lines.Enqueue(line); }

		internal static void StartReader()
		{
			Thread reader = new Thread(() =>
			{
				string line;
				while ((line = Console.ReadLine()) != null)
					s_lines.Enqueue(line);
			});
			reader.IsBackground = true;
			reader.Name = "console device";
			reader.Start();
		}

		internal static void Apply()
		{
			string line;
			while (s_lines.TryDequeue(out line))
			{
				try
				{
					Execute(line.Trim());
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}

		static void Execute(string line)
		{
			if (line.Length == 0)
				return;
			int end = line[0] == '"' ? line.IndexOf('"', 1) : line.IndexOf(' ');
			string name = end < 0 ? line.Trim('"') : line.Substring(line[0] == '"' ? 1 : 0, end - (line[0] == '"' ? 1 : 0));
			string rest = end < 0 ? "" : line.Substring(end + 1).Trim();
			if (name == "key" && line[0] != '"')
			{
				Input.Press((KeyCode)Enum.Parse(typeof(KeyCode), rest, true));
				return;
			}
			int space = rest.IndexOf(' ');
			string method = space < 0 ? rest : rest.Substring(0, space);
			string argument = space < 0 ? null : rest.Substring(space + 1).Trim();
			GameObject go = GameObject.Find(name);
			if (go == null)
			{
				Debug.LogWarning("console: no active object named " + name);
				return;
			}
			foreach (Component c in go.m_components.ToArray())
				foreach (MethodInfo m in c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
				{
					ParameterInfo[] parameters = m.GetParameters();
					if (m.Name != method || parameters.Length != (argument == null ? 0 : 1))
						continue;
					Type type = argument == null ? null : parameters[0].ParameterType;
					object value = type == null || type == typeof(string) ? argument
						: type.IsEnum ? Enum.Parse(type, argument, true) : Convert.ChangeType(argument, type, CultureInfo.InvariantCulture);
					Messages.Invoke(c, m, argument == null ? null : new object[] { value });
					return;
				}
			Debug.LogWarning("console: no public method " + method + " on " + name);
		}
	}
}
