/*
 * On start, turns this object's renderer material black through its _Color property and logs the
 * material's name and resulting colour.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class ModifyMaterial : MonoBehaviour
{
    private MeshRenderer _mRenderer = null;

    void Start()
    {
        Debug.Log("INIT");
        _mRenderer = GetComponent<MeshRenderer>();
        _mRenderer.material.SetColor("_Color", Color.black);
        Debug.Log(string.Format("{0}:{1}", _mRenderer.material.name, _mRenderer.material.color));
    }

    void Update()
    {
    }
}
