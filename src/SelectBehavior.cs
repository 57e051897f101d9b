/*
 * Shows the off graphic while the attached toggle is off and hides it while it is on, checked at
 * start and on each value change.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class SelectBehavior : MonoBehaviour
{
    private Toggle toggle;

    [SerializeField]
    private GameObject isOffGraphic;

    void Start()
    {
        toggle = GetComponent<Toggle>();
        SetOffGraphic();
    }

    public void OnValueChanged()
    {
        SetOffGraphic();
    }

    private void SetOffGraphic()
    {
        if (!toggle.isOn)
        {
            isOffGraphic.SetActive(true);
        }
        else
        {
            isOffGraphic.SetActive(false);
        }
    }
}
