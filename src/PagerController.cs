/*
 * Keeps a row of pager dots, coloring the one at the given index with activeColor and all the
 * others with inactiveColor. PopulatePagers builds the dots from a prefab. The class also fires
 * the "Share" and "BackToScreen" animator triggers for button clicks.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class PagerController : MonoBehaviour
{
    private int numElements;
    [SerializeField]
    private List<GameObject> pagerElements;
    [SerializeField]
    private Animator animator;

    [SerializeField]
    private Color activeColor;
    [SerializeField]
    private Color inactiveColor;

    [SerializeField]
    private GameObject pagerPrefab;
    [SerializeField]
    private GameObject pagerContainer;

    public void SetActive(int elementIndex)
    {
        DeactivateAll();
        // elementIndex must be within pagerElements, and each element needs an Image component.
        pagerElements[elementIndex].GetComponent<Image>().color = activeColor;
    }

    void DeactivateAll()
    {
        foreach (GameObject element in pagerElements)
        {
            element.GetComponent<Image>().color = inactiveColor;
        }
    }

    public void PopulatePagers(int exampleCount)
    {
        for (int i = 0; i < exampleCount; ++i)
        {
            var pager = Instantiate(pagerPrefab);
            pager.transform.SetParent(pagerContainer.transform);
            // Scale is reset after parenting, because SetParent keeps the world scale and a scaled
            // container would otherwise shrink or grow the dot.
            pager.transform.localScale = Vector3.one;
            // New dots are appended, so any elements already in the serialized list come first and
            // index 0 refers to them.
            pagerElements.Add(pager);
        }
        SetActive(0);
    }

    public void SharePictureButton()
    {
        animator.SetTrigger("Share");
    }

    public void GoBackButton()
    {
        animator.SetTrigger("BackToScreen");
    }
}
