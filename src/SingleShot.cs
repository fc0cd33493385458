/*
 * A component with no behaviour: its Start and Update are empty.
 */
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class SingleShot : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
