/*
 * One boss attack piece. Prepare raises OnPrepare with the speed and, after the given delay,
 * OnActivate. Deactivate raises OnDeactivate at once, and an activation still pending from
 * Preparing fires later regardless.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class SphereBossAttack : MonoBehaviour
{
	public UnityEvent<float> OnPrepare;
	public UnityEvent OnActivate;
	public UnityEvent OnDeactivate;
	
	public void Prepare(float time, float speed)
	{
		OnPrepare?.Invoke(speed);
		StartCoroutine(Preparing(time));
	}

	public void Activate()
	{
		OnActivate?.Invoke();
	}

	public void Deactivate()
	{
		OnDeactivate?.Invoke();
	}

	private IEnumerator Preparing(float time)
	{
		yield return new WaitForSeconds(time);
		Activate();
	}
}
