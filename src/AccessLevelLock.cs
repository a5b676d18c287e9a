/*
 * Gates two UnityEvents on the current user's access level. Process compares the level reported by
 * the user-management singleton with the serialized minimum. It fires either the allowed or the
 * denied event. On denial it also asks an AccessLevelMessage in the scene to show the required
 * level.
 */
using UnityEngine;
using UnityEngine.Events;

public class AccessLevelLock : MonoBehaviour
{
    /// <summary>
    /// Minimum level needed. The check uses the enum's numeric order, so later members count as
    /// more access.
    /// </summary>
    [SerializeField]
    private Object_User.UserAccessLevel accessLevel = Object_User.UserAccessLevel.NONE;

    [SerializeField]
    private UnityEvent ToExecuteIfAllowed;

    [SerializeField]
    private UnityEvent ToExecuteIfDenied;

    public void Process()
    {
        if (MANAGER_UserManagement.Instance)
        {
            Object_User.UserAccessLevel currentUserAccessLevel = MANAGER_UserManagement.Instance.CurrentUser.GetAccessLevel(ApplicationManager.Instance.isC6);

            // NONE is denied even when the required level is itself NONE, so any user passing this
            // check has some level.
            if (currentUserAccessLevel.Equals(Object_User.UserAccessLevel.NONE))
            {
                Deny();
            }
            else if (currentUserAccessLevel < accessLevel)
            {
                Deny();
            }
            else
            {
                Allow();
            }
        }
        else
        {
            Deny();
        }
    }

    private void Allow()
    {
        ToExecuteIfAllowed.Invoke();
    }

    private void Deny()
    {
        if (MANAGER_UserManagement.Instance)
        {
            string _accessLevel = MANAGER_UserManagement.Instance.CurrentUser.GetAccessLevelString(accessLevel);
            string _currentUser = MANAGER_UserManagement.Instance.CurrentUser.GetAccessLevelString(Object_User.UserAccessLevel.NONE);
            FindObjectOfType<AccessLevelMessage>().DisplayMessage(_accessLevel, _currentUser);

            ToExecuteIfDenied.Invoke();
        }
        else
        {
            ToExecuteIfAllowed.Invoke();
        }
    }

}
