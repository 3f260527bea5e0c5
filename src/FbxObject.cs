/*
 * Builds the playable scene for one level from its prefab and keeps handles to the parts it finds.
 * CreateFbxObject places a new root under the given parent and instantiates the level file beneath
 * it. It then looks up children by name: box walls become hidden triggers, the path gets a
 * bouncing collider and a theme-colored material, and the ball gets physics, a SphereControl and a
 * trail line. The path material and trail mesh are shared statics created on first use, and
 * DestroySelf removes the root together with everything built here.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FbxObject
{
    public Transform root;
    public Transform fbx;
    public GameObject pan;
    public GameObject pan2;
    public Transform path;
    public Transform mod;

    public SphereControl ball;

    public List<SphereControl> helpBalls = new List<SphereControl>();

    /// <summary>
    /// Shared by every path. Each GetPathMaterial call recolors its 1x1 texture, which changes
    /// every path already using it.
    /// </summary>
    static Material pathMat;
    static Mesh lineMesh;


    static Material GetPathMaterial(Color color)
    {
        // Loaded once and given its own 1x1 texture, so the whole path shows one solid color.
        if(pathMat == null)
        {
            pathMat = Reses.Load("Level/Materials/_path_tx");
            pathMat.mainTexture = new Texture2D(1,1);
        }
        Texture2D texture2D = (pathMat.mainTexture as Texture2D);
        // The loops cover only pixel (0, 0), the texture's single texel; Apply then uploads the
        // change.
        for(int x = 0; x < 1; ++x)
        {
            for(int y = 0; y< 1; ++y)
            {
                texture2D.SetPixel(x,y,color);
            }
        }
        texture2D.Apply();
        return pathMat;
    }

    static Mesh GetLineMesh()
    {
        if(lineMesh == null)
        {
            // A disc of radius 0.5 with 15 segments, built once and shared by every trail line.
            lineMesh = CreateMesh(0.5f,15);
        }
        return lineMesh;
    }

    public static FbxObject CreateFbxObject(Level level,Transform parent)
    {
        FbxObject fbxObj = new FbxObject();
        PhysicMaterial matBounce = R.Bounce;

        //root
        GameObject fbxRoot = new GameObject("GameRoot");
        fbxRoot.transform.SetParent(parent, false);
        fbxRoot.transform.localRotation = Quaternion.identity;
        fbxRoot.transform.localScale = Vector3.one;

        //instantiate fbx
        GameObject fbx = UnityEngine.Object.Instantiate(Resources.Load("Level/" + level.File)) as GameObject;
        fbx.transform.SetParent(fbxRoot.transform, false);
        fbx.transform.localRotation = Quaternion.identity;
        fbx.transform.localScale = Vector3.one;
        fbx.AddComponent<TouchControl>();
        // An angle of 0 keeps the prefab's own rotation; any other value replaces it with a turn
        // about the y axis.
        if (!level.Angle.Equals(0.0f))
        {
            fbx.transform.localEulerAngles = new Vector3(0.0f, level.Angle, 0.0f);
        }

        //add collider to cube
        Transform cube = fbx.transform.Find("box");
        // Every child of box becomes an invisible trigger, and the box itself is later handed to
        // the ball as its Cube.
        foreach(Transform cubeWallTf in cube.transform)
        {
            cubeWallTf.gameObject.AddComponent<BoxCollider>().isTrigger = true;
            cubeWallTf.GetComponent<MeshRenderer>().enabled = false;
        }

        //add collider to pan
        Transform pan = fbx.transform.Find("yuanpan");
        if (pan != null)
        {
            pan.gameObject.AddComponent<MeshCollider>();
        }

        //add to path
        Transform path = fbx.transform.Find("path");
        if (path != null)
        {
            Collider collider = path.gameObject.AddComponent<BoxCollider>();
            collider.material = matBounce;

            path.GetComponent<Renderer>().material = GetPathMaterial(level.Theme.PathColor);

            if (pan != null)
            {
                // Parenting the path under the pan makes it follow the pan's transform.
                path.transform.parent = pan;
            }
        }

        //add to ball
        Transform ballTf = fbx.transform.Find("ball");
        SphereControl ball = null;
        if (ballTf != null)
        {
            ball = ballTf.gameObject.AddComponent<SphereControl>();
            ball.Cube = cube.gameObject;
            ball.brushScale = level.BrushWidth;
            // A zero Position keeps the prefab placement. Otherwise only x and z change, and the
            // prefab's height stays.
            if (!level.Position.Equals(Vector3.zero))
            {
                ballTf.localPosition = new Vector3(level.Position.x, ballTf.localPosition.y, level.Position.z);
            }
            SphereCollider sphereCollider = ballTf.gameObject.AddComponent<SphereCollider>();
            sphereCollider.material = matBounce;
            var rigidbody = ballTf.gameObject.AddComponent<Rigidbody>();
            // Mass and drag come from GameControl's shared sphere settings, and the body starts
            // with all movement frozen.
            rigidbody.mass = GameControl.Instance.sphereParams.Rigidbody.mass;
            rigidbody.drag = GameControl.Instance.sphereParams.Rigidbody.drag;
            rigidbody.angularDrag = GameControl.Instance.sphereParams.Rigidbody.angularDrag;
            rigidbody.constraints = RigidbodyConstraints.FreezeAll;
            ball.Rigid = rigidbody;

            //create trail line
            Transform lineObj = Reses.Instantiate("UI/Prefabs/DrawLine");
            // The trail disc has radius 0.5, so this ratio sizes it to the collider: a radius of
            // 0.25 halves its scale.
            lineObj.localScale *= sphereCollider.radius / 0.5f;
            lineObj.SetParent(path, false);
            // The trail lives under the path and starts hidden.
            lineObj.gameObject.SetActive(false);
            ball.DrawLine = lineObj;
            lineObj.GetComponent<MeshFilter>().mesh = GetLineMesh();

            // The ball and its trail both take the level's Color, one as base color and one as
            // emission.
            ballTf.GetComponent<MeshRenderer>().material.SetColor("_Color", level.Color);
            lineObj.GetComponent<MeshRenderer>().material.SetColor("_EmissionColor", level.Color);

            if (pan != null)
            {
                ballTf.transform.parent = pan;
            }
        }

        //add pan2
        Transform pan2 = fbx.transform.Find("yuanpan2");
        if (pan2 != null)
        {
            // pan2 and mod start inactive, and mod is moved under pan2 when both exist.
            pan2.gameObject.SetActive(false);
        }

        //mod
        Transform mod = fbx.transform.Find("mod");
        if(mod != null)
        {
            mod.gameObject.SetActive(false);
            if (pan2 != null)
            {
                mod.transform.parent = pan2;
            }
        }

        fbxObj.root = fbxRoot.transform;
        fbxObj.fbx = fbx.transform;
        // Parts not found in the prefab stay null here.
        fbxObj.pan = pan != null ? pan.gameObject : null;
        fbxObj.pan2 = pan2 != null ? pan2.gameObject : null;
        fbxObj.path = path;
        fbxObj.mod = mod;
        fbxObj.ball = ball;
        return fbxObj;
    }

    public void DestroySelf()
    {
        GameObject.Destroy(root.gameObject);
    }

    static private Mesh CreateMesh(float radius, int segments)
    {
        // A triangle fan: vertex 0 is the center, plus one rim vertex per segment.
        int vertexNum = segments + 1;
        Vector3[] vertices = new Vector3[vertexNum];
        vertices[0] = Vector3.zero;
        float rad = 360f * Mathf.Deg2Rad;
        float per_rad = rad / segments;
        for (int i = 1; i < vertexNum; i++)
        {
            // Rim vertices start at 360 degrees and step backwards. With 15 segments the step is
            // 24 degrees, giving angles 360, 336, ..., 24 on the x-z plane.
            float x = Mathf.Cos(rad), y = Mathf.Sin(rad);
            vertices[i] = new Vector3(radius * x, 0, radius * y);
            rad -= per_rad;
        }

        int trisNum = segments * 3;
        int[] triangles = new int[trisNum];
        int tri = 0, vi = 1;
        while (tri <= trisNum - 1)
        {
            triangles[tri] = 0;
            triangles[tri + 1] = vi;
            triangles[tri + 2] = vi + 1;
            tri += 3;
            vi++;
        }
        // The loop's last triangle points at vertex segments+1, which does not exist (16, with
        // only 0..15 for 15 segments). It is rewritten so the fan closes back to vertex 1.
        triangles[trisNum - 3] = 0;
        triangles[trisNum - 2] = vertexNum - 1;
        triangles[trisNum - 1] = 1;

        Vector2[] uv = new Vector2[vertexNum];
        for (int i = 0; i < vertexNum; i++)
        {
            // Maps x and z from [-radius, radius] to [0, 1], so the center samples the texture at
            // (0.5, 0.5).
            uv[i] = new Vector2((vertices[i].x / radius + 1) / 2, (vertices[i].z / radius + 1) / 2);
        }

        return new Mesh { vertices = vertices, triangles = triangles, uv = uv };
    }

    #region Extensions
    public enum RenderingMode
    {
        Opaque,
        Cutout,
        Fade,
        Transparent,
    }

    /// <summary>
    /// Sets the Standard shader's blend factors, depth writing, keywords and render queue to match
    /// the chosen mode.
    /// </summary>
    public static void SetMaterialRenderingMode(Material material, RenderingMode renderingMode)
    {
        material.SetFloat("_Mode", (float)renderingMode);
        switch (renderingMode)
        {
            case RenderingMode.Opaque:
                material.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
                material.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.Zero);
                material.SetInt("_ZWrite", 1);
                material.DisableKeyword("_ALPHATEST_ON");
                material.DisableKeyword("_ALPHABLEND_ON");
                material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
                // -1 makes the material use its shader's default queue.
                material.renderQueue = -1;
                break;
            case RenderingMode.Cutout:
                material.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
                material.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.Zero);
                material.SetInt("_ZWrite", 1);
                material.EnableKeyword("_ALPHATEST_ON");
                material.DisableKeyword("_ALPHABLEND_ON");
                material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
                // 2450 is Unity's AlphaTest queue, drawn after opaque geometry.
                material.renderQueue = 2450;
                break;
            case RenderingMode.Fade:
                material.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
                material.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
                material.SetInt("_ZWrite", 0);
                material.DisableKeyword("_ALPHATEST_ON");
                material.EnableKeyword("_ALPHABLEND_ON");
                material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
                material.renderQueue = 3000;
                break;
            case RenderingMode.Transparent:
                material.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
                material.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
                material.SetInt("_ZWrite", 0);
                material.DisableKeyword("_ALPHATEST_ON");
                material.DisableKeyword("_ALPHABLEND_ON");
                material.EnableKeyword("_ALPHAPREMULTIPLY_ON");
                material.renderQueue = 3000;
                break;
        }
    }
    #endregion
}
