/*
 * Returns the SHA-1 hash of a string's UTF-8 bytes as lowercase hex: 40 characters for SHA-1's 20
 * bytes.
 */
using System;
using UnityEngine;
using System.Security.Cryptography;
using System.Text;

namespace Zenletia.Support
{
    public class HashUtil
    {
        public static string digest(string input)
        {
			SHA1 sha = new SHA1CryptoServiceProvider();
			var hash =  sha.ComputeHash(Encoding.UTF8.GetBytes(input));

			return ConvertStringToHex(hash);
        }
			
		/// <summary>
		/// Each byte becomes two lowercase hex digits, e.g. 10 becomes "0a"; the detour through a
		/// decimal string yields the same number.
		/// </summary>
		static string ConvertStringToHex(byte[] ba )
		{
			StringBuilder sb = new StringBuilder();
			foreach(byte b in  ba)
			{
				int intByte = (int)b;
				sb.Append(string.Format("{0:x2}", Convert.ToUInt32(intByte.ToString()) ) );
			}

			return sb.ToString();
		}
    }
}
