/*
 * Relays a VertexColorLight's position updates to the VertexColorChangers cached under this
 * object, choosing the simple or point update by the light's type. SetVertexColorLight seeds each
 * changer's lit colour and subscribes to the light's event. RemoveVertexColorLight unsubscribes
 * and resets the colours. BakeStaticLight instead applies one fixed light to the children present
 * at call time.
 */
using UnityEngine;

public class VertexColorLightReceiver : MonoBehaviour
{
    [HideInInspector]
    public Transform transform;
        
    private VertexColorLight _VertexColorLight;
    /// <summary>
    /// Cached once in Awake, so children added later miss event-driven updates.
    /// </summary>
    private VertexColorChanger[] _VertexColorChangers;

    void Awake()
    {
        transform = GetComponent<Transform>();
        _VertexColorChangers = GetComponentsInChildren<VertexColorChanger>();
    }

    void OnLightPositionUpdated(Vector3 pos, float sqrRadius)
    {
        if (_VertexColorLight == null) return;

        // Light types other than Simple and Point update nothing.
        switch (_VertexColorLight.lightType)
        {
            case VertexColorLight.Types.Simple:
                for (int i = 0; i < _VertexColorChangers.Length; i++)
                {
                    _VertexColorChangers[i].UpdateVertexColorsSimple(pos, sqrRadius);
                }
                break;

            case VertexColorLight.Types.Point:
                for (int i = 0; i < _VertexColorChangers.Length; i++)
                {
                    _VertexColorChangers[i].UpdateVertexColorsPoint(pos, sqrRadius);
                }
                break; 
        }
    }

    /// <summary>
    /// Unsubscribes from the current light first. Passing null only does that and keeps the current
    /// colours. RemoveVertexColorLight also resets them.
    /// </summary>
    private void SetVertexColorLight(VertexColorLight light = null)
    {
        if (_VertexColorLight != null)
        {
            _VertexColorLight.OnLightPositionUpdated -= OnLightPositionUpdated;
        }

        if (light != null)
        {
            for (int i = 0; i < _VertexColorChangers.Length; i++)
            {
                // The seed colour is the light colour scaled by intensity, alpha included: (1,
                // 0.5, 0, 1) × 2 gives (2, 1, 0, 2).
                _VertexColorChangers[i].InitLitColors(light.lightColor * light.intensity);
            }

            light.OnLightPositionUpdated += OnLightPositionUpdated;
        }

        _VertexColorLight = light;
    }

    private void RemoveVertexColorLight()
    {
        if (_VertexColorLight != null)
        {
            _VertexColorLight.OnLightPositionUpdated -= OnLightPositionUpdated;
        }

        _VertexColorLight = null;

        // Resetting runs even when no light was set.
        for (int i = 0; i < _VertexColorChangers.Length; i++)
        {
            _VertexColorChangers[i].ResetVertexColors();
        }
    }
    
    public void BakeStaticLight(Vector3 position, float sqrRadius, Color color)
    {

        // A fresh lookup here, unlike the cached array, includes children added after Awake.
        VertexColorChanger[] children = GetComponentsInChildren<VertexColorChanger>();

        for (int i = 0; i < children.Length; i++)
        {
            children[i].BakeVertexColorLight(position, sqrRadius, color);
        }
    }
}
