using UnityEngine;
using System;

/// <summary>
/// Sits on the customize camera: moves it to the chosen dispenser's viewpoint and hands out the
/// model texture controllers and colour combinations set up in the scene.
/// </summary>
public class CameraController : MonoBehaviour
{
    //dispenserNames[i] is seen from viewpoints[i]
    [SerializeField]
    private string[] dispenserNames;

    [SerializeField]
    private Vector3[] viewpoints;

    [SerializeField]
    private ModelTextureControllerCu[] modelControllers;

    [SerializeField]
    private ColorCombination[] colorCombinations;

    public void RequestMove(string dispenserName)
    {
        int index = Array.IndexOf(dispenserNames, dispenserName);
        if (index < 0)
        {
            Debug.LogWarning("No camera viewpoint for dispenser: " + dispenserName);
            return;
        }
        transform.position = viewpoints[index];
    }

    public ModelTextureControllerCu RequestModelController(int index)
    {
        return modelControllers[index];
    }

    public ColorCombination RequestColorCombo(int index)
    {
        return colorCombinations[index];
    }
}
