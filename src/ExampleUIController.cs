/*
 * Pages through four example sprites with left and right arrows, keeping count as the shown index
 * from 0 to 3. Each move goes through updateImage, which swaps the sprite and updates the pager
 * dots and arrow visibility. Open activates the panel and plays "Show"; Dismiss only plays
 * "Dismiss".
 */
using UnityEngine;
using UnityEngine.UI;

public class ExampleUIController : MonoBehaviour
{
    [SerializeField]
    private Animator animator;

    [SerializeField]
    private PagerController pagerController;

    [SerializeField]
    GameObject ExampeUI;

    [SerializeField]
    private Image exampleImage;

    [SerializeField]
    private Sprite[] sprites;


    int count;

    [SerializeField]
    Button leftB, rightB;

    [SerializeField]
    private Image leftImage;

    [SerializeField]
    private Image rightImage;

    void Start()
    {
        // Four dots are created to match the four pages the arrow bounds allow, so sprites needs
        // at least four entries.
        pagerController.PopulatePagers(4);
        updateImage(0);
    }

    public void Open()
    {
        ExampeUI.SetActive(true);
        animator.SetTrigger("Show");
    }

    public void Dismiss()
    {
        animator.SetTrigger("Dismiss");
    }

    public void updateImage(int pos)
    {
        exampleImage.sprite = sprites[pos];
        UpdateDots(pos);
        UpdateArrows(pos);
    }

    void UpdateArrows(int pos)
    {
        // Position 0 hides the left arrow, 1 or 2 shows both arrows, and 3 hides the right arrow.
        // At either end, the other arrow keeps its previous state.
        if (pos == 0)
        {
            leftImage.enabled = false;
        }
        else if (pos > 0 && pos < 3)
        {
            leftImage.enabled = rightImage.enabled = true;
        }
        else
        {
            rightImage.enabled = false;
        }
    }

    public void arrowRightClick()
    {
        if (count < 3 && count >= 0)
        {
            // updateImage runs before count changes. A click at count 2 shows sprite 3 and then
            // sets count to 3, after which further right clicks do nothing.
            updateImage(count + 1);
            count++;
        }
    }

    public void arrowLeftClick()
    {
        if (count > 0 && count <= 3)
        {
            updateImage(count - 1);
            count--;
        }
    }

    private void UpdateDots(int pos)
    {
        if (pagerController != null)
        {
            pagerController.SetActive(pos);
        }
    }
}
