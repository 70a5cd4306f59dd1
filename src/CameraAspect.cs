/*
 * Forces the attached camera's aspect to w / h, so 9 and 16 give 0.5625.
 */
using UnityEngine;

public class CameraAspect : MonoBehaviour
{
    public float w;
    public float h;

    void Start()
    {
        var cam = GetComponent<Camera>();

        cam.aspect = w / h;
    }
}
