/*
 * Parses the server's reply to an avatar purchase: the field at index 2 is "1" on success, and
 * only then are the inventory id, def id and localized name at indices 3 to 5 read.
 */
using UnityEngine;

public class AvatarBuyMessage : XtMessage, ISuccessMessage {

  // ──────────────────────────────────────────────────────────────────────────

  public bool Success { get; private set; }
  public AvatarInfo AvatarInfo { get; private set; }

  // ──────────────────────────────────────────────────────────────────────────

  public AvatarBuyMessage( string[] inData ) : base( inData, true ) {
    Success = inData[ 2 ] == "1";
    if ( Success ) {
      var invId = int.Parse( inData[ 3 ] );
      var defID = inData[ 4 ];
      var localizedName = inData[ 5 ];
      
      // The new avatar is created for the local user and starts with the default look of the def
      // named in the message.
      AvatarInfo = AvatarInfo.CreateAvatar( UserInfo.Me.User, invId );
      AvatarInfo.LocalizedName = localizedName;
      AvatarInfo.DefaultLook( ChartDataObject<AvatarDef, AvatarChartData>.GetDefWithDefID( defID ) );
    }
  }
}
