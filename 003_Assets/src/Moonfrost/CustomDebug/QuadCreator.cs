/*
 * Builds a standalone quad GameObject that is width by height, with one corner at its pivot. It
 * gets UVs from 0 to 1 and is tipped 90 degrees on X so it lies flat. It is then yawed by rotangle
 * and drawn with a magenta material from the Custom/AlwaysOnTop shader.
 */
using UnityEngine;


namespace Moonfrost.CustomDebug
{
    public class QuadCreator
    {
        public static GameObject GetQuad(float width, float height, float rotangle)


        {
            GameObject myQuad = new GameObject();

            MeshRenderer m_r = myQuad.AddComponent<MeshRenderer>();


            // This Standard material is replaced at the end of the method by the AlwaysOnTop
            // material.
            m_r.sharedMaterial = new Material(Shader.Find("Standard"));

            MeshFilter m_f = myQuad.AddComponent<MeshFilter>();

            Mesh mesh = new Mesh();

            Vector3[] vertices = new Vector3[4]
            {
                new Vector3(0, 0, 0),
                new Vector3(width, 0, 0),
                new Vector3(0, height, 0),
                new Vector3(width, height, 0)
            };

            mesh.vertices = vertices;

            // The two triangles share the diagonal from vertex 2 (0, height) to vertex 1 (width,
            // 0). Seen from negative Z they wind clockwise, which matches the normals that face
            // -Vector3.forward.
            int[] tris = new int[6]
            {
                0, 2, 1,
                2, 3, 1
            };

            mesh.triangles = tris;

            Vector3[] normals = new Vector3[4]
            {
                -Vector3.forward,
                -Vector3.forward,
                -Vector3.forward,
                -Vector3.forward
            };

            mesh.normals = normals;

            Vector2[] uv = new Vector2[4]
            {
                new Vector2(0, 0),
                new Vector2(1, 0),
                new Vector2(0, 1),
                new Vector2(1, 1)
            };

            mesh.uv = uv;

            m_f.mesh = mesh;

            // The X rotation of 90 turns the XY-plane quad into the XZ plane. rotangle is then a
            // yaw in degrees around Y.
            myQuad.transform.localEulerAngles = new Vector3(90, rotangle, 0);

            Material mat_n = new Material(Shader.Find("Custom/AlwaysOnTop"));
            mat_n.color = Color.magenta;
            m_r.material = mat_n;



            return myQuad;
        }
    }
}
