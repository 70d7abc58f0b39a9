/*
 * Builds a trigger mesh each physics step that spans a blade's previous and current edge
 * positions, so a swing overlaps what it passed between steps. SetSwordCollider switches this on
 * or off. On trigger entry the hit goes to the first of EnemyA4, DogController or BossHead found
 * on the other object.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(MeshFilter), typeof(MeshCollider))]
public class TrailCollider : MonoBehaviour
{
    public GameObject rooter;

    public Transform startPosition;
    public Transform startPosition2;
    public Transform endPosition;
    public Transform endPosition2;
    Mesh mesh;

    bool isSwordCollider;

    Vector3 oldStartPos;
    Vector3 oldEndPos;
    MeshCollider meshCollider;
    MeshFilter meshFilter;

    public List<Vector3> verticesLists = new List<Vector3>();
    public List<int> tempTriangles = new List<int>();

    int debugSword;

    void Start()
    {
    }

    void OnEnable()
    {
        mesh = GetComponent<MeshFilter>().mesh;
        meshCollider = GetComponent<MeshCollider>();
        // Unity supports trigger MeshColliders only when they are convex.
        meshCollider.convex = true;
        meshCollider.isTrigger = true;
        meshCollider.sharedMesh = mesh;
    }

    void FixedUpdate()
    {
        if (isSwordCollider)
        {
            CreateMesh();
        }
        else
        {
            mesh.Clear();
            meshCollider.enabled = false;
        }
    }

    void CreateMesh()
    {
        mesh.Clear();
        verticesLists.Clear();
        tempTriangles.Clear();
        // Vertices 0 and 1 are the previous start and end, 2 and 3 the current ones, and 4 and 5
        // the second pair.
        verticesLists.AddRange(new Vector3[] { oldStartPos, oldEndPos, startPosition.position, endPosition.position, startPosition2.position, endPosition2.position });

        // The first two triangles span the swept quad from the old edge to the current edge; the
        // last two extend from the current edge to the second pair.
        tempTriangles.AddRange(new int[] { 0, 1, 2, 2, 1, 3, 2, 3, 4, 4, 3, 5 });

        mesh.vertices = verticesLists.ToArray();
        mesh.triangles = tempTriangles.ToArray();
        mesh.RecalculateBounds();
        mesh.RecalculateNormals();


        // Toggling the collider makes it take up the rewritten mesh.
        meshCollider.enabled = false;
        meshCollider.enabled = true;

        // Saved after building, so the next step sweeps from this step's edge.
        oldStartPos = startPosition.position;
        oldEndPos = endPosition.position;
    }

    public void SetSwordCollider(bool swordColliderFlag)
    {
        isSwordCollider = swordColliderFlag;

        if (mesh != null)
        {
            mesh.Clear();
        }

        if (isSwordCollider)
        {
            // Seeding the old positions with the current ones makes the first mesh cover only the
            // current edges, not a sweep from stale positions.
            oldStartPos = startPosition.position;
            oldEndPos = endPosition.position;
            CreateMesh();

            meshCollider.enabled = true;
        }
    }

    public GameObject Rooter()
    {
        return rooter;
    }

    public void Off()
    {
        mesh.Clear();
        isSwordCollider = false;
        meshCollider.enabled = false;
    }

    void OnTriggerEnter(Collider other)
    {
        EnemyA4 enemy = other.gameObject.GetComponent<EnemyA4>();
        if (enemy != null)
        {
            enemy.EnemyHit2(other.transform.position, this.gameObject);
            return;
        }

        DogController dog = other.gameObject.GetComponent<DogController>();
        if (dog != null)
        {
            dog.EnemyHit2(other.transform.position, this.gameObject);
            return;
        }

        BossHead boss = other.gameObject.GetComponent<BossHead>();
        if (boss != null)
        {
            boss.HitHead(other.transform.position, this.gameObject);
            return;
        }
    }
}
