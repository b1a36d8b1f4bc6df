/*
 * Replaces the mesh UVs at start, giving each group of four vertices one cell of a texture cut
 * into thirds across. Only the lower two thirds are used. Reading MeshFilter.mesh gives this
 * object its own mesh instance.
 */
using UnityEngine;

/// <summary>
/// The mesh needs at least 24 vertices, or the index writes throw; any extra vertices keep UV
/// (0,0).
/// </summary>
public class UVMapping : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        // Obtain the original mesh
        Mesh mesh = GetComponent<MeshFilter>().mesh;

        // Create an new array of Vector2 to hold the reset UVs
        Vector2[] uv = new Vector2[mesh.vertices.Length];
        // Vertices 0 to 3 map to the bottom-left cell, with x and y running from 0 to 0.333.
        uv[0] = new Vector2(0, 0);
        uv[1] = new Vector2(0.333f, 0);

        uv[2] = new Vector2(0, 0.333f);
        uv[3] = new Vector2(0.333f, 0.333f);

        uv[4] = new Vector2(0.334f, 0.333f);
        uv[5] = new Vector2(0.666f, 0.333f);

        // The indices are not in order: 8 and 9 complete the bottom-middle cell with 4 and 5, and
        // 6 and 7 share the bottom-right cell with 10 and 11.
        uv[8] = new Vector2(0.334f, 0);
        uv[9] = new Vector2(0.666f, 0);
        uv[6] = new Vector2(1, 0);
        uv[7] = new Vector2(0.667f, 0);

        uv[10] = new Vector2(1, 0.333f);
        uv[11] = new Vector2(0.667f, 0.333f);

        // The second row starts at 0.334, just above the first row's 0.333.
        uv[12] = new Vector2(0, 0.334f);
        uv[13] = new Vector2(0, 0.666f);

        uv[14] = new Vector2(0.333f, 0.666f);
        uv[15] = new Vector2(0.333f, 0.334f);

        uv[16] = new Vector2(0.334f, 0.334f);
        uv[17] = new Vector2(0.334f, 0.666f);

        uv[18] = new Vector2(0.666f, 0.666f);
        uv[19] = new Vector2(0.666f, 0.334f);

        uv[20] = new Vector2(0.667f, 0.334f);
        uv[21] = new Vector2(0.667f, 0.666f);

        uv[22] = new Vector2(1, 0.666f);
        uv[23] = new Vector2(1, 0.334f);

        // Override the mesh’s existing UVs
        mesh.uv = uv;
    }
}
