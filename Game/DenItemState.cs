/*
 * Holds one den item's saved state: inventory id, whether it is placed, definition and colour ids,
 * position, rotation and portal owner. It converts that state to and from the compact form used
 * with the server. Positions travel as shorts in hundredths of a unit, and rotations as three
 * 9-bit whole-degree fields packed into one int. AddToServerResponse appends the fields as
 * strings, and IsDifferent decides whether two states count as changed.
 */
using System.Collections.Generic;
using UnityEngine;


public class DenItemState
{
	/// <summary>
	/// Position moves shorter than this distance do not count as a change in IsDifferent.
	/// </summary>
	public const float DIST_CHECK = 0.1f;

	public string defID;
	public string color1DefID;
	public string color2DefID;
	public string color3DefID;
	public string color4DefID;
	public int invID;
	public bool inUse;
	public Vector3 position;
	public Vector3 rotation;
	public int portalDbUserId;
	public string portalUsername;

	public DenItemState( int inInvID, bool inInUse, string inDefID, string inColor1DefID, string inColor2DefID, string inColor3DefID, string inColor4DefID, 
		Vector3 inPosition, Vector3 inRotation, int inPortalDbUserId, string inPortalUsername )
	{
		invID = inInvID;
		inUse = inInUse;
		defID = inDefID;
		color1DefID = inColor1DefID;
		color2DefID = inColor2DefID;
		color3DefID = inColor3DefID;
		color4DefID = inColor4DefID;
		position = inPosition;
		rotation = inRotation;
		portalDbUserId = inPortalDbUserId;
		portalUsername = inPortalUsername;
	}

	/// <summary>
	/// Takes the position as three shorts in hundredths of a unit; for example, 250 becomes 2.5.
	/// </summary>
	public DenItemState( int inInvID, bool inInUse, string inDefID, string inColor1DefID, string inColor2DefID, string inColor3DefID, string inColor4DefID,
		short inXPos, short inYPos, short inZPos, Vector3 inRotation, int inPortalDbUserId, string inPortalUsername )
	{
		invID = inInvID;
		inUse = inInUse;
		defID = inDefID;
		color1DefID = inColor1DefID;
		color2DefID = inColor2DefID;
		color3DefID = inColor3DefID;
		color4DefID = inColor4DefID;
		position = new Vector3( PositionShortToFloat(inXPos), PositionShortToFloat(inYPos), PositionShortToFloat(inZPos) );
		rotation = inRotation;
		portalDbUserId = inPortalDbUserId;
		portalUsername = inPortalUsername;
	}

	/// <summary>
	/// Empty state for an inventory id. The item is not in use, its ids are empty, and its position
	/// and rotation are zero; portalDbUserId stays 0 and portalUsername stays null.
	/// </summary>
	public DenItemState( int inInvID )
	{
		invID = inInvID;
		inUse = false;
		defID = string.Empty;
		color1DefID = string.Empty;
		color2DefID = string.Empty;
		color3DefID = string.Empty;
		color4DefID = string.Empty;
		position = Vector3.zero;
		rotation = Vector3.zero;
	}

	/// <summary>
	/// Appends the id and a 1/0 in-use flag. Position, packed rotation and portal user id follow
	/// only for items in use, so 2 or 7 strings are added; for example, position (1.5, 0, -2) adds
	/// "150", "0", "-200". Definition, colour ids and username are never written.
	/// </summary>
	public void AddToServerResponse( ref List<string> response )
	{
		response.Add( invID.ToString() );
		response.Add( inUse ? "1" : "0" );
		if( inUse )
		{
			response.Add( PositionFloatToShort( position.x ).ToString() );
			response.Add( PositionFloatToShort( position.y ).ToString() );
			response.Add( PositionFloatToShort( position.z ).ToString() );	
			response.Add( PackRotation( rotation ).ToString() );
			response.Add( portalDbUserId.ToString() );
		}
	}

	/// <summary>
	/// Compares only the in-use flag, the position within DIST_CHECK, and the exact rotation; ids,
	/// colours and portal fields are ignored. Both arguments must be non-null.
	/// </summary>
	public static bool IsDifferent( DenItemState inState1, DenItemState inState2 )
	{
		if( inState1.inUse != inState2.inUse )
		{
			return true;
		}
		if( Vector3.Distance( inState1.position, inState2.position ) >= DIST_CHECK )
		{
			return true;
		}
		if( inState1.rotation != inState2.rotation )
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Each axis takes 9 bits (0–511) and is clamped to 0–359. For example, 92250 = 90 | 180
	/// &lt;&lt; 9 unpacks to (90, 180, 0).
	/// </summary>
	public static Vector3 UnpackRotation( int inRotation )
	{
		int x = Mathf.Clamp( inRotation & 511, 0, 359 );
		int y = Mathf.Clamp( inRotation >> 9 & 511, 0, 359 );
		int z = Mathf.Clamp( inRotation >> 18 & 511, 0, 359 );

		return new Vector3( x, y, z );
	}

	/// <summary>
	/// Each axis is clamped to 0–359 and truncated to a whole degree, so negative angles become 0
	/// and 359.9 becomes 359. x sits in bits 0–8, y in bits 9–17 and z in bits 18–26.
	/// </summary>
	public static int PackRotation( Vector3 inRotation )
	{
		int x = (int)Mathf.Clamp( inRotation.x, 0, 359 );
		int y = (int)Mathf.Clamp( inRotation.y, 0, 359 );
		int z = (int)Mathf.Clamp( inRotation.z, 0, 359 );

		return ( z << 18 | y << 9 | x );
	}

	/// <summary>
	/// Multiplies by 100 and truncates in the cast; for example, 1.239 becomes 123. Values beyond
	/// ±327.67 units do not fit in a short.
	/// </summary>
	public static short PositionFloatToShort( float inFloat )
	{
		return (short)( inFloat * 100 );
	}

	public static float PositionShortToFloat( short inShort )
	{
		return inShort / 100.0f;
	}
}
