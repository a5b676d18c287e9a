using UnityEngine;
using UnityEngine.UI;

public class LoginBtn : MonoBehaviour
{
    [SerializeField] PolicyAgreement ref_policyAgreement = null;
    [SerializeField] private InputField if_username = null;
    [SerializeField] private InputField if_password = null;
    [SerializeField] private bool b_checkUsername = true;
    [SerializeField] private bool b_checkPassword = true;

    Button btn_myButton;

    private void Start()
    {
        btn_myButton = GetComponent<Button>();
    }
        
    private void Update()
    {
        // Despite its name, this flag is true when login must be blocked.
        bool _b_isInteractable = false;
        
        // Login needs the policy accepted plus every checked field filled in.
        if(!ref_policyAgreement.IsPolicyConfirmed()) _b_isInteractable = true;
        if(b_checkUsername && string.IsNullOrEmpty(if_username.text)) _b_isInteractable = true;
        if(b_checkPassword && string.IsNullOrEmpty(if_password.text)) _b_isInteractable = true;
        
        btn_myButton.interactable = !_b_isInteractable;
    }
}
