// The start: does the Unity player's part on the engine stand-in - registers the plug-in stand-ins and the scenes,
// loads the first scene and runs the frame loop - and is the player's screen and touch on the console:
//   ui                       the active labels (text) and sprites (sprite name) of the screen, with their paths
//   touch <path>             a touch on the object (OnClick); press <path>: OnPress(true) then OnPress(false)
//   call <Type.Method> [args] the button a scene wires to that method, on the active component of that type
//   type <path> <text>       types the text into the UIInput at the path and submits it
//   frames <n> / wait <seconds> / quit
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
	public static void Main()
	{
		PluginStandIns.Register();
		PlayerScenes.Register();
		SceneManager.LoadScene("ui_scene_start");

		ConcurrentQueue<string> vCommands = new ConcurrentQueue<string>();
		Thread vReader = new Thread(() => { for (string s; (s = Console.ReadLine()) != null; ) vCommands.Enqueue(s); }) { IsBackground = true };
		vReader.Start();

		Stopwatch vClock = Stopwatch.StartNew();
		double dBusyUntil = 0;
		int iFrames = 0;
		while (!EngineLoop.QuitRequested)
		{
			if (iFrames > 0) iFrames--;
			else if (vClock.Elapsed.TotalSeconds >= dBusyUntil && vCommands.TryDequeue(out string strLine))
			{
				string[] vArgs = strLine.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
				if (vArgs.Length == 0) continue;
				try
				{
					switch (vArgs[0])
					{
						case "ui": Console.Write(PrintUI()); break;
						case "touch": UICamera.Notify(Find(vArgs), "OnClick", null); break;
						case "press": UICamera.Notify(Find(vArgs), "OnPress", true); UICamera.Notify(Find(vArgs), "OnPress", false); break;
						case "call": Call(vArgs[1], vArgs.Length > 2 ? vArgs[2].Split(' ', StringSplitOptions.RemoveEmptyEntries) : new string[0]); break;
						case "type": Type(Find(vArgs), vArgs.Length > 2 ? vArgs[2] : ""); break;
						case "frames": iFrames = int.Parse(vArgs[1]); break;
						case "wait": dBusyUntil = vClock.Elapsed.TotalSeconds + double.Parse(vArgs[1], CultureInfo.InvariantCulture); break;
						case "quit": Application.Quit(); break;
						default: Console.WriteLine("commands: ui, touch <path>, press <path>, call <Type.Method> [args], type <path> <text>, frames <n>, wait <seconds>, quit"); break;
					}
				}
				catch (Exception e) { Console.WriteLine("! " + strLine + ": " + (e.InnerException ?? e).Message); }
				continue;
			}
			EngineLoop.Step();
		}
	}

	// Each active label's text and sprite's name, under the object's path.
	public static string PrintUI()
	{
		StringBuilder vOut = new StringBuilder();
		foreach (UIWidget vWidget in UnityEngine.Object.FindObjectsOfType<UIWidget>().Where(w => w.enabled))
		{
			if (vWidget is UILabel vLabel) vOut.AppendLine(PathOf(vLabel.transform) + "  \"" + vLabel.text + "\"");
			else if (vWidget is UISprite vSprite) vOut.AppendLine(PathOf(vSprite.transform) + "  [" + vSprite.spriteName + "]");
		}
		return vOut.ToString();
	}

	static string PathOf(Transform t) => t.parent == null ? "/" + t.name : PathOf(t.parent) + "/" + t.name;

	static GameObject Find(string[] vArgs)
	{
		GameObject vOBJ = vArgs.Length > 1 ? GameObject.Find(vArgs[1]) : null;
		if (vOBJ == null) throw new ArgumentException("no active object at that path");
		return vOBJ;
	}

	static void Type(GameObject vOBJ, string strText)
	{
		UIInput vInput = vOBJ.GetComponent<UIInput>() ?? throw new ArgumentException("no UIInput there");
		vInput.value = strText;
		vInput.Submit();
	}

	// As a button's EventDelegate: the named method on the active component of that type, with the arguments converted.
	public static void Call(string strTarget, string[] vArgs)
	{
		int iDot = strTarget.LastIndexOf('.');
		string strType = strTarget.Substring(0, iDot), strMethod = strTarget.Substring(iDot + 1);
		MonoBehaviour vTarget = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().FirstOrDefault(m => m.enabled && m.GetType().Name == strType)
			?? throw new ArgumentException("no active " + strType);
		MethodInfo vMethod = null;
		for (System.Type t = vTarget.GetType(); t != null && vMethod == null; t = t.BaseType)
			vMethod = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
				.FirstOrDefault(m => m.Name == strMethod && m.GetParameters().Length == vArgs.Length);
		if (vMethod == null) throw new ArgumentException(strType + " has no " + strMethod + " taking " + vArgs.Length + " arguments");
		ParameterInfo[] vParams = vMethod.GetParameters();
		object[] vValues = new object[vArgs.Length];
		for (int i = 0; i < vArgs.Length; i++)
		{
			System.Type t = vParams[i].ParameterType;
			vValues[i] = t.IsEnum ? Enum.Parse(t, vArgs[i]) : Convert.ChangeType(vArgs[i], t, CultureInfo.InvariantCulture);
		}
		object vResult = vMethod.Invoke(vTarget, vValues);
		if (vResult is System.Collections.IEnumerator vRoutine) vTarget.StartCoroutine(vRoutine);
	}
}
