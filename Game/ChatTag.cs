/******************************************************************
 *  Class:  ChatTag
 * 
 *  Description:  
 *          Holds any tags that we might have if we've flagged the chat.
 *      
 *****************************************************************/


public enum ChatTag
{
    /// <summary>
    /// Values run from BadBehavior 0 to Bullying 3, so a tag that is never set reads as
    /// BadBehavior.
    /// </summary>
    BadBehavior,
    Scamming,
    PersonalInfo,
    Bullying
}
