/*
 * Pulses the object's scale uniformly on all three axes, every frame.
 */
using UnityEngine;

public class scaleUpDown : MonoBehaviour
{
	private void Update()
	{
		for (int i = 0; i < 3; i++)
		{
			// Scale falls from 1 to 0.95 and back each time |sin| repeats, every π/7 ≈ 0.45
			// seconds.
			this.scale[i] = -this.amplitude * Mathf.Abs(Mathf.Sin(this.speed * Time.timeSinceLevelLoad)) + 1f;
		}
		base.transform.localScale = this.scale;
	}

	private float amplitude = 0.05f;

	private float speed = 7f;

	private Vector3 scale;
}
