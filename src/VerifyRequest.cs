using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Signs an access token with the fixed key, so the backend and matchmaking can tell a token the
/// client itself issued the request with. The token is HMAC-SHA256 in lowercase hex.
/// </summary>
public class VerifyRequest
{
	private readonly byte[] m_key;

	public VerifyRequest(string key)
	{
		m_key = Encoding.UTF8.GetBytes(key);
	}

	public string GetToken(string accessToken)
	{
		using (HMACSHA256 hmac = new HMACSHA256(m_key))
		{
			byte[] hash = hmac.ComputeHash(Encoding.UTF8.GetBytes(accessToken));
			StringBuilder token = new StringBuilder(hash.Length * 2);
			foreach (byte b in hash)
			{
				token.Append(b.ToString("x2"));
			}
			return token.ToString();
		}
	}
}
