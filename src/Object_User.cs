/*
 * Holds a user's profile as named string properties, plus roles and groups, and derives an access
 * level from group membership. An instance is built either empty or from a server JSON node. Every
 * profile accessor reads and writes through list_properties by key. InitializeUserGroups fills the
 * expert and advanced group tables and caches the level that GetAccessLevel computes from Groups.
 * SetAsTrial overrides both groups and level. GetAccessLevelString turns a level into a display
 * label and recomputes the level from the current groups when none is passed.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// [VISUALIZATION USE ONLY]
///<para> User. </para>
/// </summary>
[System.Serializable]
public class Object_User : BaseObject
{
    #region Enums: 

    /// <summary>
    /// [VISUALIZATION USE ONLY]
    /// <para> Defines level of access needed (see list_accessLevelExpert and list_accessLevelAdvanced). </para>
    /// </summary>
    public enum UserAccessLevel
    {
        /// <summary>
        /// Basic, Advanced and Expert rise with their numeric value, but NONE is 3, so ordering
        /// levels by number would rank NONE above Expert; the shown code only compares levels by
        /// name.
        /// </summary>
        Basic = 0,
        Advanced = 1,
        Expert = 2,
        /// <summary>
        /// GetAccessLevelString treats NONE as "not given" and recomputes the level, so "Guest" is
        /// returned only if GetAccessLevel itself could yield NONE, which it never does.
        /// </summary>
        NONE = 3  // No connection
    };

    /// <summary>
    /// [VISUALIZATION USE ONLY]
    /// <para> Defines Access Level object for Groups. </para>
    /// </summary>
    [System.Serializable]
    public class UserAccessLevelClass
    {
        /// <summary>
        /// Selects which variant this entry applies to; GetAccessLevel picks the first entry whose
        /// flag equals its isC6 argument.
        /// </summary>
        public bool isC6 = false;
        public List<string> groups = new List<string>();

        /// <summary>
        /// Copies groups into a new list, so later edits to the caller's list do not change this
        /// entry; passing a null list throws ArgumentNullException.
        /// </summary>
        public UserAccessLevelClass(bool isC6, List<string> groups)
        {
            this.isC6 = isC6;
            this.groups = new List<string>(groups);
        }
    }

    #endregion Enums: 

    #region Variables: [VISUALIZATION USE ONLY]

    /// <summary>
    /// Backing store for every named profile accessor. Each accessor looks up its entry by exact,
    /// case-sensitive Name, and if names are duplicated the first entry wins.
    /// </summary>
    [UnityEngine.SerializeField]
    protected List<Object_Property> list_properties;

    /// <summary>
    /// <para> Group connected to Expert Level. </para> 
    /// <para> Mandatory for users who need 'Expert' level. </para>
    /// </summary>
    public List<UserAccessLevelClass> list_accessLevelExpert = new List<UserAccessLevelClass>();

    /// <summary>
    /// <para> Group connected to Advanced Level. </para>
    /// <para> Mandatory for users who need 'Advanced' level. </para>
    /// </summary>
    public List<UserAccessLevelClass> list_accessLevelAdvanced = new List<UserAccessLevelClass>();

    /// <summary>
    /// <para> Should never be set manually. 
    /// Set by 'InitializeUserGroups' or 'SetAsTrial'. </para> 
    /// </summary>
    [UnityEngine.SerializeField]
    protected UserAccessLevel accessLevel = UserAccessLevel.NONE;

    /// <summary>
    /// <para> Doesn't use right now, because access happens per Group. </para>
    /// </summary>
    [UnityEngine.SerializeField]
    protected List<string> list_roles = new List<string>();

    /// <summary>
    /// <para> User's assigned group(s). </para>
    /// <para> e.g. 'A0', 'T2', 'TESTDATA'. </para>
    /// </summary>
    [UnityEngine.SerializeField]
    protected List<string> list_groups = new List<string>();
    #endregion

    /// <summary>
    /// <para> Empty constructor. </para>
    /// </summary>
    public Object_User()
    {
        // Seeds one empty-valued entry for each key the accessors search for, so reading or
        // setting any of them on a fresh instance finds an entry instead of null.
        list_properties = new List<Object_Property>();
        list_properties.Add(new Object_Property("name", string.Empty));
        list_properties.Add(new Object_Property("firstName", string.Empty));
        list_properties.Add(new Object_Property("lastName", string.Empty));
        list_properties.Add(new Object_Property("username", string.Empty));
        list_properties.Add(new Object_Property("gender", string.Empty));
        list_properties.Add(new Object_Property("academicTitle", string.Empty));
        list_properties.Add(new Object_Property("country", string.Empty));
        list_properties.Add(new Object_Property("state", string.Empty));
        list_properties.Add(new Object_Property("city", string.Empty));
        list_properties.Add(new Object_Property("zipCode", string.Empty));
        list_properties.Add(new Object_Property("language", string.Empty));
        list_properties.Add(new Object_Property("company", string.Empty));
        list_properties.Add(new Object_Property("department", string.Empty));
        list_properties.Add(new Object_Property("position", string.Empty));
        list_properties.Add(new Object_Property("email", string.Empty));
        list_properties.Add(new Object_Property("profession", string.Empty));
        list_properties.Add(new Object_Property("address", string.Empty));
        list_properties.Add(new Object_Property("phone", string.Empty));
        list_properties.Add(new Object_Property("mobile", string.Empty));
    }

    /// <summary>
    /// <para> Constructor to create new instance from the typical Server Object. </para>
    /// </summary>
    /// <param name="input"> User Object from Server. </param>
    public Object_User(JSONNode input) : base(input)
    {
        // Starts from an empty list, so afterwards only the keys present under properties exist.
        // An accessor whose key the server omitted gets null from Find and throws on .Value.
        Properties = new List<Object_Property>();
        if (input["properties"] != null)
        {
            if (input.Tag == JSONNodeType.Object)
            {
                // Each key/value pair under properties becomes one entry, in the node's order,
                // with the value converted to string.
                foreach (KeyValuePair<string, JSONNode> keyValueObject in (JSONObject)input["properties"])
                {
                    Object_Property newProperty = new Object_Property(keyValueObject.Key, (string)keyValueObject.Value);
                    Properties.Add(newProperty);
                }
            }
        }
        // Both rolelist and its list child must exist. Roles are appended to the field-initialised
        // list with no duplicate check.
        if (input["rolelist"] != null && input["rolelist"]["list"] != null)
        {
            JSONArray list_roles = input["rolelist"]["list"].AsArray;
            foreach (string role in list_roles)
            {
                Roles.Add(role);
            }
        }
        // e.g. '"groupList":{"list":["A0"]}':
        if (input["groupList"] != null && input["groupList"]["list"] != null)
        {
            JSONArray groupsList = input["groupList"]["list"].AsArray;
            for (int i = 0; i < groupsList.Count; i++)
            {
                // ToString on a string node yields its JSON text including quotes, e.g. "A0" with
                // its quotes, so the next line strips every double quote to store A0.
                string groupString = groupsList[i].ToString();
                groupString = groupString.Replace("\"", string.Empty); // Remove Quotation
                Groups.Add(groupString);
            }
        }
    }

    #region Variables Getter/Setter Properties: 

    /// <summary>
    /// Like every profile accessor below, get and set go through list_properties.Find on a key
    /// string. That key differs from the property name for UserName (username) and Title
    /// (academicTitle).
    /// </summary>
    public string Name
    {
        get
        {
            return list_properties.Find(entry => entry.Name.Equals("name")).Value;
        }
        set
        {
            list_properties.Find(entry => entry.Name.Equals("name")).Value = value;
        }
    }
    public string FirstName
    {
        get
        {
            return list_properties.Find(entry => entry.Name.Equals("firstName")).Value;
        }
        set
        {
            list_properties.Find(entry => entry.Name.Equals("firstName")).Value = value;
        }
    }
    public string LastName
    {
        get
        {
            return list_properties.Find(entry => entry.Name.Equals("lastName")).Value;
        }
        set
        {
            list_properties.Find(entry => entry.Name.Equals("lastName")).Value = value;
        }
    }
    public string UserName
    {
        get
        {
            return list_properties.Find(entry => entry.Name.Equals("username")).Value;
        }
        set
        {
            list_properties.Find(entry => entry.Name.Equals("username")).Value = value;
        }
    }
    public string Gender
    {
        get
        {
            return list_properties.Find(entry => entry.Name.Equals("gender")).Value;
        }
        set
        {
            list_properties.Find(entry => entry.Name.Equals("gender")).Value = value;
        }
    }
    public string Title
    {
        get
        {
            return list_properties.Find(entry => entry.Name.Equals("academicTitle")).Value;
        }
        set
        {
            list_properties.Find(entry => entry.Name.Equals("academicTitle")).Value = value;
        }
    }
    public string Country
    {
        get
        {
            return list_properties.Find(entry => entry.Name.Equals("country")).Value;
        }
        set
        {
            list_properties.Find(entry => entry.Name.Equals("country")).Value = value;
        }
    }

    /// <summary>
    /// <para>Federal State.</para>
    /// </summary>
    public string State
    {
        get
        {
            return list_properties.Find(entry => entry.Name.Equals("state")).Value;
        }
        set
        {
            list_properties.Find(entry => entry.Name.Equals("state")).Value = value;
        }
    }
    public string City
    {
        get
        {
            return list_properties.Find(entry => entry.Name.Equals("city")).Value;
        }
        set
        {
            list_properties.Find(entry => entry.Name.Equals("city")).Value = value;
        }
    }
    public string ZipCode
    {
        get
        {
            return list_properties.Find(entry => entry.Name.Equals("zipCode")).Value;
        }
        set
        {
            list_properties.Find(entry => entry.Name.Equals("zipCode")).Value = value;
        }
    }
    public string Language
    {
        get
        {
            return list_properties.Find(entry => entry.Name.Equals("language")).Value;
        }
        set
        {
            list_properties.Find(entry => entry.Name.Equals("language")).Value = value;
        }
    }
    public string Company
    {
        get
        {
            return list_properties.Find(entry => entry.Name.Equals("company")).Value;
        }
        set
        {
            list_properties.Find(entry => entry.Name.Equals("company")).Value = value;
        }
    }
    public string Department
    {
        get
        {
            return list_properties.Find(entry => entry.Name.Equals("department")).Value;
        }
        set
        {
            list_properties.Find(entry => entry.Name.Equals("department")).Value = value;
        }
    }
    public string Position
    {
        get
        {
            return list_properties.Find(entry => entry.Name.Equals("position")).Value;
        }
        set
        {
            list_properties.Find(entry => entry.Name.Equals("position")).Value = value;
        }
    }
    public string Email
    {
        get
        {
            return list_properties.Find(entry => entry.Name.Equals("email")).Value;
        }
        set
        {
            list_properties.Find(entry => entry.Name.Equals("email")).Value = value;
        }
    }
    public string Profession
    {
        get
        {
            return list_properties.Find(entry => entry.Name.Equals("profession")).Value;
        }
        set
        {
            list_properties.Find(entry => entry.Name.Equals("profession")).Value = value;
        }
    }
    public string Address
    {
        get
        {
            return list_properties.Find(entry => entry.Name.Equals("address")).Value;
        }
        set
        {
            list_properties.Find(entry => entry.Name.Equals("address")).Value = value;
        }
    }
    public string Phone
    {
        get
        {
            return list_properties.Find(entry => entry.Name.Equals("phone")).Value;
        }
        set
        {
            list_properties.Find(entry => entry.Name.Equals("phone")).Value = value;
        }
    }
    public string Mobile
    {
        get
        {
            return list_properties.Find(entry => entry.Name.Equals("mobile")).Value;
        }
        set
        {
            list_properties.Find(entry => entry.Name.Equals("mobile")).Value = value;
        }
    }
    /// <summary>
    /// The getter returns the live list. The setter stores a new list holding the same
    /// Object_Property instances, so adding to or removing from the old list no longer affects this
    /// user, while edits to an entry's Value still do.
    /// </summary>
    public List<Object_Property> Properties
    {
        get
        {
            return list_properties;
        }
        set
        {
            list_properties = new List<Object_Property>(value);
        }
    }
    public List<string> Roles
    {
        get
        {
            return list_roles;
        }
        set
        {
            list_roles = new List<string>(value);
        }
    }
    /// <summary>
    /// The getter hands out the live list that GetAccessLevel scans and SetAsTrial clears. The
    /// setter copies, and the cached AccessLevel is not recomputed when groups change.
    /// </summary>
    public List<string> Groups
    {
        get
        {
            return list_groups;
        }
        set
        {
            list_groups = new List<string>(value);
        }
    }

    #endregion Variables Getter/Setter Properties: 

    #region AccessLevel Functions:

    /// <summary>
    /// Returns the level cached by InitializeUserGroups or SetAsTrial. It stays NONE until one of
    /// them runs and does not follow later changes to Groups.
    /// </summary>
    public UserAccessLevel AccessLevel
    {
        get { return accessLevel; }
    }

    /// <summary>
    /// Method to set up the group lists per access level (C3/C6) and to identify user's level of access.
    /// 
    /// 'Simulator_expert' grants Expert level, 'Simulator_advanced' grants Advanced level.
    /// </summary>
    public void InitializeUserGroups(bool isC6)
    {
        // Each level gets one C6 and one non-C6 entry with the same group name; GetAccessLevel
        // reads only the entry whose isC6 matches the argument.
        UserAccessLevelClass expertC6 = new UserAccessLevelClass(true, new List<string> { "Simulator_expert" });
        UserAccessLevelClass expertC3 = new UserAccessLevelClass(false, new List<string> { "Simulator_expert" });
        UserAccessLevelClass advancedC6 = new UserAccessLevelClass(true, new List<string> { "Simulator_advanced" });
        UserAccessLevelClass advancedC3 = new UserAccessLevelClass(false, new List<string> { "Simulator_advanced" });

        // Replaces both tables rather than appending, so repeated calls do not pile up entries.
        // The tables must be filled before GetAccessLevel on the next line, which otherwise finds
        // no entry and yields Basic.
        list_accessLevelExpert = new List<UserAccessLevelClass> { expertC6, expertC3 };
        list_accessLevelAdvanced = new List<UserAccessLevelClass> { advancedC6, advancedC3 };
        accessLevel = GetAccessLevel(isC6);
    }

    /// <summary>
    /// Expert is tested before Advanced and Basic is the fallback, so a user in both groups gets
    /// Expert. Only the first table entry whose isC6 equals the argument is consulted, and group
    /// names must match exactly. Example: with Groups A0 and Simulator_advanced and isC6 true, the
    /// expert entry has no match and the advanced entry does, so the result is Advanced. Empty
    /// Groups or empty tables give Basic, and NONE is never returned.
    /// </summary>
    public UserAccessLevel GetAccessLevel(bool isC6)
    {
        if (isC6)
        {
            UserAccessLevelClass userAccessLevelClass = list_accessLevelExpert.Find(entry => entry.isC6);
            if (userAccessLevelClass != null)
            {
                foreach (string group in Groups)
                {
                    if (userAccessLevelClass.groups.Contains(group))
                    {
                        return UserAccessLevel.Expert;
                    }
                }
            }
            UserAccessLevelClass userAccessLevelClass2 = list_accessLevelAdvanced.Find(entry => entry.isC6);
            if (userAccessLevelClass2 != null)
            {
                foreach (string group in Groups)
                {
                    if (userAccessLevelClass2.groups.Contains(group))
                    {
                        return UserAccessLevel.Advanced;
                    }
                }
            }
            return UserAccessLevel.Basic;
        }

        // Non-C6 path: the same Expert-then-Advanced order as above, using the entries whose isC6
        // is false.
        UserAccessLevelClass userAccessLevelClass3 = list_accessLevelExpert.Find(entry => !entry.isC6);
        if (userAccessLevelClass3 != null)
        {
            foreach (string group in Groups)
            {
                if (userAccessLevelClass3.groups.Contains(group))
                {
                    return UserAccessLevel.Expert;
                }
            }
        }
        UserAccessLevelClass userAccessLevelClass4 = list_accessLevelAdvanced.Find(entry => !entry.isC6);
        if (userAccessLevelClass4 != null)
        {
            foreach (string group in Groups)
            {
                if (userAccessLevelClass4.groups.Contains(group))
                {
                    return UserAccessLevel.Advanced;
                }
            }
        }
        return UserAccessLevel.Basic;
    }

    #endregion AccessLevel Functions:

    /// <summary>
    /// Special function for demo users (not kiosk mode).
    /// </summary>
    public void SetAsTrial()
    {
        // Clears the live list in place, so any holder of the Groups reference sees only TRIAL
        // afterwards.
        list_groups.Clear();
        list_groups.Add("TRIAL");
        // Set directly, without the access tables; with the tables InitializeUserGroups builds,
        // TRIAL matches neither group, so GetAccessLevel would also give Basic.
        accessLevel = UserAccessLevel.Basic;
    }

    /// <summary>
    /// With no argument, the level is recomputed from the current Groups using
    /// ApplicationManager.Instance.isC6 rather than read from the cached AccessLevel, so the two
    /// can differ after Groups change. Example: Groups containing Simulator_expert give Expert,
    /// labelled Expert, while Basic is labelled Regular.
    /// </summary>
    public string GetAccessLevelString(UserAccessLevel level = UserAccessLevel.NONE)
    {
        if (level.Equals(UserAccessLevel.NONE))
        {
            level = GetAccessLevel(ApplicationManager.Instance.isC6);
        }

        switch (level)
        {
            case Object_User.UserAccessLevel.Basic:
                return "Regular";
            case Object_User.UserAccessLevel.Advanced:
                return "Advanced";
            case Object_User.UserAccessLevel.Expert:
                return "Expert";
            case Object_User.UserAccessLevel.NONE:
                return "Guest";
            // Reached only for values outside the four named members, such as an integer cast to
            // the enum, which get an empty label.
            default:
                return string.Empty;
        }
    }
}
