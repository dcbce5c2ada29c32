// A plain stand-in for the on-screen controls of two asset-store packages, NGUI (UIButton) and the
// Virtual Controls Suite (VCAnalogJoystickNgui, VCButtonNgui): not the packages. The axes and
// Pressed are what a person's touch sets, so the engine's part sets them; nothing is drawn.
using UnityEngine;

public class VCAnalogJoystickNgui : MonoBehaviour
{
	public float AxisX;
	public float AxisY;
}

public class VCButtonNgui : MonoBehaviour
{
	public bool Pressed;
}

public class UIButton : MonoBehaviour
{
}
