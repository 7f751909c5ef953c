using UnityEngine;

/// <summary>
/// Lights the vertex colours of this object's mesh from a VertexColorLight. The mesh's own colours
/// (white when it has none) are the unlit base; baked lights are added into that base.
/// </summary>
public class VertexColorChanger : MonoBehaviour
{
    private Mesh _mesh;
    private Vector3[] _vertices;
    private Color[] _baseColors;
    private Color[] _colors;
    private Color _litColor = Color.white;

    void Awake()
    {
        _mesh = GetComponent<MeshFilter>().mesh;
        _vertices = _mesh.vertices;
        _baseColors = _mesh.colors;
        if (_baseColors == null || _baseColors.Length != _vertices.Length)
        {
            _baseColors = new Color[_vertices.Length];
            for (int i = 0; i < _baseColors.Length; i++)
            {
                _baseColors[i] = Color.white;
            }
        }
        _colors = (Color[])_baseColors.Clone();
    }

    public void InitLitColors(Color litColor)
    {
        _litColor = litColor;
    }

    /// <summary>
    /// Vertices inside the light's radius take the lit colour; the rest keep their base colour.
    /// </summary>
    public void UpdateVertexColorsSimple(Vector3 lightPosition, float sqrRadius)
    {
        for (int i = 0; i < _vertices.Length; i++)
        {
            float sqrDist = (transform.TransformPoint(_vertices[i]) - lightPosition).sqrMagnitude;
            _colors[i] = sqrDist < sqrRadius ? _litColor : _baseColors[i];
        }
        _mesh.colors = _colors;
    }

    /// <summary>
    /// Vertices blend from the lit colour at the light to their base colour at its radius.
    /// </summary>
    public void UpdateVertexColorsPoint(Vector3 lightPosition, float sqrRadius)
    {
        for (int i = 0; i < _vertices.Length; i++)
        {
            _colors[i] = Color.Lerp(_baseColors[i], _litColor, Falloff(_vertices[i], lightPosition, sqrRadius));
        }
        _mesh.colors = _colors;
    }

    public void ResetVertexColors()
    {
        _baseColors.CopyTo(_colors, 0);
        _mesh.colors = _colors;
    }

    public void BakeVertexColorLight(Vector3 lightPosition, float sqrRadius, Color color)
    {
        for (int i = 0; i < _vertices.Length; i++)
        {
            _baseColors[i] += color * Falloff(_vertices[i], lightPosition, sqrRadius);
        }
        ResetVertexColors();
    }

    float Falloff(Vector3 vertex, Vector3 lightPosition, float sqrRadius)
    {
        float sqrDist = (transform.TransformPoint(vertex) - lightPosition).sqrMagnitude;
        return Mathf.Clamp01(1f - sqrDist / sqrRadius);
    }
}
