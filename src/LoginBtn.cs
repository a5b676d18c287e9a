/*
 * Each frame, enables its Button only when the policy agreement is confirmed and, where the checks
 * are switched on, the username and password fields are not empty.
 */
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
        // Recomputed from scratch every frame, so the button unlocks as soon as every condition
        // holds.
        bool _b_isBlocked = false;
        
        if(!ref_policyAgreement.IsPolicyConfirmed()) _b_isBlocked = true;
        if(b_checkUsername && string.IsNullOrEmpty(if_username.text)) _b_isBlocked = true;
        if(b_checkPassword && string.IsNullOrEmpty(if_password.text)) _b_isBlocked = true;
        
        btn_myButton.interactable = !_b_isBlocked;
    }
}
