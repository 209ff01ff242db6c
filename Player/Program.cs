// The start: does the Unity player's part on the engine stand-in - sets up what the built game brings (PlayerSetup),
// loads the first scene and runs the frame loop - and is the player's screen and touch, read from standard input:
//   ui                        the active labels (text) and sprites (sprite name) on the screen, with their paths
//   touch <path>              a touch on the object (OnClick); press <path>: OnPress(true), then OnPress(false)
//                             (press <path> <3D path>: at the screen point where the main camera sees the 3D object)
//   drag <path> <dx> <dy>     a finger put down on the object (OnPress(true)) and moved by dx, dy (OnDrag); it stays down
//                             until release <path> (OnPress(false))
//   call <Type.Method> [args] the button a scene wires to that method, run on the active component of that type
//                             (an argument for an object parameter is the object's path)
//   type <path> <text>        types the text into the UIInput at the path and submits it
//   frames <n> / wait <seconds> / quit
using System;
using System.Collections;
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
		PlayerSetup.Register();
		SceneManager.sceneLoaded += (vScene, eMode) => Console.WriteLine("[scene] " + vScene.name);
		SceneManager.LoadScene("ui_scene_start");

		// Commands are read on their own thread; the frame loop takes them between frames and keeps running meanwhile.
		ConcurrentQueue<string> vCommands = new ConcurrentQueue<string>();
		new Thread(() => { for (string s; (s = Console.ReadLine()) != null; ) vCommands.Enqueue(s); }) { IsBackground = true }.Start();

		Stopwatch vClock = Stopwatch.StartNew();
		double dBusyUntil = 0;
		int iFrames = 0;
		while (!EngineLoop.QuitRequested)
		{
			if (iFrames > 0) iFrames--;
			else if (vClock.Elapsed.TotalSeconds >= dBusyUntil && vCommands.TryDequeue(out string strLine))
			{
				string[] vArgs = strLine.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
				try
				{
					switch (vArgs.Length == 0 ? "" : vArgs[0])
					{
						case "": break;
						case "frames": iFrames = int.Parse(vArgs[1]); break;
						case "wait": dBusyUntil = vClock.Elapsed.TotalSeconds + double.Parse(vArgs[1], CultureInfo.InvariantCulture); break;
						case "quit": Application.Quit(); break;
						default: Console.Write(Execute(strLine)); break;
					}
				}
				catch (Exception e) { Console.WriteLine("! " + strLine + ": " + (e.InnerException ?? e).Message); }
				continue;
			}
			EngineLoop.Step();
		}
	}

	// One screen/touch command (ui, touch, press, call, type); answers what it prints.
	public static string Execute(string strLine)
	{
		string[] vArgs = strLine.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
		string strRest = vArgs.Length > 1 ? vArgs[1] : "";
		string[] vPathText = strRest.Split(' ', 2);
		switch (vArgs[0])
		{
			case "ui": return PrintUI();
			case "touch": UICamera.Notify(Find(strRest), "OnClick", null); return "";
			case "press":
				if (vPathText.Length > 1) Input.mousePosition = Camera.main.WorldToScreenPoint(Find(vPathText[1]).transform.position);
				UICamera.Notify(Find(vPathText[0]), "OnPress", true); UICamera.Notify(Find(vPathText[0]), "OnPress", false); return "";
			case "drag":
				string[] vDrag = strRest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
				UICamera.Notify(Find(vDrag[0]), "OnPress", true);
				UICamera.Notify(Find(vDrag[0]), "OnDrag", new Vector2(float.Parse(vDrag[1], CultureInfo.InvariantCulture), float.Parse(vDrag[2], CultureInfo.InvariantCulture)));
				return "";
			case "release": UICamera.Notify(Find(strRest), "OnPress", false); return "";
			case "call": Call(vPathText[0], vPathText.Length > 1 ? vPathText[1].Split(' ', StringSplitOptions.RemoveEmptyEntries) : new string[0]); return "";
			case "type":
				UIInput vInput = Find(vPathText[0]).GetComponent<UIInput>() ?? throw new ArgumentException("no UIInput there");
				vInput.value = vPathText.Length > 1 ? vPathText[1] : "";
				vInput.Submit();
				return "";
			default: return "commands: ui, touch <path>, press <path> [<3D path>], drag <path> <dx> <dy>, release <path>, call <Type.Method> [args], type <path> <text>, frames <n>, wait <seconds>, quit\n";
		}
	}

	// Each active label's text and sprite's name, under the object's path.
	static string PrintUI()
	{
		StringBuilder vOut = new StringBuilder();
		foreach (UIWidget vWidget in UnityEngine.Object.FindObjectsOfType<UIWidget>().Where(w => w.enabled))
		{
			if (vWidget is UILabel vLabel) vOut.AppendLine(PathOf(vLabel.transform) + "  \"" + vLabel.text + "\"");
			else if (vWidget is UISprite vSprite) vOut.AppendLine(PathOf(vSprite.transform) + "  [" + vSprite.spriteName + "]");
		}
		return vOut.ToString();
	}

	// A name that an earlier active sibling also has is told apart by its number among them: "name#2", "name#3"...
	static string PathOf(Transform t)
	{
		if (t.parent == null) return "/" + t.name;
		int iSame = 0;
		for (int i = 0; !ReferenceEquals(t.parent.GetChild(i), t); i++)
			if (t.parent.GetChild(i).name == t.name && t.parent.GetChild(i).gameObject.activeSelf) iSame++;
		return PathOf(t.parent) + "/" + t.name + (iSame > 0 ? "#" + (iSame + 1) : "");
	}

	// The active object at the path ("/root/child/..."): at each step the active child of that name ("name#n": the n-th).
	static GameObject Find(string strPath)
	{
		string[] vNames = strPath.Split('/', StringSplitOptions.RemoveEmptyEntries);
		Transform t = vNames.Length == 0 ? null : UnityEngine.Object.FindObjectsOfType<Transform>().FirstOrDefault(r => r.parent == null && r.name == vNames[0]);
		for (int i = 1; i < vNames.Length && t != null; i++)
		{
			string strName = vNames[i];
			int iHash = strName.LastIndexOf('#'), iNth;
			if (iHash <= 0 || !int.TryParse(strName.Substring(iHash + 1), out iNth)) iNth = 1;
			else strName = strName.Substring(0, iHash);
			t = t.Cast<Transform>().Where(c => c.name == strName && c.gameObject.activeSelf).Skip(iNth - 1).FirstOrDefault();
		}
		return t != null ? t.gameObject : throw new ArgumentException("no active object at " + strPath);
	}

	// As a button's EventDelegate: the named method on the active component of that type, with the arguments converted.
	static void Call(string strTarget, string[] vArgs)
	{
		int iDot = strTarget.LastIndexOf('.');
		string strType = strTarget.Substring(0, iDot), strMethod = strTarget.Substring(iDot + 1);
		MonoBehaviour vTarget = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().FirstOrDefault(m => m.enabled && m.GetType().Name == strType)
			?? throw new ArgumentException("no active " + strType);
		MethodInfo vMethod = null;
		for (Type t = vTarget.GetType(); t != null && vMethod == null; t = t.BaseType)
			vMethod = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
				.FirstOrDefault(m => m.Name == strMethod && m.GetParameters().Length == vArgs.Length);
		if (vMethod == null) throw new ArgumentException(strType + " has no " + strMethod + " taking " + vArgs.Length + " arguments");
		ParameterInfo[] vParams = vMethod.GetParameters();
		object[] vValues = new object[vArgs.Length];
		for (int i = 0; i < vArgs.Length; i++)
		{
			Type t = vParams[i].ParameterType;
			vValues[i] = t == typeof(GameObject) ? Find(vArgs[i])
				: typeof(Component).IsAssignableFrom(t) ? Find(vArgs[i]).GetComponent(t)
				: t.IsEnum ? Enum.Parse(t, vArgs[i]) : Convert.ChangeType(vArgs[i], t, CultureInfo.InvariantCulture);
		}
		if (vMethod.Invoke(vTarget, vValues) is IEnumerator vRoutine) vTarget.StartCoroutine(vRoutine);
	}
}
