/*
 * Spins its object about the z axis at 200 degrees per second.
 */
using UnityEngine;

public class Loading : MonoBehaviour
{
    void Update()
    {
        transform.Rotate(0, 0, -200 * Time.deltaTime);
    }
}
