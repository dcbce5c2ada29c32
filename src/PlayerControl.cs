/*
 * Moves a rolling ball by pushing its rigidbody along the camera pivot's horizontal axes, using
 * tilt, on-screen joystick and buttons, or keyboard. Start reads player preferences to pick tilt
 * or touch controls, hide unused controls and set up the camera. Tilt is measured against a
 * baseline stored by SetDeltaAcc. FixedUpdate applies the forces, ChangeBall swaps material, mass,
 * drag and force scale, and Update toggles a fly mode that moves the transform directly.
 */
using UnityEngine;

public class PlayerControl : MonoBehaviour
{
	public Camera cameraTransform;
	public Transform cameraPivot;
	public Material woodMaterial;
	public Material stoneMaterial;
	public Material paperMaterial;
	public enum BallType
	{
		Wood,
		Stone,
		Paper
	}
	public VCAnalogJoystickNgui joy;
	public VCButtonNgui buttonUp;
	public VCButtonNgui buttonDown;
	public VCButtonNgui buttonLeft;
	public VCButtonNgui buttonRight;
	public UIButton cameraRight;
	public UIButton cameraLeft;
	public bool IsFlyMode;
	
	/// <summary>
	/// True when the calibrated z reading lies strictly between -0.5 and 0.5; FixedUpdate then
	/// reads forward tilt from z, otherwise from y.
	/// </summary>
	private bool useZ;
	private bool useAcc;
	public float speed = 5.0f;
	public Vector2 rotationSpeed = new Vector2(50, 25);
	public float maxAcceleration = 1.0f;
	public BallType PlayerBallType;

	private Vector3 deltaAcc = Vector3.zero;
	
	/// <summary>
	/// Any value outside the three cases only updates PlayerBallType. Every AddForce multiplies by
	/// speed and Time.deltaTime, so speed works as a force scale, not a velocity.
	/// </summary>
	public void ChangeBall (BallType type)
	{
		PlayerBallType = type;
		switch (type) {
		case BallType.Wood:
			renderer.material = woodMaterial;
			rigidbody.mass = 6;
			rigidbody.drag = .5f;
			speed = 3000;
			break;
		case BallType.Stone:
			renderer.material = stoneMaterial;
			rigidbody.mass = 30;
			rigidbody.drag = .1f;
			speed = 5510;
			break;
		case BallType.Paper:
			renderer.material = paperMaterial;
			rigidbody.mass = 0.3f;
			rigidbody.drag = 1;
			speed = 200;
			break;
		}
	}

	/// <summary>
	/// Calling this again recalibrates, so the current device pose becomes level.
	/// </summary>
	public void SetDeltaAcc ()
	{
		deltaAcc = Input.acceleration;
		useZ = deltaAcc.z < 0.5f && deltaAcc.z > -0.5f;
	}

	void Start ()
	{
		// Index 2 is used as the music source, so the object needs at least three AudioSource
		// components in this order; PlayerSound relies on the same order.
		if (PlayerPrefs.HasKey ("Sound") && PlayerPrefs.GetString ("Sound") == "Off") {
			AudioSource[] src = GetComponents<AudioSource> ();
			AudioSource music = src [2];
			music.mute = true;
		}
		// A missing Control key reads as an empty string, so tilt is the default.
		useAcc = PlayerPrefs.GetString ("Control") != "Touch";
		bool cameraFixed = PlayerPrefs.GetString ("Camera") == "Fixed";
		if (!cameraFixed) {
			cameraRight.gameObject.active = false;
			cameraLeft.gameObject.active = false;
		}
		if (useAcc) {
			buttonUp.gameObject.active = false;
			buttonDown.gameObject.active = false;
			buttonRight.gameObject.active = false;
			buttonLeft.gameObject.active = false;
			joy.gameObject.active = false;
			SetDeltaAcc();
		}
		if (PlayerPrefs.HasKey ("ViewDistance")) {
			cameraTransform.farClipPlane = PlayerPrefs.GetFloat("ViewDistance");
		}
		// Forward is used only when RenderPath is stored as 1; any other value, or no key, gives
		// VertexLit.
		if (PlayerPrefs.HasKey ("RenderPath") && PlayerPrefs.GetInt("RenderPath") == 1) {
			cameraTransform.renderingPath = RenderingPath.Forward;
		} else {
			cameraTransform.renderingPath = RenderingPath.VertexLit;
		}
	}
	
	void Update ()
	{
		if (Input.GetKeyDown (KeyCode.F)) {
			IsFlyMode = !IsFlyMode;
			// Each flag flips from its current value, so fly mode is kinematic and gravity-free
			// only if the body starts non-kinematic with gravity on.
			rigidbody.isKinematic = !rigidbody.isKinematic;
			rigidbody.useGravity = !rigidbody.useGravity;
		}
	}

	void OnEndGame ()
	{
		// A disabled behaviour gets no more Update or FixedUpdate calls, which stops all input
		// handling.
		enabled = false;
	}

	void FixedUpdate ()
	{
		// Stays false off Android and iPhone even when tilt is selected, so the joystick branch
		// runs there.
		bool tiltControl = false;
		if (useAcc) {
			if (Application.platform == RuntimePlatform.Android ||
				Application.platform == RuntimePlatform.IPhonePlayer) {
				Vector3 acc = new Vector3();
				Vector3 delta = Input.acceleration - deltaAcc;
				// Dead zone: deviations within ±0.1 of the baseline count as zero.
				acc.x = (delta.x > 0.1f || delta.x < -0.1f) ? delta.x : 0; 
				if (useZ) {
					acc.z = (delta.z > 0.1f || delta.z < -0.1f) ? -delta.z : 0; 
				} else {
					acc.z = (delta.y > 0.1f || delta.y < -0.1f) ? delta.y : 0; 
				}
				// Example: with an unrotated pivot, delta.x of 0.5 gives 1.25, which the next
				// check clamps to 1, while 0.3 gives 0.75 and passes unchanged.
				Vector3 forceDirection = cameraPivot.TransformDirection(new Vector3 (acc.x, 0, acc.z)) * 2.5f;
				if (forceDirection.x * forceDirection.x > 1) {
					forceDirection.x = forceDirection.x > 0 ? 1 : -1;
				}
				if (forceDirection.z * forceDirection.z > 1) {
					forceDirection.z = forceDirection.z > 0 ? 1 : -1;
				}
				// At rest velocity.normalized is zero and gap is 1; moving straight against the
				// push gives magnitude 2 and doubles the force. The factor never drops below 1.
				Vector3 gap = rigidbody.velocity.normalized - new Vector3 (forceDirection.x, 0, forceDirection.z).normalized;
				float velocityToSpeed = gap.magnitude > 1 ? gap.magnitude : 1; 
				rigidbody.AddForce (new Vector3 (forceDirection.x, 0, forceDirection.z) * velocityToSpeed * speed * Time.deltaTime);
				tiltControl = true;
			}
		}
		if (!tiltControl) {
			float hAxis = joy.AxisX;
			float vAxis = joy.AxisY;
			// Joystick values beyond ±0.9 snap to full deflection.
			if (vAxis > 0.9f ) {
				vAxis = 1;
			}
			if (vAxis < -0.9f) {
				vAxis = -1;
			}
			if (hAxis > 0.9f) {
				hAxis = 1;
			}
			if (hAxis < -0.9f) {
				hAxis = -1;
			}
			// The push is scaled by the joystick axis, so its sign comes from the axis value, not
			// from which button is held.
			if (buttonUp.Pressed) {
				Vector3 gap = rigidbody.velocity.normalized - new Vector3 (cameraPivot.forward.x, 0, cameraPivot.forward.z).normalized;
				float velocityToSpeed = gap.magnitude > 1 ? gap.magnitude : 1; 
				rigidbody.AddForce(new Vector3 (cameraPivot.forward.x, 0, cameraPivot.forward.z) * velocityToSpeed * vAxis * speed * Time.deltaTime);
			}
			if (buttonLeft.Pressed) {
				Vector3 gap = rigidbody.velocity.normalized + new Vector3 (cameraPivot.right.x, 0, cameraPivot.right.z).normalized;
				float velocityToSpeed = gap.magnitude > 1 ? gap.magnitude : 1; 
				rigidbody.AddForce(new Vector3 (cameraPivot.right.x, 0, cameraPivot.right.z) * velocityToSpeed * speed * hAxis * Time.deltaTime);
			}
			if (buttonRight.Pressed) {
				Vector3 gap = rigidbody.velocity.normalized - new Vector3 (cameraPivot.right.x, 0, cameraPivot.right.z).normalized;
				float velocityToSpeed = gap.magnitude > 1 ? gap.magnitude : 1; 
				rigidbody.AddForce(new Vector3 (cameraPivot.right.x, 0, cameraPivot.right.z) * velocityToSpeed * speed * hAxis * Time.deltaTime);
			}
			if (buttonDown.Pressed) {
				Vector3 gap = rigidbody.velocity.normalized + new Vector3 (cameraPivot.forward.x, 0, cameraPivot.forward.z).normalized;
				float velocityToSpeed = gap.magnitude > 1 ? gap.magnitude : 1; 
				rigidbody.AddForce(new Vector3 (cameraPivot.forward.x, 0, cameraPivot.forward.z)* velocityToSpeed * speed * vAxis * Time.deltaTime);
			}
		}

		// assist keys
		if (IsFlyMode) {
			// In fly mode each held key moves the transform 0.5 units per physics step along the
			// camera's own axes, adding no forces.
			if (Input.GetKey(KeyCode.W)) {
				transform.Translate(0, 0, .5f, cameraTransform.transform);
			}
			if (Input.GetKey(KeyCode.S)) {
				transform.Translate(0, 0, -.5f, cameraTransform.transform);
			}
			if (Input.GetKey(KeyCode.A)) {
				transform.Translate(-.5f, 0, 0, cameraTransform.transform);
			}
			if (Input.GetKey(KeyCode.D)) {
				transform.Translate(.5f, 0, 0, cameraTransform.transform);
			}
		} else {
			// Same heading-based boost as the touch controls; A and S negate the axis so each key
			// pushes one fixed way.
			if (Input.GetKey (KeyCode.W)) {
				Vector3 gap = rigidbody.velocity.normalized - new Vector3 (cameraPivot.forward.x, 0, cameraPivot.forward.z).normalized;
				float velocityToSpeed = gap.magnitude > 1 ? gap.magnitude : 1; 
				rigidbody.AddForce(new Vector3 (cameraPivot.forward.x, 0, cameraPivot.forward.z) * velocityToSpeed * speed * Time.deltaTime);
			}
			if (Input.GetKey (KeyCode.A)) {
				Vector3 gap = rigidbody.velocity.normalized + new Vector3 (cameraPivot.right.x, 0, cameraPivot.right.z).normalized;
				float velocityToSpeed = gap.magnitude > 1 ? gap.magnitude : 1; 
				rigidbody.AddForce(-new Vector3 (cameraPivot.right.x, 0, cameraPivot.right.z) * velocityToSpeed * speed * Time.deltaTime);
			}
			if (Input.GetKey (KeyCode.D)) {
				Vector3 gap = rigidbody.velocity.normalized - new Vector3 (cameraPivot.right.x, 0, cameraPivot.right.z).normalized;
				float velocityToSpeed = gap.magnitude > 1 ? gap.magnitude : 1; 
				rigidbody.AddForce(new Vector3 (cameraPivot.right.x, 0, cameraPivot.right.z) * velocityToSpeed * speed * Time.deltaTime);
			}
			if (Input.GetKey (KeyCode.S)) {
				Vector3 gap = rigidbody.velocity.normalized + new Vector3 (cameraPivot.forward.x, 0, cameraPivot.forward.z).normalized;
				float velocityToSpeed = gap.magnitude > 1 ? gap.magnitude : 1; 
				rigidbody.AddForce(-new Vector3 (cameraPivot.forward.x, 0, cameraPivot.forward.z)* velocityToSpeed * speed * Time.deltaTime);
			}
		}
	}
}
