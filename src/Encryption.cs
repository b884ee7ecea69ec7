using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Encrypts the strings the client keeps in PlayerPrefs (user names, the trial lord name). The
/// key and IV are fixed, so the same input always gives the same output: ClientProfile relies on
/// this when it builds PlayerPrefs keys from an encrypted user name.
/// </summary>
public static class Encryption
{
	private const string KeyPhrase = "Kingdoms.ClientProfile";

	private static readonly byte[] ms_key = SHA256.HashData( Encoding.UTF8.GetBytes( KeyPhrase ) );
	private static readonly byte[] ms_iv = MD5.HashData( Encoding.UTF8.GetBytes( KeyPhrase ) );

	/// <summary>
	/// AES of the UTF-8 text, as Base64.
	/// </summary>
	public static string EncryptString( string text )
	{
		using( Aes aes = CreateAes() )
		{
			byte[] plainBytes = Encoding.UTF8.GetBytes( text ?? string.Empty );
			return Convert.ToBase64String( aes.EncryptCbc( plainBytes, ms_iv ) );
		}
	}

	/// <summary>
	/// Inverse of EncryptString; text that is not Base64 or not from EncryptString gives an empty
	/// string.
	/// </summary>
	public static string DecryptString( string encryptedText )
	{
		try
		{
			using( Aes aes = CreateAes() )
			{
				byte[] plainBytes = aes.DecryptCbc( Convert.FromBase64String( encryptedText ), ms_iv );
				return Encoding.UTF8.GetString( plainBytes );
			}
		}
		catch( FormatException )
		{
			return string.Empty;
		}
		catch( CryptographicException )
		{
			return string.Empty;
		}
	}

	private static Aes CreateAes()
	{
		Aes aes = Aes.Create();
		aes.Key = ms_key;
		return aes;
	}
}
