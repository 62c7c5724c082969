/*
 * Returns the MD5 hash of a string's UTF-8 bytes as lowercase hexadecimal text.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine; 

public class Md5 : MonoBehaviour {

	public static string Md5Sum(string strToEncrypt)
    {
        UTF8Encoding   ue = new UTF8Encoding();
        byte[] bytes = ue.GetBytes(strToEncrypt);
       
        // Tiivistetään
        MD5CryptoServiceProvider md5 =  new MD5CryptoServiceProvider();
        byte[] hashBytes = md5.ComputeHash(bytes);
        md5.Clear();
       
        // Muutetaan tavutaulukko merkkijonoksi
        string hashString = "";
        for (int i=0; i < hashBytes.Length; i++)
        {
          // Each byte becomes two hex digits, zero-padded; for example, 10 becomes "0a". The 16
          // hash bytes give 32 characters.
          hashString += System.Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
        }
       
        //  Varmistus että hexanumero alkaa aina nolla
        return hashString.PadLeft(32, '0');
    
}
}
