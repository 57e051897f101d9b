using UnityEngine;

/// <summary>
/// Fires the animator's "Register" or "Dismiss" trigger from OnSubmit and DismissRegister, using a
/// serialized Animator reference.
/// </summary>
public class RegView : StateMachineBehaviour {

    [SerializeField]
    private Animator animator; 
    
    public void OnSubmit()
    {
        animator.SetTrigger("Register"); 
    }

    public void DismissRegister()
    {
        animator.SetTrigger("Dismiss"); 
    }
}
