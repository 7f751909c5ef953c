using UnityEngine;

/// <summary>
/// Search regions reference points the NPC can search for and indicate the time
/// the NPC spends searching for them.
/// </summary>
public class SearchRegion : MonoBehaviour 
{
    public static SearchRegion instance;

    PointOfInterest[] _PointsOfInterest;

	public float timeToFindObject = 120;
	
	void Awake ()
	{
        // The last region to run Awake becomes the instance.
        instance = this;
		_PointsOfInterest = GetComponentsInChildren<PointOfInterest>();
	}
	
    /// <summary>
    /// Grabs a non-key POI and returns it.
    /// </summary>
    /// <returns></returns>
    public PointOfInterest GetRandomPointOfInterest ()
    {
        // At least one point of interest must exist below this object or the indexing throws.
        PointOfInterest result = _PointsOfInterest[0];

        // Just set it to the key thingy until it's not, or we try 10 times and it just is.
        for (int i = 0; i < 10; i++)
        {
            // At most 10 random tries; if every try lands on a key point, a key point is returned.
            result = _PointsOfInterest[Random.Range(0, _PointsOfInterest.Length)];
            if (!result.keyPoint)
            {
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Grabs the Key POI and returns it.
    /// </summary>
    /// <returns></returns>
    public PointOfInterest GetKeyPointOfInterest ()
    {
        for (int i = 0; i < _PointsOfInterest.Length; i++)
        {
            if (_PointsOfInterest[i].keyPoint)
            {
                return _PointsOfInterest[i];
            }
        }

        // With no key point at all, the first point is returned in its place.
        return _PointsOfInterest[0];
    }
}
