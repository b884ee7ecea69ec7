/*
 * On Start, salts and hashes a fixed sample password and logs the hash and salt strings.
 * GetHashAndSalt hashes the UTF-8 password with SHA-1, draws 8 random non-zero salt bytes, appends
 * them to that 20-byte hash and hashes the 28-byte result again. Both outputs are lowercase hex:
 * 40 characters for the hash and 16 for the salt.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace SaltedHash
{
	internal class EncryptTest : MonoBehaviour
	{
		public void Start()
		{
			string hash = string.Empty;
			string salt = string.Empty;

			GetHashAndSalt( "Password1", out hash, out salt );
			Debug.Log( string.Format( "Hashed password and salt: {0}, Salt: {1}", hash, salt ) );
		}

		static void GetHashAndSalt( string password, out string hash, out string salt )
		{
			HashAlgorithm algorithm = new SHA1Managed();

			byte[] plainText = Encoding.UTF8.GetBytes( password );
			byte[] plainTextHash = algorithm.ComputeHash( plainText );

			// Generate salt bytes
			byte[] saltBytes = new byte[8];
			RNGCryptoServiceProvider provider = new RNGCryptoServiceProvider();
			// A new salt is drawn on every call, so the same password yields a different hash each
			// run.
			provider.GetNonZeroBytes( saltBytes );

			// Combine salt and plain text hash
			byte[] plainTextWithSaltBytes = new byte[plainTextHash.Length + saltBytes.Length];
			Array.Copy( plainTextHash, plainTextWithSaltBytes, plainTextHash.Length );
			Array.Copy( saltBytes, 0, plainTextWithSaltBytes, plainTextHash.Length, saltBytes.Length );

			byte[] hashWithSaltBytes = algorithm.ComputeHash( plainTextWithSaltBytes );

			// Convert result into a string
			StringBuilder hashBuilder = new StringBuilder();
			foreach( byte hashBuilderVar in hashWithSaltBytes )
			{
				hashBuilder.Append( hashBuilderVar.ToString( "x2" ).ToLower() );
			}

			// Convert salt bytes into a string
			StringBuilder saltBuilder = new StringBuilder();
			foreach( byte saltBytevar in saltBytes )
			{
				saltBuilder.Append( saltBytevar.ToString( "x2" ).ToLower() );
			}

			hash = hashBuilder.ToString();
			salt = saltBuilder.ToString();
		}
	}
}
