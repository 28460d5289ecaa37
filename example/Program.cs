// Host program: does the engine's part. It builds the three scenes in code, as their scene files
// would hold them, runs frames for commands read from standard input and prints the screen as text.
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
	const string Usage = "commands: wait N | click X Y | right X Y N | touch X Y N | button   (X, Y: screen pixels, 0,0 bottom left)";

	/// <summary>
	/// Starts on the title screen and prints it, then runs each line of standard input as one
	/// command and prints the resulting screen, until input ends.
	/// </summary>
	public static void Main()
	{
		Start();
		Console.WriteLine(Show());
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			Console.WriteLine(Run(line));
		}
	}

	/// Registers the scenes and loads the title.
	public static void Start()
	{
		// Each scene is registered as a builder method; Engine.Load runs the builder, and every
		// GameObject made inside it joins the newly loaded scene.
		Engine.Scenes["Title"] = Title;
		Engine.Scenes["Game"] = Game;
		Engine.Scenes["Result"] = Result;
		Engine.Load("Title");
	}

	/// Runs the frames of one command and returns the screen, or the usage line for a bad command.
	public static string Run(string line)
	{
		// Every word after the first must be a non-negative integer, and word i goes into n[i], so
		// n[0] stays unused; for "right 10 20 5", n is [0, 10, 20, 5].
		var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		var n = new int[4];
		for (int i = 1; i < words.Length; i++)
		{
			// More than three numbers, a non-number or a negative value returns the usage line
			// before any frame runs.
			if (i > 3 || !int.TryParse(words[i], out n[i]) || n[i] < 0)
			{
				return Usage;
			}
		}
		// The key joins the command with its word count, so a wrong number of arguments falls to
		// default: "wait" alone gives "wait 1", and an empty line gives " 0".
		switch (words.FirstOrDefault() + " " + words.Length)
		{
			case "wait 2":
				Frames(n[1], 0);
				break;
			case "click 3":
				Input.mousePosition = new Vector3(n[1], n[2], 0);
				// A click holds button 0 for a single frame, and pressed marks it as going down in
				// that frame.
				Input.pressed = Input.held[0] = true;
				Frames(1, 0);
				break;
			case "right 4":
				Input.mousePosition = new Vector3(n[1], n[2], 0);
				// The right button stays held for all N frames, unlike a click.
				Input.held[1] = true;
				Frames(n[3], 0);
				break;
			case "touch 4":
				Input.mousePosition = new Vector3(n[1], n[2], 0);
				// A touch sets one touch for N frames and holds no mouse button.
				Frames(n[3], 1);
				break;
			case "button 1":
				// Find skips inactive objects and those outside the current scene, so this works
				// only while the title scene is loaded.
				var title = GameObject.Find("TitleManager");
				if (!title)
				{
					return "no button on this screen";
				}
				// The button's click calls SceneChange, as its OnClick list would.
				title.GetComponent<TitleManager>().SceneChange();
				Frames(1, 0);
				break;
			default:
				return Usage;
		}
		return Show();
	}

	/// <summary>
	/// Clears pressed after each step, so a press lasts exactly one frame; held buttons and touches
	/// are released only after the last step, so the next command starts with no input, even when
	/// count is 0.
	/// </summary>
	static void Frames(int count, int touches)
	{
		Input.touchCount = touches;
		for (int i = 0; i < count; i++)
		{
			Engine.Step();
			Input.pressed = false;
		}
		Input.held[0] = Input.held[1] = false;
		Input.touchCount = 0;
	}

	/// The screen as text: scene and frame, then each active object with its tag, its screen
	/// position, its text and its active children, then the sounds played since the last command.
	public static string Show()
	{
		var screen = new StringBuilder($"== {Engine.Scene}, frame {Engine.Frame} ==\n");
		// Only root objects get their own line; active children follow their parent as " +name".
		// The lookup relies on each scene building a camera tagged MainCamera.
		foreach (var o in Engine.Objects.Where(o => o.activeInHierarchy && o.transform.parent == null))
		{
			var at = Camera.main.WorldToScreenPoint(o.transform.position);
			screen.Append($"{o.name} [{o.tag}] {at.x:0},{at.y:0}");
			var text = o.GetComponent<Text>();
			screen.Append(text == null ? "" : $" \"{text.text}\"");
			foreach (Transform child in o.transform)
			{
				screen.Append(child.gameObject.activeSelf ? " +" + child.gameObject.name : "");
			}
			screen.Append('\n');
		}
		screen.Append(Engine.Sounds.Count > 0 ? "sounds: " + string.Join(", ", Engine.Sounds) + "\n" : "");
		// Clearing here makes each screen list only the sounds played since the previous one.
		Engine.Sounds.Clear();
		return screen.ToString();
	}

	static GameObject Make(string name, string tag = "Untagged", bool active = true)
	{
		// The GameObject constructor adds the object to Engine.Objects.
		var made = new GameObject(name) { tag = tag };
		made.SetActive(active);
		return made;
	}

	static void MainCamera()
	{
		Make("Main Camera", "MainCamera").AddComponent<Camera>();
	}

	static Text Label(string name) => Make(name).AddComponent<Text>();

	/// <summary>
	/// Returns the parent, not the child, so nested calls add siblings:
	/// Child(Child(Make("AbNormal"), "Effect"), "AbNormalSprite") puts both Effect and
	/// AbNormalSprite directly under AbNormal.
	/// </summary>
	static GameObject Child(GameObject parent, string name)
	{
		Make(name).transform.parent = parent.transform;
		return parent;
	}

	static void Title()
	{
		MainCamera();
		var title = Make("TitleManager").AddComponent<TitleManager>();
		title.button = Make("ButtonSE").AddComponent<AudioSource>();
		title.Synopsis = Make("Synopsis", active: false);
	}

	static void Game()
	{
		MainCamera();
		var ui = Make("UI").AddComponent<UIScript>();
		ui.time = Label("TimeText");
		ui.normal = Label("NormalText");
		ui.abnormal = Label("AbNormalText");
		ui.jizo = Label("JizoText");
		ui.Player1 = Make("Player1");
		ui.Player2 = Make("Player2");
		ui.Player3 = Make("Player3");
		ui.TimeLimit = 60;
		var ring = Make("AreaRing", active: false);
		var gm = Make("GameManager").AddComponent<GameManager>();
		gm.areaRing = ring;
		gm.uis = ui;
		gm.NormalMax = 10;
		gm.AbNormalMax = 3;
		gm.attractArea = 2;

		// Engine.Prefab takes the template and its children out of the scene, so it never gets
		// Start or Update and is never shown. Components added after this call still reach every
		// copy made later.
		var jizo = Engine.Prefab(Make("Jizo", "Jizo"));
		jizo.AddComponent<CircleCollider2D>();

		// The strange-one prefab is built before the citizen prefab, so the citizen's abnormal
		// field can point to it.
		gm.abnormal = Engine.Prefab(Child(Child(Make("AbNormal", "AbNormal"), "Effect"), "AbNormalSprite"));
		gm.abnormal.AddComponent<Rigidbody2D>();
		gm.abnormal.AddComponent<CircleCollider2D>();
		var ab = gm.abnormal.AddComponent<AbNormalController>();
		ab.speed = 1;
		ab.lifetime = 10;
		ab.jizo = jizo;

		gm.normal = Engine.Prefab(Child(Make("Normal", "Normal"), "NormalSprite"));
		gm.normal.AddComponent<Rigidbody2D>();
		gm.normal.AddComponent<CircleCollider2D>();
		gm.normal.AddComponent<NormalController>().abnormal = gm.abnormal;

		gm.effect = Engine.Prefab(Make("Effect"));
		gm.effect.AddComponent<Effect>();
	}

	static void Result()
	{
		MainCamera();
		var result = Make("ResultManager").AddComponent<ResultManager>();
		result.perfectClear = Make("PerfectClear", active: false);
		result.clear = Make("Clear", active: false);
		result.badend = Make("BadEnd", active: false);
		result.normalEnd = Make("NormalEndSE").AddComponent<AudioSource>();
		result.badEnd = Make("BadEndSE").AddComponent<AudioSource>();
	}
}
