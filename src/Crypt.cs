using System;
using System.Security.Cryptography;
using System.IO;
using System.Text;


/// <summary>
/// Encrypts strings to Base64 and back with a fixed key and IV built into the code.
/// </summary>
public class Crypt
{

    static byte[] rgbIV = System.Text.Encoding.ASCII.GetBytes("IV_PLACEHOLDER__");


    static byte[] key = System.Text.Encoding.ASCII.GetBytes("KEY_PLACEHOLDER_KEY_PLACEHOLDER_");


	public static string EncryptString(string ClearText) {
        // Empty input gives empty output in both directions, without touching the cipher.
        if(!(ClearText == string.Empty)) {

            byte[] clearTextBytes = System.Text.Encoding.UTF8.GetBytes(ClearText);
            MemoryStream ms = new MemoryStream();
            // The default symmetric algorithm takes this 32 byte key and 16 byte IV; decryption
            // only works with the same algorithm and values.
            SymmetricAlgorithm rijn = SymmetricAlgorithm.Create();
            CryptoStream cs = new CryptoStream(ms, rijn.CreateEncryptor(key, rgbIV), CryptoStreamMode.Write);
            cs.Write(clearTextBytes, 0, clearTextBytes.Length);
            // Closing the CryptoStream writes the final padded block; reading ms any earlier would
            // return shortened ciphertext.
            cs.Close();
            string retStr = System.Convert.ToBase64String(ms.ToArray());
            ms.Close();
            return(retStr);

        } else {
            
			return(string.Empty);

		}
	
    }

	public static string DecryptString(string EncryptedText) {
        if(!(EncryptedText == string.Empty)) {

            //declare a byte array to hold our bytes
            byte[] encryptedTextBytes = System.Convert.FromBase64String(EncryptedText);

            //create a memory stream to make the process easier
            MemoryStream ms = new MemoryStream();

            //create the class that deals with Encryption
            SymmetricAlgorithm rijn = SymmetricAlgorithm.Create();

            //create a Write Mode CryptoStream
            CryptoStream cs = new CryptoStream(ms, rijn.CreateDecryptor(key, rgbIV), CryptoStreamMode.Write);

            //write our encrypted text into the CryptoStream
            cs.Write(encryptedTextBytes, 0, encryptedTextBytes.Length);

            //close the CryptStream
            cs.Close();

            //create Return String by converting our decrytped memory stream back to string
            string retStr = Encoding.UTF8.GetString(ms.ToArray());

            //close the MemoryStream
            ms.Close();

            //return the results
            return(retStr);

        } else {

            //return empty string
            return(string.Empty);
        
        }
	}
}
