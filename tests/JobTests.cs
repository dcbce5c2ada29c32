// One test a job of JOBS.md through the example's scene, then the rules each job rests on.
using System.Linq;
using UnityEngine;
using Xunit;

public class JobTests
{
	/// <summary>
	/// Only the last line's output is returned; earlier lines still step the same scene.
	/// </summary>
	static string Run (Scene scene, params string[] lines)
	{
		string printed = "";
		foreach (string line in lines) {
			printed = scene.Frame (line);
		}
		return printed;
	}

	[Fact]
	public void StoredSettingsAreApplied ()
	{
		// Each Scene clears PlayerPrefs first, so the second scene sees none of the first one's
		// settings.
		Assert.Equal ("far clip 300, Forward; music muted True, delay 1; active controls: joystick up down left right cameraRight cameraLeft",
			new Scene ("Sound=Off", "Control=Touch", "Camera=Fixed", "ViewDistance=300", "RenderPath=1").Settings ());
		Assert.Equal ("far clip 1000, VertexLit; music muted False, delay 1; active controls: ",
			new Scene ("Sound=On", "Control=Tilt", "Camera=Free", "RenderPath=2").Settings ());
	}

	[Theory]
	[InlineData ("Wood", "mass 6, drag 0.5, speed 3000")]
	[InlineData ("Stone", "mass 30, drag 0.1, speed 5510")]
	[InlineData ("Paper", "mass 0.3, drag 1, speed 200")]
	public void EachBallHasItsMassDragSpeedAndMaterial (string ball, string expected)
	{
		// No arguments: no prefs are stored and the platform is LinuxPlayer.
		Scene scene = new Scene ();
		Assert.EndsWith (ball + ": " + expected, scene.Frame ("ball " + ball));
		PlayerControl c = scene.control;
		// Indexed by the enum value, which assumes BallType lists Wood, Stone and Paper in that
		// order; Same requires the very instance the scene assigned.
		Assert.Same (new [] { c.woodMaterial, c.stoneMaterial, c.paperMaterial } [(int)c.PlayerBallType], scene.player.renderer.material);
	}

	[Fact]
	public void TiltOnAPhonePushesByTheChangeFromNeutral ()
	{
		// The printed velocity comes from one step, taken after the ball is changed to Wood during
		// parsing.
		Assert.Contains ("velocity (0.150, 0.000, -0.150)", new Scene ("Platform=Android").Frame ("ball Wood tilt 0.3 0 0.3 joy 0 1 up"));
	}

	[Theory]
	[InlineData ("Platform=IPhonePlayer", "ball Wood tilt 0.05 0 0.5", "(0.000, 0.000, -0.200)")]
	[InlineData ("Platform=Android", "ball Wood tilt 0 0 -1 calibrate tilt 0 0.3 -1", "(0.000, 0.000, 0.150)")]
	[InlineData ("Control=Tilt", "ball Wood tilt 0.3 0 0 joy 0 1 up", "(0.000, 0.000, 0.200)")]
	public void TiltHasADeadZoneAClampAndAForwardAxisAndRunsOnlyOnPhones (string setting, string line, string velocity)
	{
		// The Control=Tilt case has the default LinuxPlayer platform, so its tilt is not on a
		// phone.
		Assert.Contains ("velocity " + velocity, new Scene (setting).Frame (line));
	}

	[Fact]
	public void TouchButtonsPushScaledByTheJoystick ()
	{
		Assert.Contains ("velocity (0.100, 0.000, 0.000)", new Scene ("Control=Touch").Frame ("ball Wood joy 0.5 0 right"));
	}

	[Fact]
	public void JoystickBeyondNineTenthsSnapsToFull ()
	{
		Assert.Contains ("velocity (0.200, 0.000, -0.200)", new Scene ("Control=Touch").Frame ("ball Wood joy 0.95 -0.95 right down"));
	}

	[Fact]
	public void KeysPushAlongThePivot ()
	{
		// No Control setting is stored here, and W and D are held keys.
		Assert.Contains ("velocity (0.200, 0.000, 0.200)", new Scene ().Frame ("ball Wood W D"));
	}

	[Theory]
	[InlineData ("W", "S", "(0.000, 0.000, -0.200)")]
	[InlineData ("D", "A", "(-0.200, 0.000, 0.000)")]
	[InlineData ("joy 1 1 up", "joy 1 -1 down", "(0.000, 0.000, -0.200)")]
	[InlineData ("joy 1 1 right", "joy -1 1 left", "(-0.200, 0.000, 0.000)")]
	public void APushAgainstTheMotionIsDoubled (string first, string back, string velocity)
	{
		// The second line's velocity builds on the first frame's.
		Assert.Contains ("velocity " + velocity, Run (new Scene ("Control=Touch"), "ball Wood " + first, back));
	}

	[Fact]
	public void FFlipsFlyModeKinematicAndGravityAndWasdMovesAlongTheCamera ()
	{
		Scene scene = new Scene ();
		Rigidbody body = scene.player.rigidbody;
		// F is held on both lines, so only the first toggles, and the second moves the ball by
		// position rather than velocity.
		Assert.Contains ("velocity (0.000, 0.000, 0.000) position (0.500, 0.000, 0.500) fly True", Run (scene, "ball Wood F", "F W D"));
		Assert.True (body.isKinematic && !body.useGravity);
		// The empty line releases F, so F on the next line is a new press that toggles back.
		Assert.Contains ("fly False", Run (scene, "", "F"));
		Assert.True (!body.isKinematic && body.useGravity);
	}

	[Fact]
	public void EndOfGameStopsSteeringAndFlyToggle ()
	{
		// "end" is sent during parsing, before the step, so the next line's W and F have no
		// effect.
		Assert.Contains ("velocity (0.000, 0.000, 0.000) position (0.000, 0.000, 0.000) fly False", Run (new Scene (), "ball Wood end", "W F"));
	}

	[Fact]
	public void BallSoundsFollowSpeedAndDrops ()
	{
		Scene scene = new Scene ();
		Assert.Contains ("rolling 0.00", scene.Frame ("ball Wood ground"));
		Assert.Contains ("rolling 1.00 pitch 0.40", scene.Frame ("W ground"));
		Assert.Contains ("rolling 1.00 pitch 1.00", Run (scene, "W ground", "W ground"));
		Run (scene, "W ground", "W ground", "W ground");
		// "stop" zeroes velocity after the step's Simulate and before Update.
		Assert.EndsWith ("impact 0.12", scene.Frame ("stop ground"));
		Run (scene, Enumerable.Repeat ("W ground", 8).ToArray ());
		Assert.EndsWith ("impact 0.12", scene.Frame ("stop ground"));
	}

	[Fact]
	public void RollingSoundLastsTenFramesOffTheGround ()
	{
		Scene scene = new Scene ();
		// Ground only on the first line, air on the second, then nine empty lines; the next frame
		// is the twelfth.
		Assert.Contains ("rolling 1.00", Run (scene, new [] { "ball Wood W ground", "air" }.Concat (Enumerable.Repeat ("", 9)).ToArray ()));
		Assert.Contains ("rolling 0.00", scene.Frame (""));
	}

	[Fact]
	public void WindBlowsWhileThePlayerIsInside ()
	{
		Scene scene = new Scene ();
		// Trigger events are delivered after Simulate, so a push shows only from the second line's
		// step.
		Assert.Contains ("velocity (0.600, 0.000, 0.000)", Run (scene, "enter Player", ""));
		// Exit also arrives after that frame's Simulate, so the exit frame still gains one push
		// and the empty frame after it none.
		Assert.Contains ("velocity (1.200, 0.000, 0.000)", Run (scene, "exit Player", ""));
	}

	[Fact]
	public void WindIgnoresOtherObjects ()
	{
		// Rock becomes a new object whose own Collider is sent to the wind zone.
		Assert.Contains ("velocity (0.000, 0.000, 0.000)", Run (new Scene (), "enter Rock", ""));
	}
}
