using System.Collections;
using UnityEngine;

/// <summary>
/// Announces a treasure the kid has just collected: the notification shows for a few seconds.
/// </summary>
public class TreasureNotification : MonoBehaviour
{
	public GameObject notification;
	public float showDuration = 3f;

	void Awake()
	{
		notification.SetActive(false);
	}

	public void ShowNotification()
	{
		StopAllCoroutines();
		StartCoroutine(ShowRoutine());
	}

	IEnumerator ShowRoutine()
	{
		notification.SetActive(true);
		yield return new WaitForSeconds(showDuration);
		notification.SetActive(false);
	}
}
