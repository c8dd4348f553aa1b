// Stand-in for the FXV shield asset: FXVShieldHit, a shield hit flash that lasts its duration and then removes its object.
using UnityEngine;

namespace FXV
{
	public class FXVShieldHit : MonoBehaviour
	{
		public float hitDuration;
		public float hitTime;

		public void StartHitFX(float duration)
		{
			hitDuration = duration;
			hitTime = 0f;
		}

		private void Update()
		{
			hitTime += Time.deltaTime;
			if (hitTime >= hitDuration)
			{
				Destroy(gameObject);
			}
		}
	}
}
