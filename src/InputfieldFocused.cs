/*
 * Requires an InputField on the same GameObject and caches it in Start. It also holds a serialized
 * InputfieldSlideScreen reference.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(InputField))]

public class InputfieldFocused : MonoBehaviour
{
    [SerializeField]
    private InputfieldSlideScreen slideScreen;

    private InputField inputField;

    void Start()
    {
        inputField = this.transform.GetComponent<InputField>();       
    }

    public void Disable()
    {
        
    }
}
