/*
 * Builds a quad that fills the camera's view near the far clip plane and rebuilds its vertices in
 * every LateUpdate, so the assigned material covers the background wherever the camera moves.
 * Nothing is drawn until SetMaterial creates the mesh and makes sure a MeshFilter and MeshRenderer
 * exist.
 */
using UnityEngine;

public class BackgroundMesh : MonoBehaviour {
    public Camera _camera;
    public Material material;
    /// <summary>
    /// Static, so every instance shares and overwrites the same four-corner buffer each frame.
    /// </summary>
    static Vector3[] _frustumPoints = new Vector3[4];

    // design
    private Vector3[] Vertex;
    /// <summary>
    /// UVs pair with Vertex by index, in the order top-right, top-left, bottom-right, bottom-left.
    /// </summary>
    Vector2[] UV_MaterialDisplay = new Vector2[] { new Vector2(0, 0),
                                               new Vector2(1, 0),
                                               new Vector2(0, 1),
                                               new Vector2(1, 1) };

    int[] Triangles = new int[6];

    public float duration = 2f;
    //end

    Mesh mesh;
    Renderer render;

    void Start()
    {
        if (_camera == null)
        {
            _camera = Camera.main.GetComponent<Camera>();
        }        
    }

    void LateUpdate()
    {
        if (_camera != null && mesh != null)
        {
            // Viewport corners in the order bottom-left, bottom-right, top-right, top-left, placed
            // 100 units in front of the far clip plane so the quad sits behind scene content
            // without being clipped.
            _frustumPoints[0] = _camera.ViewportToWorldPoint(new Vector3(0, 0, _camera.farClipPlane-100));
            _frustumPoints[1] = _camera.ViewportToWorldPoint(new Vector3(1, 0, _camera.farClipPlane - 100));
            _frustumPoints[2] = _camera.ViewportToWorldPoint(new Vector3(1, 1, _camera.farClipPlane - 100));
            _frustumPoints[3] = _camera.ViewportToWorldPoint(new Vector3(0, 1, _camera.farClipPlane - 100));

            // Reorders the corners to top-right, top-left, bottom-right, bottom-left to match the
            // UV and triangle indices.
            Vertex = new Vector3[]{_frustumPoints[2],
                                   _frustumPoints[3],
                                   _frustumPoints[1],
                                   _frustumPoints[0] };

            // The triangles (0,3,1) and (0,2,3) split the quad along the diagonal from top-right
            // to bottom-left.
            Triangles[0] = 0;
            Triangles[1] = 3;
            Triangles[2] = 1;

            Triangles[3] = 0;
            Triangles[4] = 2;
            Triangles[5] = 3;

            mesh.vertices = Vertex;
            mesh.triangles = Triangles;
            mesh.uv = UV_MaterialDisplay;
            mesh.RecalculateBounds();
        }
    }

    /// <summary>
    /// Each call creates a new mesh, and LateUpdate starts drawing only after this has run. The
    /// parameter shadows the material field.
    /// </summary>
    public void SetMaterial(Material material)
    {
        mesh = new Mesh();
        mesh.name = "MyOwnObject";

        transform.GetComponent<MeshFilter>();
        if (!transform.GetComponent<MeshFilter>() || !transform.GetComponent<MeshRenderer>())
        {
            transform.gameObject.AddComponent<MeshFilter>();
            transform.gameObject.AddComponent<MeshRenderer>();
        }
        transform.GetComponent<MeshFilter>().mesh = mesh;
        render = transform.gameObject.GetComponent<Renderer>();
        render.material = material;
    }    
}
