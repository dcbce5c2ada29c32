/*
 * While an object named Player is inside this trigger, WindForce is added to its rigidbody each
 * physics step; Start looks up that rigidbody by name once.
 */
using UnityEngine;

public class WindTurbine : MonoBehaviour
{
	public Vector3 WindForce = Vector3.zero;
	private bool inWind = false;
	private Rigidbody PlayerRig;

	void Start ()
	{
		PlayerRig = GameObject.Find ("Player").rigidbody;
	}

	void Update ()
	{
	
	}

	void FixedUpdate ()
	{
		if (inWind) {
			BlowMe();
		}
	}

	void BlowMe ()
	{
		PlayerRig.AddForce(WindForce);
	}

	void OnTriggerEnter( Collider col)
	{
		if (col.gameObject.name == "Player") {
			inWind = true;
		}
	}

	void OnTriggerExit( Collider col)
	{
		if (col.gameObject.name == "Player") {
			inWind = false;
		}
	}
}
