using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Passcode entry after registering: logs in with the registered e-mail and the passcode that was
/// e-mailed to it.
/// </summary>
public class PasscodeHandler : MonoBehaviour
{
    [SerializeField]
    private InputField passcode;

    [SerializeField]
    private LoginController loginController;

    private string email;

    public void SetEmail(string email)
    {
        this.email = email;
    }

    public void SubmitPasscode()
    {
        loginController.RegisterLogin(email, passcode.text);
    }
}
