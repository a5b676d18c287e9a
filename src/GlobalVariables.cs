/*
 * Tracks which ParamControl is the selected ("hot") one across the UI. Assigning hotParamControl
 * works as a toggle: assigning the same control again deselects it, a different one ends the
 * previous selection and activates the new one, and null clears the selection. activeControl
 * mirrors the hot control's myBRef.
 */
using UnityEngine;

public static class GlobalVariables
{
    private static ButtonRefHolder _activeControl;
    private static ParamControl _lastParamControl;
    private static ParamControl _hotParamControl;

    public static ButtonRefHolder activeControl
    {
        get { return _activeControl; }
    }

    public static ParamControl hotParamControl
    {
        get { return _hotParamControl; }
        set
        {
            // Swaps back if clicking on the slider bar...
            _lastParamControl = _hotParamControl;

            _hotParamControl = value;

            // _lastParamControl now holds the previous selection, so equality here means the same
            // control was assigned twice. Two nulls also reach this branch and change nothing.
            if( _lastParamControl == _hotParamControl )
            {
                _lastParamControl = null;
                // Uses Unity's implicit bool, so a destroyed control counts as absent here.
                if( _hotParamControl )
                {
                    _hotParamControl.EndHotControl();
                    ActiveStateSpriteSwap sss = _hotParamControl.GetComponent<ActiveStateSpriteSwap>();
                    if( sss != null )
                        sss.ActiveStateSet( false );

                    _hotParamControl = null;

                    _activeControl = null;
                }
            }
            else if( _lastParamControl != _hotParamControl )
            {
                //This was the "Back to Back" logic in associated with the new active states, deactivate the lastParamControl param
                if( _lastParamControl != null )
                {
                    _lastParamControl.EndHotControl();

                    ActiveStateSpriteSwap sss = _lastParamControl.GetComponent<ActiveStateSpriteSwap>();
                    if( sss != null )
                        sss.ActiveStateSet( false );
                }

                if( _hotParamControl != null )
                {
                    _hotParamControl.BecameHotControl();

                    //and active state
                    ActiveStateSpriteSwap sss = _hotParamControl.GetComponent<ActiveStateSpriteSwap>();
                    if( sss != null )
                        sss.ActiveStateSet( true );

                    _activeControl = _hotParamControl.myBRef;
                }
                else
                {
                    // When null is assigned, the previous control has already been ended above,
                    // and both references are cleared.
                    _lastParamControl = null;
                    _activeControl = null;
                }
            }
        }
    }

    public static ParamControl clickedParamControl
    {
        // A write-only alias, so a click goes through the same toggle rules.
        set { hotParamControl = value; }
    }

    public static bool HotParamIsDirty = false;
}
