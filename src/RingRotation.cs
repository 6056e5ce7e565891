using UnityEngine;

/// <summary>
/// Spins about Y at 10 degrees per second, independent of frame rate.
/// </summary>
public class RingRotation : MonoBehaviour
{

	// Update is called once per frame
	void Update ()
	{
		transform.Rotate (new Vector3 (0, 10 * Time.deltaTime, 0));
	}
}
