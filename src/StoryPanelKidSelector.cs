/*
 * Destroys its GameObject at start unless its kid type matches the session's.
 */
using UnityEngine;

public class StoryPanelKidSelector : MonoBehaviour
{
	public KidType kidType;

	private void Start()
	{
		if (SessionManager.instance.GetKidType() != kidType)
		{
			Destroy(base.gameObject);
		}
	}
}
