/*
 * Holds an array of sprites set in the Inspector for use as example images.
 */
using UnityEngine;

public class ExampleTestData : MonoBehaviour
{
    public Sprite[] examples;
}
