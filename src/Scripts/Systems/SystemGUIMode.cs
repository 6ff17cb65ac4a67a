/// <summary>
/// Each //!&lt; comment describes the member above it. Values run from OFF = 0 to CORRUPTPROFILE =
/// 11 in declaration order.
/// </summary>
internal enum SystemGUIMode
{
    OFF, 
                //!< Current screen in player field
                            
    MAIN,
                //!< Main menu, showing buttons for leaderboards etc.
                            
    PROFILES,
                //!< List of existing profiles with buttons to change or delete each of them.
                            
    CONFIRMDELETE,
                //!< Confirm screen asking the player if is sure he wants to delete a profile.
    
    MAKENEW,
                //!< Makenew screen where a new profile can be created.
    
    SETTINGS,
                //!< Settings screen where some global game settings like appearance of the particles can be set.
    
    EXITCONFIRM,
                //!< Confirm screen asking the user if they're sure they meant to press the back button
                
    INGAME,
                //!< Title screen
    
    BONUS,
                //!< "Extras" screen to be used if time permits.
    
    BADRESOLUTION,
                //!< "Bad resolution" screen to be displayed on the phone if the resolution is higher than 1GB. TTP #343204.
                            
    PASSEDDEMO,
                //!< "Passed demo" screen to be displayed on the phone if the player chooses to continue past the ending of the demo. QA #7905.
    
    CORRUPTPROFILE
                //!< "Corrupt profile" screen to be displayed when a corrupt save file is detected
}
