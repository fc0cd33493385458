/*
 * Gives read-only access to a MeshFilter assigned in the inspector.
 */
using UnityEngine;

public class Spawnable : MonoBehaviour
{
    [SerializeField] private MeshFilter objMesh;
    public MeshFilter ObjMesh => objMesh;
}
