using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A light drawn into vertex colours. Receivers within radius are told to follow it
/// (SetVertexColorLight) and let go when it leaves (RemoveVertexColorLight); while it lights any,
/// each move is announced with the light's position and squared radius.
/// </summary>
public class VertexColorLight : MonoBehaviour
{
    public enum Types { Simple, Point }

    public Types lightType = Types.Point;
    public Color lightColor = Color.white;
    public float intensity = 1f;
    public float radius = 5f;

    public event Action<Vector3, float> OnLightPositionUpdated;

    private List<VertexColorLightReceiver> _litReceivers = new List<VertexColorLightReceiver>();
    private Vector3 _lastPosition;

    void Update()
    {
        float sqrRadius = radius * radius;
        bool changed = transform.position != _lastPosition;
        VertexColorLightReceiver[] receivers = FindObjectsOfType<VertexColorLightReceiver>();
        for (int i = 0; i < receivers.Length; i++)
        {
            bool inRange = (receivers[i].transform.position - transform.position).sqrMagnitude < sqrRadius;
            if (inRange && !_litReceivers.Contains(receivers[i]))
            {
                _litReceivers.Add(receivers[i]);
                receivers[i].SendMessage("SetVertexColorLight", this);
                changed = true;
            }
            else if (!inRange && _litReceivers.Contains(receivers[i]))
            {
                _litReceivers.Remove(receivers[i]);
                receivers[i].SendMessage("RemoveVertexColorLight");
            }
        }

        _lastPosition = transform.position;
        if (changed && OnLightPositionUpdated != null)
        {
            OnLightPositionUpdated(transform.position, sqrRadius);
        }
    }

    void OnDisable()
    {
        for (int i = 0; i < _litReceivers.Count; i++)
        {
            if (_litReceivers[i] != null)
            {
                _litReceivers[i].SendMessage("RemoveVertexColorLight");
            }
        }
        _litReceivers.Clear();
    }
}
