/*
 * Destroys its GameObject _lifeTime seconds after Start, using a coroutine that waits on scaled
 * game time.
 */
using UnityEngine;
using System.Collections;

public class EffectDestroyer : MonoBehaviour 
{
	public float _lifeTime = 0.5f;


	private void Start()
	{
		StartCoroutine(DestroyEffect(_lifeTime));
	}

	private IEnumerator DestroyEffect(float t)
	{
		yield return new WaitForSeconds(t);

		GameObject.Destroy(this.gameObject);
	}
}
