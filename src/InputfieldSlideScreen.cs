/*
 * Holds a canvas, an input-active flag and a child RectTransform as public fields, with no
 * behaviour of its own.
 */
using UnityEngine;

public class InputfieldSlideScreen : MonoBehaviour
{
    public Canvas canvas;
    public bool InputFieldActive;
    public RectTransform childRectTransform;
}
