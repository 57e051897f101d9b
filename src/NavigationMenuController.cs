/*
 * Toggles the navigation menu and its open button so that only one of them is visible, and sends
 * the user Home after clearing all PlayerPrefs. ResetModelColors applies colour combinations to
 * two model controllers taken from the CameraController.
 */
using UnityEngine;

public class NavigationMenuController : MonoBehaviour
{

    public UnityEngine.UI.Button openNavigationMenuButton;

    public GameObject navigationMenu;

    [SerializeField]
    private CameraController cameraController;

    public void OpenNavigationMenu()
    {
        navigationMenu.SetActive(true);
        openNavigationMenuButton.gameObject.SetActive(false);
    }

    public void CloseNavigationMenu()
    {
        navigationMenu.SetActive(false);
        openNavigationMenuButton.gameObject.SetActive(true);
    }

    public void HomeButton_Click()
    {
        // Clearing first means scenes reached from Home start with no saved PlayerPrefs state.
        PlayerPrefs.DeleteAll();
        Application.LoadLevelAsync("Home");
    }

    private void ResetModelColors()
    {
        // Controller 0 is named as the fascia and gets combo 3; controller 1, named as the cab,
        // gets combo 7.
        ModelTextureControllerCu fasciaController = cameraController.RequestModelController(0);
        fasciaController.SetColorCombination(cameraController.RequestColorCombo(3));
        ModelTextureControllerCu cabController = cameraController.RequestModelController(1);
        cabController.SetColorCombination(cameraController.RequestColorCombo(7));
    }
}
