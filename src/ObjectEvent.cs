using System;
using UnityEngine.Events;

/// <summary>
/// Inspector-wired event of the puzzle objects.
/// </summary>
[Serializable]
public class ObjectEvent : UnityEvent
{
}
