// Stands in for the vendor's sign-in, licence/trial, update and bug-report web services. Like every web request here it
// behaves as with no network: every sign-in is refused and no trial time is granted. (The update check and the bug
// report reach their servers through WWW, which fails the same way.)
using System;
using System.Collections;
using System.Collections.Generic;

public static class VendorServices
{
    const string Refused = "The sign-in service cannot be reached.";

    // Sign-in: answers (false, reason) after one frame.
    public static IEnumerator SignIn(string credentials, string password, Action<KeyValuePair<bool, string>> onResult)
    {
        yield return null;
        onResult(new KeyValuePair<bool, string>(false, Refused));
    }

    // Trial allowance in seconds granted by the licence server: none.
    public static IEnumerator RequestTrialSeconds(Action<double> onResult)
    {
        yield return null;
        onResult(0);
    }
}
