using System;
using System.Text;

// Without the key the App42 secret is not recovered: Decrypt only turns the hex text into its bytes, read as UTF-8.
public static class Crypto
{
	/// <summary>
	/// The input must be even-length hex; otherwise FromHexString throws FormatException.
	/// </summary>
	public static string Decrypt(string hex)
	{
		return Encoding.UTF8.GetString(Convert.FromHexString(hex));
	}
}
