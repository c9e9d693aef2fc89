/*
 * Finds the login form's account, password and remember-me controls among its named children. If
 * remember-me was saved as on, it fills the fields with the saved values.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using GarbeRio.GameEngine;

public class LoginMenu : MonoBehaviour
{
    private UITextField textFieldAccountName;
    private UITextField textFieldPassword;
    private UIStateToggleBtn toggleRememberMe;
    
    void Awake() 
    {
        textFieldAccountName =  transform.FindChild("TextFieldAccountName").GetComponent<UITextField>();
        textFieldPassword    =  transform.FindChild("TextFieldPassword").GetComponent<UITextField>();
        toggleRememberMe     =  transform.FindChild("ToggleRememberMe").GetComponent<UIStateToggleBtn>();

        if (SaveManager.GetLoginRememberMe()) {
            textFieldAccountName.Text = SaveManager.GetLoginAccountName();
            textFieldPassword.Text = SaveManager.GetLoginPassword();

            // The control is toggled once so it shows the saved on state, which RememberMe reads
            // as state 1.
            toggleRememberMe.ToggleState();
        }
    }

    public string AccountName()
    {
        return textFieldAccountName.Text;
    }

    public string Password()
    {
        return textFieldPassword.Text;
    }

    public bool RememberMe()
    {
        // Only state 1 counts as on; any other state returns false.
        if (toggleRememberMe.StateNum == 1)
            return true;

        return false;
    }
}
