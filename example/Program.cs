// The host's part of the Unity engine for the digestive system viewer: builds in code the scene
// that the scripts look up by name, runs frames through the UnityEngine stand-in, and turns
// commands read from standard input into input, printing one line of what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using System.Reflection.PortableExecutable;
using UnityEngine;

public class Host
{
	/// <summary>
	/// Main prints this instead of a screen line when a command has an unknown verb, a number that
	/// doesn't parse or too few numbers.
	/// </summary>
	public const string Usage = "commands: down X Y, drag X Y, up X Y, scroll D, touch X Y [X2 Y2], wait N";
	/// <summary>
	/// Every organ's object name starts with this; Screen cuts it off to print the short name, and
	/// tests join it to a short name to find an organ under Body.
	/// </summary>
	public const string OrganPrefix = "plastic_boy_digestive:plastic_boy_male_interals:";
	public readonly GameObject Director, Viewer, Body, FrontView, SideView, RotationTarget, NextButton, BackButton;
	public readonly TextMesh Description, Label, OrganDescription;

	/// <summary>Builds the scene and runs its first frame; android makes the host report that platform.</summary>
	public Host(bool android)
	{
		// Clears the engine's static scene, input and clock, so a second Host in the same process,
		// as the tests make, starts empty at frame -1; the android platform is set after this
		// because Reset puts it back to LinuxPlayer.
		Engine.Reset();
		if (android)
			Application.platform = RuntimePlatform.Android;

		Body = new GameObject("Body") { tag = "Body" };
		Body.AddComponent<FloatyTextLogic>();
		// The liver alone is on layer 8, which the front view's culling mask below leaves out.
		Organ("Digestive_Liver_Geo", new Vector3(0.5f, 1, 0), new Vector3(1.2f, 0.6f, 0.8f)).layer = 8;
		Organ("Digestive_Stomach_Geo", new Vector3(-0.6f, 0.8f, 0), new Vector3(0.6f, 0.6f, 0.6f));
		Organ("Digestive_Small_Intestine_Geo", new Vector3(0, -0.2f, 0), new Vector3(1, 0.8f, 0.6f));
		Organ("Digestive_Large_Intestine_Geo", new Vector3(0, -1.1f, 0), new Vector3(1.6f, 0.4f, 0.6f));
		Organ("Endocrine_Pancreas_Geo", new Vector3(0.75f, 0.35f, 0), new Vector3(0.6f, 0.2f, 0.4f));

		FrontView = new GameObject("FrontView");
		FrontView.transform.position = new Vector3(0, 0.5f, -6);
		Camera front = FrontView.AddComponent<Camera>();
		front.fieldOfView = 40;
		// Every layer but 8; the tests expect the viewer to take on this mask after flying to the
		// front view, after which a press over the liver picks nothing.
		front.cullingMask = ~(1 << 8);
		FrontView.AddComponent<AudioListener>();

		SideView = new GameObject("SideView");
		SideView.transform.position = new Vector3(6, 0, 0);
		SideView.transform.LookAt(Vector3.zero);
		SideView.AddComponent<Camera>();
		RotationTarget = new GameObject("RotationTarget");
		// RotationTarget was made at the world origin, and the parent setter keeps world pose, so
		// it stays at the origin, 6 units ahead of the side camera; the tests read that back as
		// SlideCam's rotateDist.
		RotationTarget.transform.parent = SideView.transform;
		SideView.AddComponent<SlideCam>().rotateTarget = RotationTarget.transform;

		Viewer = new GameObject(ViewerName()) { tag = "MainCamera" };
		Viewer.transform.position = new Vector3(0, 0, -10);
		Viewer.AddComponent<Camera>();
		Viewer.AddComponent<AudioSource>();
		Viewer.AddComponent<AudioListener>();
		Viewer.AddComponent<FlyCam>().moveLoop = new AudioClip { name = "move loop" };
		Viewer.AddComponent<FlyCamUserControl>();
		Description = Child(Viewer, "Description", Vector3.zero).AddComponent<TextMesh>();
		NextButton = Button("nextButton", 0.6f);
		BackButton = Button("backButton", -0.6f);
		Label = new GameObject("3DText").AddComponent<TextMesh>();
		OrganDescription = new GameObject("Organ Description").AddComponent<TextMesh>();

		Director = new GameObject("Director");
		Director.AddComponent<AudioSource>();
		SceneDirector director = Director.AddComponent<SceneDirector>();
		// The tests build on these: a scroll moves at most zoomMaxSpeed times zoomFactor, 2 units,
		// and a 50 pixel drag turns 50 times rotateFactor, 10 degrees.
		director.zoomMaxSpeed = 1;
		director.zoomFactor = 2;
		director.rotateFactor = 0.2f;
		director.slideSound = new AudioClip { name = "click" };
		// currentSlideNumber indexes this list; slide 0 is the body itself, and the others are the
		// preset cameras.
		director.slides = new List<SceneDirector.Slide>
		{
			new SceneDirector.Slide { slide = Body, description = "The digestive system: click an organ to read about it." },
			new SceneDirector.Slide { slide = FrontView, description = "Front view of the abdomen." },
			new SceneDirector.Slide { slide = SideView, description = "Side view: drag to turn around the organs." },
		};

		// Runs Awake and Start before any command, and takes frameCount from -1 to 0, so the first
		// printed line shows t 0.00.
		Engine.RunFrame();
	}

	/// <summary>
	/// The parent is set before localPosition because the parent setter rewrites localPosition to
	/// keep the world pose, so the other order would lose the offset.
	/// </summary>
	private GameObject Child(GameObject parent, string name, Vector3 localPosition)
	{
		var child = new GameObject(name);
		child.transform.parent = parent.transform;
		child.transform.localPosition = localPosition;
		return child;
	}

	private GameObject Organ(string name, Vector3 position, Vector3 size)
	{
		GameObject organ = Child(Body, OrganPrefix + name, position);
		organ.AddComponent<Renderer>().size = size;
		return organ;
	}

	/// <summary>A box 2 units in front of the viewer camera, low on the screen, that moves with it.</summary>
	private GameObject Button(string name, float x)
	{
		GameObject button = Child(Viewer, name, new Vector3(x, -0.5f, 2));
		button.AddComponent<Renderer>().size = new Vector3(0.25f, 0.25f, 0.25f);
		return button;
	}

	/// <summary>
	/// The viewer camera's name, taken from the scripts' own string literals, where SceneDirector and
	/// FloatyTextLogic look it up, so that the two never disagree.
	/// </summary>
	private static string ViewerName()
	{
		// Reads the #US heap of the assembly that holds SceneDirector, walks every string literal
		// in order and returns the first that ends with ViewerCamera.
		using var pe = new PEReader(File.OpenRead(typeof(SceneDirector).Assembly.Location));
		MetadataReader metadata = pe.GetMetadataReader();
		for (UserStringHandle h = MetadataTokens.UserStringHandle(1); !h.IsNil; h = metadata.GetNextHandle(h))
			if (metadata.GetUserString(h).EndsWith("ViewerCamera"))
				return metadata.GetUserString(h);
		throw new InvalidOperationException("the scripts name no viewer camera");
	}

	/// <summary>Runs one command (wait N runs N frames, the others one) and returns what the screen shows.</summary>
	public string Do(string command)
	{
		string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		// Every word after the verb must parse as an invariant-culture float or float.Parse throws
		// FormatException; a verb with too few numbers throws IndexOutOfRangeException on n.
		float[] n = words.Skip(1).Select(w => float.Parse(w, CultureInfo.InvariantCulture)).ToArray();
		int frames = 1;
		switch (words.FirstOrDefault())
		{
			case "down":
			// Both just hold the button at a point; Input derives the press edge from the previous
			// frame not holding it, so down after up presses and drag after down only moves.
			case "drag": Input.SetMouse(new Vector3(n[0], n[1], 0), true); break;
			case "up": Input.SetMouse(new Vector3(n[0], n[1], 0), false); break;
			case "scroll": Input.SetScroll(n[0]); break;
			// One or two fingers only; e.g. touch 300 200 340 200 gives fingers at (300, 200) and
			// (340, 200), and any other count falls to the usage error.
			case "touch" when n.Length == 2 || n.Length == 4:
				Input.SetTouches(Enumerable.Range(0, n.Length / 2).Select(i => new Vector2(n[2 * i], n[2 * i + 1])).ToArray());
				break;
			// Truncated toward zero; wait 0 or a negative count runs no frame and only reprints
			// the screen.
			case "wait": frames = (int)n[0]; break;
			default: throw new FormatException(Usage);
		}
		// Input is set once before the frames; the first frame's EndFrame clears scroll and
		// touches, while a held button stays held through all of them.
		for (int i = 0; i < frames; i++)
			Engine.RunFrame();
		return Screen();
	}

	public string Screen()
	{
		Transform cam = Viewer.transform;
		Camera camera = Viewer.camera;
		// The first organ in Body's depth-first order whose _RimOn is exactly 1.
		Renderer rim = Body.transform.GetComponentsInChildren<Renderer>().FirstOrDefault(r => r.material.GetFloat("_RimOn") == 1);
		// Newlines are taken out of the organ description so that each screen stays on one output
		// line.
		return string.Format(CultureInfo.InvariantCulture,
			"t {0:F2} | slide {1} \"{2}\" | pos {3} fwd {4} fov {5:F1} | flying {6} | move volume {7:F3} | next {8}, back {9} | 3DText \"{10}\" | Organ Description \"{11}\" | rim {12}",
			Time.time, Director.GetComponent<SceneDirector>().currentSlideNumber, Description.text, cam.position, cam.forward,
			camera.fieldOfView, Viewer.GetComponent<FlyCam>().isFlying ? "yes" : "no", Viewer.GetComponent<AudioSource>().volume,
			NextButton.activeSelf ? "on" : "off", BackButton.activeSelf ? "on" : "off", Label.text,
			OrganDescription.text.Replace("\n", ""), rim ? rim.name.Substring(OrganPrefix.Length) : "none");
	}

	public static void Main(string[] args)
	{
		var host = new Host(args.Contains("android"));
		Console.WriteLine(host.Screen());
		for (string line; (line = Console.ReadLine()) != null;)
		{
			if (line.Trim().Length == 0)
				continue;
			// Only parse and argument-count errors print the usage; any other exception ends the
			// program.
			try
			{
				Console.WriteLine(host.Do(line));
			}
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
			{
				Console.WriteLine(Usage);
			}
		}
	}
}
