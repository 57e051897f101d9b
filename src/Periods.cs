using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Loading indicator: cycles its Text through ".", ".." and "..." while the object is active.
/// </summary>
public class Periods : MonoBehaviour
{
    [SerializeField]
    private float interval = 0.5f;

    public void StartAnimation()
    {
        StopAllCoroutines();
        StartCoroutine(Animate(GetComponentInChildren<Text>()));
    }

    private IEnumerator Animate(Text periodsText)
    {
        int count = 0;
        while (gameObject.activeInHierarchy)
        {
            count = count % 3 + 1;
            periodsText.text = new string('.', count);
            yield return new WaitForSeconds(interval);
        }
    }
}
