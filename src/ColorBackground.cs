/*
 * Passes its material to the first BackgroundMesh in the scene at start, and does nothing if
 * either of them is missing.
 */
using UnityEngine;

public class ColorBackground : MonoBehaviour
{

    public Material material;

    void Start()
    {
        _SetColor(material);
    }

    void _SetColor(Material material)
    {
        BackgroundMesh _mesh = FindObjectOfType<BackgroundMesh>();

        if (_mesh != null && material != null)
        {
            _mesh.SetMaterial(material);
        }
    }
}
