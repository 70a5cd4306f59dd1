using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds a colour list; Start does nothing.
/// </summary>
public class WaterController : MonoBehaviour
{
    public List<Color> colors;
    // Use this for initialization
    void Start()
    {

    }
}
