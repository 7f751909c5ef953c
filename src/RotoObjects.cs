/*
 * Four components each find one scene object by a fixed name in Awake and spin it every frame
 * about one of its own axes. Roto turns at 60 degrees per second about Y, and RotoX, RotoY and
 * RotoZ turn at 30 about X, Y and Z. Scaling by Time.deltaTime keeps the speed the same at any
 * frame rate.
 */
using UnityEngine;

[System.Serializable]
public class Roto : MonoBehaviour {
    public Details myDetails;
    Transform roto;

    void Awake()
    {
        // GameObject.Find only finds active objects, so the named object must be active when Awake
        // runs.
        roto = GameObject.Find("Cylinder").transform;
    }
    void Update()
    {
		bool rotate = true;

		if(roto != null  && rotate)
        {
            roto.Rotate(0, 60 * Time.deltaTime, 0);
        }
    }
}

[System.Serializable]
public class RotoX : MonoBehaviour
{
    public Details myDetails;
    Transform roto;

    void Awake()
    {
        roto = GameObject.Find("RotoX-obj").transform;
    }
    void Update()
    {
		bool rotate = true;


		if(roto != null && rotate)
        {
            roto.Rotate(30 * Time.deltaTime, 0, 0);
        }
    }

}

[System.Serializable]
public class RotoY : MonoBehaviour
{
    public Details myDetails;
    Transform roto;

    void Awake()
    {
        roto = GameObject.Find("RotoY-obj").transform;
    }
    void Update()
    {
		bool rotate = true;


		if(roto != null && rotate)
        {
            roto.Rotate(0, 30 * Time.deltaTime, 0);
        }
    }
}

[System.Serializable]
public class RotoZ : MonoBehaviour
{
    public Details myDetails;
    Transform roto;

    void Awake()
    {
        roto = GameObject.Find("RotoZ-obj").transform;
    }
    void Update()
    {
		bool rotate = true;

		if(roto != null && rotate)
        {
            roto.Rotate(0, 0, 30 * Time.deltaTime);
        }
    }
}
