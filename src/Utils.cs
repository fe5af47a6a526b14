using System;
using System.Security.Cryptography;
using System.Text;

public static class Utils {
	// Hash stable d'une chaîne : MD5 en hexadécimal minuscule
	public static string ToHash(string s) {
		// The same text always gives the same 32 characters. A null s throws in Encoding.GetBytes.
		byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(s));
		return Convert.ToHexString(hash).ToLowerInvariant();
	}
}
