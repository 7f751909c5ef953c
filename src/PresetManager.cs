using UnityEngine;

// This is a superclass for all of the preset managers, making it easier to
// interact with them in the editor via the GameManagers editor script.
public class PresetManager : MonoBehaviour 
{
    /// <summary>
    /// Flag read by editor tooling for these managers.
    /// </summary>
    public bool isSuperManager = false;
}
