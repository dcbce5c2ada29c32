// The engine's part: builds the Player's scene in code, starts the scripts with the settings given
// as Name=Value arguments, then runs one frame a line of standard input (see README.md).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

// Builds a scene around a Player ball with a camera, on-screen controls and a wind zone, prints
// the settings its scripts applied, then turns each line of standard input into one frame and
// prints that frame's result. The Scene constructor resets the engine's static state, stores the
// arguments, wires every reference and only then starts the scripts. Frame reads a line into held
// keys, pressed buttons, immediate calls and deferred physics events, then steps the engine once.
Scene scene = new Scene (args);
Console.WriteLine (scene.Settings ());
string line;
while ((line = Console.ReadLine ()) != null) {
	try {
		Console.WriteLine (scene.Frame (line));
	} catch (Exception e) {
		// Script methods are invoked by reflection, which wraps their exceptions, so the inner
		// message is shown; parse errors have no inner exception and print their own.
		Console.WriteLine ("not understood: " + (e.InnerException ?? e).Message);
	}
}

public class Scene
{
	public readonly GameObject player;
	public readonly PlayerControl control;
	readonly AudioSource rolling, impact, music;
	readonly Dictionary<string, VCButtonNgui> buttons;
	readonly Component[] controls;
	readonly GameObject wind;
	int frame;

	public Scene (params string[] args)
	{
		// These statics outlive a Scene, and tests build many, so old objects and prefs would
		// otherwise still get Start and Update.
		Engine.objects.Clear ();
		PlayerPrefs.DeleteAll ();
		Application.platform = RuntimePlatform.LinuxPlayer;
		Input.acceleration = Vector3.zero;
		Input.SetKeys (new KeyCode[0]);
		// Simulate uses this step: a force of 30 on mass 1 adds 30 × 0.02 = 0.6 to velocity.
		Time.deltaTime = 0.02f;
		// Split with a count of 2 keeps any later '=' in the value; an argument with no '=' throws
		// at pair[1].
		foreach (string[] pair in args.Select (a => a.Split ('=', 2))) {
			if (pair [0] == "Platform") {
				Application.platform = Enum.Parse<RuntimePlatform> (pair [1]);
			} else {
				PlayerPrefs.SetString (pair [0], pair [1]);
			}
		}
		// GetComponents returns components in the order they were added, so anything choosing
		// among the three AudioSources by index depends on this order.
		player = new GameObject ("Player");
		player.AddComponent<Rigidbody> ();
		player.AddComponent<Renderer> ();
		player.AddComponent<Collider> ();
		rolling = player.AddComponent<AudioSource> ();
		impact = player.AddComponent<AudioSource> ();
		music = player.AddComponent<AudioSource> ();
		// Engine calls scripts in component order, so PlayerControl runs before PlayerSound in
		// each pass.
		control = player.AddComponent<PlayerControl> ();
		player.AddComponent<PlayerSound> ();
		control.cameraTransform = Make<Camera> ("Camera");
		control.cameraPivot = Make<Transform> ("CameraPivot");
		control.woodMaterial = new Material ();
		control.stoneMaterial = new Material ();
		control.paperMaterial = new Material ();
		control.joy = Make<VCAnalogJoystickNgui> ("joystick");
		buttons = new [] { "up", "down", "left", "right" }.ToDictionary (n => n, Make<VCButtonNgui>);
		control.buttonUp = buttons ["up"];
		control.buttonDown = buttons ["down"];
		control.buttonLeft = buttons ["left"];
		control.buttonRight = buttons ["right"];
		control.cameraRight = Make<UIButton> ("cameraRight");
		control.cameraLeft = Make<UIButton> ("cameraLeft");
		// Settings lists the active ones in this order.
		controls = new Component[] { control.joy, control.buttonUp, control.buttonDown, control.buttonLeft,
			control.buttonRight, control.cameraRight, control.cameraLeft };
		wind = new GameObject ("WindZone");
		wind.AddComponent<WindTurbine> ().WindForce = new Vector3 (30, 0, 0);
		// Must come last: the scripts' Start reads the prefs and the references set above.
		Engine.Start ();
	}

	static T Make<T> (string name) where T : Component, new()
	{
		GameObject o = new GameObject (name);
		// The new object holds only its Transform, so Make<Transform> returns that one instead of
		// adding a second.
		return o.GetComponents<T> ().FirstOrDefault () ?? o.AddComponent<T> ();
	}

	public string Settings ()
	{
		Camera camera = control.cameraTransform;
		string active = string.Join (" ", controls.Where (c => c.gameObject.active).Select (c => c.gameObject.name));
		return string.Create (CultureInfo.InvariantCulture, $"far clip {camera.farClipPlane}, {camera.renderingPath}; music muted {music.mute}, delay {music.delay}; active controls: {active}");
	}

	// One line a frame: keys and buttons held, and what happens in it; returns what it printed.
	public string Frame (string line)
	{
		List<KeyCode> keys = new List<KeyCode> ();
		Action physics = () => { };
		string ball = "";
		string[] words = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
		// Buttons are held only on lines that name them, but joystick axes and tilt keep their
		// values until changed.
		foreach (VCButtonNgui button in buttons.Values) {
			button.Pressed = false;
		}
		// Argument words are consumed with ++i; a missing or bad one throws before the step,
		// leaving earlier words' effects in place and the frame count unchanged.
		for (int i = 0; i < words.Length; i++) {
			switch (words [i]) {
			case "tilt":
				Input.acceleration = new Vector3 (Number (words [++i]), Number (words [++i]), Number (words [++i]));
				break;
			case "calibrate":
				// Runs at once in word order, so a tilt before it becomes the neutral and a tilt
				// after it is measured from that.
				control.SetDeltaAcc ();
				break;
			case "joy":
				control.joy.AxisX = Number (words [++i]);
				control.joy.AxisY = Number (words [++i]);
				break;
			case "ball":
				control.ChangeBall (Enum.Parse<PlayerControl.BallType> (words [++i]));
				// Read right after ChangeBall, before this frame's step.
				ball = string.Create (CultureInfo.InvariantCulture, $"; {control.PlayerBallType}: mass {player.rigidbody.mass}, drag {player.rigidbody.drag}, speed {control.speed}");
				break;
			case "ground":
				// Deferred: Step runs these after FixedUpdate and Simulate and before Update.
				physics += () => player.SendMessage ("OnCollisionStay", new Collision ());
				break;
			case "air":
				physics += () => player.SendMessage ("OnCollisionExit", new Collision ());
				break;
			case "stop":
				physics += () => player.rigidbody.velocity = Vector3.zero;
				break;
			case "enter":
			case "exit":
				string message = words [i] == "enter" ? "OnTriggerEnter" : "OnTriggerExit";
				string name = words [++i];
				// Any other name gets a new object with a fresh Collider, which then stays in the
				// scene.
				Collider other = name == player.name ? player.GetComponents<Collider> () [0] : Make<Collider> (name);
				physics += () => wind.SendMessage (message, other);
				break;
			case "end":
				player.SendMessage ("OnEndGame");
				break;
			default:
				if (buttons.ContainsKey (words [i])) {
					buttons [words [i]].Pressed = true;
				} else {
					// Case-insensitive, so "w" is W; any other word throws and the line is not
					// understood.
					keys.Add (Enum.Parse<KeyCode> (words [i], true));
				}
				break;
			}
		}
		// The previous line's keys become the earlier set, so a key held on two lines counts as
		// pressed only on the first.
		Input.SetKeys (keys);
		Engine.Step (physics);
		// The impact source is never stopped, so once it has played every later line reports its
		// volume.
		return string.Create (CultureInfo.InvariantCulture, $"{++frame}: velocity {player.rigidbody.velocity} position {player.transform.position} fly {control.IsFlyMode} rolling {rolling.volume:F2} pitch {rolling.pitch:F2}")
			+ (impact.isPlaying ? string.Create (CultureInfo.InvariantCulture, $" impact {impact.volume:F2}") : "") + ball;
	}

	static float Number (string word)
	{
		// Invariant culture: "0.3" parses on any machine, and "0,3" throws.
		return float.Parse (word, CultureInfo.InvariantCulture);
	}
}
