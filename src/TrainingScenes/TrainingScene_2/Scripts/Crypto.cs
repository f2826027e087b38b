using System;
using System.Text;

// Turns the hex text stored in the scripts back into the text it was made from (the App42 secret).
public static class Crypto {
	public static string Decrypt(string hex) {
		return Encoding.UTF8.GetString(Convert.FromHexString(hex));
	}
}
