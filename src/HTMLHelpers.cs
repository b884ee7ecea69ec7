using System;
using UnityEngine;

public static class HTMLHelpers
{
	/// <summary>
	/// Wraps text in an NGUI colour tag, e.g. red gives "[FF0000]text[-]"; alpha is ignored.
	/// </summary>
	public static string Colour( string text, Color colour )
	{
		return "[" + HexByte( colour.r ) + HexByte( colour.g ) + HexByte( colour.b ) + "]" + text + "[-]";
	}

	private static string HexByte( float channel )
	{
		return ( (int)Math.Round( Math.Clamp( channel, 0.0f, 1.0f ) * 255.0f ) ).ToString( "X2" );
	}
}
