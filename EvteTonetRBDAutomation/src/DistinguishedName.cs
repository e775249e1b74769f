using System;
using System.Text;
using System.Text.RegularExpressions;
using EvteTo.net.RBDAutomation.Resources;

namespace EvteTo.net.RBDAutomation
{
	/// <summary>
	/// Utility class for Distinguished Names (DNs).
	/// </summary>
	public static class DistinguishedName
	{
		public const char Delimiter = '/';
		public const char KeyValueDelimiter = '=';
		public static readonly string LocalRootDn;
		public static readonly string RootDn;

		private const string _charRegex = @"[^&/=]|&eq;|&slash;|&amp;";
		private const string _keyRegex = @"([^&/=]|&eq;|&slash;|&amp;)+";
		private const string _valueRegex = @"([^&/=]|&eq;|&slash;|&amp;)*";
		private static readonly Regex _dnRegex;
		private static readonly string _rdnRegex;

		/// <summary>
		/// Constructs a new DN by appending a Rdn to an existing Dn.
		/// </summary>
		/// <param name="dn">The Rdn is appended to this Dn. The Dn can be any valid Dn. </param>
		/// <param name="key">An Rdn is a key-value pair string. The string will be encoded.</param>
		/// <param name="value">An Rdn is a key-value pair string. The string will be encoded.</param>
		/// <returns>A canonical form Dn: new Dn = existing Dn + encoded Rdn + "/".</returns>
		public static String AppendRdn(String dn, string key, String value)
		{
			// The dn is copied as is, so it should already end with the delimiter. AppendRdn("/",
			// "Local", "") gives "/Local=/".
			StringBuilder newDn = new StringBuilder(dn);
			newDn.Append((EncodeToken(key)));
			newDn.Append(KeyValueDelimiter);
			newDn.Append((EncodeToken(value)));
			newDn.Append(Delimiter);
			return newDn.ToString();
		}

		/// <summary>Decodes a Dn token from its encoded form to plain text form.</summary>
		/// <param name="encodedString">The encoded string.</param>
		/// <returns>A canonical form Dn token.</returns>
		public static String DecodeToken(String encodedString)
		{
			StringBuilder plainString = new StringBuilder(encodedString);
			plainString.Replace("&eq;", KeyValueDelimiter.ToString());
			plainString.Replace("&slash;", (Delimiter.ToString()));
			// &amp; is decoded last, so an encoded literal "&eq;" ("&amp;eq;") comes back as
			// "&eq;" and not as "=".
			plainString.Replace("&amp;", "&");
			return plainString.ToString();
		}

		/// <summary> Encodes a Dn token from its plain text form to an encoded form.</summary>
		/// <param name="plainString">The plain Dn token string.</param>
		/// <returns>An encoded Dn token.</returns>
		public static String EncodeToken(String plainString)
		{
			StringBuilder encodedString = new StringBuilder(plainString);
			// & must be escaped first. Otherwise the & inside "&eq;" and "&slash;" would be
			// escaped again: "a=b" would become "a&amp;eq;b" instead of "a&eq;b".
			encodedString.Replace("&", "&amp;");
			encodedString.Replace(KeyValueDelimiter.ToString(), "&eq;");
			encodedString.Replace(Delimiter.ToString(), "&slash;");
			return encodedString.ToString();
		}

		/// <summary>Returns the Connection Dn from a plain Dn.</summary>
		/// <param name="dn">Input Distinguish Name</param>
		/// <returns></returns>
		public static String GetConnectionDn(String dn)
		{
			String[][] tokens = TokenizeDn(dn);
			if (tokens.Length == 0)
			{
				// The root Dn "/" has no Rdn, so there is no connection to return.
				throw new IndexOutOfRangeException("dn");
			}

			// Tokens come back decoded and must be encoded again. "/Local=/Rule=x/" gives
			// "/Local=/".
			StringBuilder connectionDn = new StringBuilder(RootDn);
			connectionDn.Append((EncodeToken(tokens[0][0])));
			connectionDn.Append(KeyValueDelimiter);
			connectionDn.Append((EncodeToken(tokens[0][1])));
			connectionDn.Append(Delimiter);
			return connectionDn.ToString();
		}

		/// <summary>
		/// Returns the "parent Dn" of a plain Dn. By the "parent Dn" definition 
		/// in this Dn implementation, the parent Dn of a Dn is the Dn 
		/// shortened by one Rdn.
		/// 
		/// It may be confusing in a few cases though:
		/// <ul>
		///  <li>When the "parent Dn" of a Root Dn is queried.</li>
		///  <li>When "does-not-exist" or Local is the first Rdn of a connection 
		///      Dn.</li>
		/// </ul>
		/// RULES:
		/// <ul>
		///  <li>The "parent Dn" of a Root Dn is defined to be the Root Dn 
		///      itself.</li>
		///  <li>If "does-not-exist" or "Local" is the first Rdn of a connection 
		///      Dn, they are considered also as a Root Dn.</li>
		/// </ul>
		/// EXAMPLES: 
		/// <ul>
		///  <li>GetParentDn("/") returns "/"</li>
		///  <li>GetParentDn("/Local=/") returns "/"</li>
		///  <li>GetParentDn("/Local=/Rule=Distinguish Name Test/") returns 
		///      "/Local=/" </li>
		/// </ul> 
		/// </summary>
		/// <param name="dn"></param>
		/// <returns></returns> 
		public static String GetParentDn(String dn)
		{
			StringBuilder parentDn = new StringBuilder(RootDn);
			String[][] tokens = TokenizeDn(dn);
			// The loop stops before the last Rdn, so "/" and "/Local=/" both give "/".
			for (int i = 0; i < tokens.Length - 1; ++i)
			{
				String[] token = tokens[i];
				parentDn.Append((EncodeToken(token[0])));
				parentDn.Append(KeyValueDelimiter);
				parentDn.Append((EncodeToken(token[1])));
				parentDn.Append(Delimiter);
			}

			return parentDn.ToString();
		}

		/// <summary>
		/// Returns the parent DN of the plain DN that the RDN key's value 
		/// indicates.
		/// </summary>
		/// <param name="dn"></param>
		/// <param name="parentKey"></param>
		/// <returns></returns>
		public static String GetParentDn(String dn, String parentKey)
		{
			StringBuilder parentDn = new StringBuilder(RootDn);
			String[][] tokens = TokenizeDn(dn);
			for (int i = 0; i < tokens.Length; i++)
			{
				String[] token = tokens[i];
				parentDn.Append((EncodeToken(token[0])));
				parentDn.Append(KeyValueDelimiter);
				parentDn.Append((EncodeToken(token[1])));
				parentDn.Append(Delimiter);
				// Keys are compared after decoding, with exact case-sensitive equality. The result
				// includes the matching Rdn: GetParentDn("/Local=/Rule=a/Item=b/", "Rule") gives
				// "/Local=/Rule=a/".
				if (token[0] == parentKey)
				{
					// found the key 
					return parentDn.ToString();
				}
			}

			// didn't find the key
			return null;
		}

		/// <summary>
		/// Returns the decoded key of the last RDN in a Dn. The RDN is always
		/// the last key-value pair.
		/// 
		/// RULE: if a Dn does not have an RDN, the method returns null.
		/// </summary>
		/// <param name="dn">Input Distinguish Name</param>
		/// <returns></returns>
		public static String GetRdnKey(String dn)
		{
			String[][] tokens = TokenizeDn(dn);
			if (tokens.Length <= 0)
			{
				return null;
			}
			// The key comes back decoded. The root "/" yields null here; an empty or null dn
			// throws instead.
			return tokens[tokens.Length - 1][0];
		}

		/// <summary>
		/// Returns the decoded value of the last RDN in a Dn. The RDN is always
		/// the last key-value pair.
		/// 
		/// RULE: if a Dn does not have an RDN, the method returns null.
		/// </summary>
		/// <param name="dn"></param>
		/// <returns></returns>
		public static String GetRdnValue(String dn)
		{
			String[][] tokens = TokenizeDn(dn);
			if (tokens.Length <= 0)
			{
				return null;
			}
			return tokens[tokens.Length - 1][1];
		}

		/// <summary>
		/// Returns the decoded value of the key in a plain Dn. If the key is 
		/// not present, the method returns null.
		/// 
		/// If there are multiple keys, the first one found returns.
		/// RULE: if a Dn does not have the specified key, the method returns 
		/// null.
		/// </summary>
		/// <param name="dn"></param>
		/// <param name="key"></param>
		/// <returns></returns>
		public static String GetRdnValue(String dn, String key)
		{
			String[][] tokens = TokenizeDn(dn);
			foreach (String[] token in tokens)
			{
				if (token[0] == key)
				{
					return token[1];
				}
			}
			return null;
		}

		/// <summary>
		/// Evaluates if a string is a valid Dn in canonical form.
		/// </summary>
		/// <param name="str">An input string.</param>
		/// <returns></returns>
		public static bool IsDistinguishedName(String str)
		{
			// A valid Dn starts with '/' and every Rdn is "key=value/". The key needs at least one
			// character, the value may be empty, so "/" and "/Local=/" match. A null str throws
			// ArgumentNullException.
			return _dnRegex.IsMatch(str);
		}

		/// <summary>
		/// Determine if a plain Dn belongs to a connection.
		/// </summary> 
		/// <param name="dn">A plain Dn.</param>
		/// <param name="connectionKey">Could be "vpx," "vws," and "Local," 
		/// representing a VirtualCenter server connection, a 
		/// VirtualWorkstation connection, and a Local machine's folder, 
		/// respectively. When connectionKey==null, this method matches all 
		/// types of connections.</param>
		/// <param name="connectionValue">A connection value that identifies
		/// the connection. When connectionValue==null, this method matches
		/// all connection values.
		/// </param>
		/// <returns></returns>
		public static bool IsOnConnection(String dn, String connectionKey, String connectionValue)
		{
			if (dn == null)
			{
				throw new ArgumentNullException();
			}

			String[][] tokens = TokenizeDn(dn);
			if (tokens.Length == 0)
			{
				throw new IndexOutOfRangeException();
			}

			// A null connectionKey or connectionValue acts as a wildcard. Only the decoded first
			// Rdn is compared.
			if (connectionKey != null && connectionKey != tokens[0][0])
			{
				return false;
			}

			if (connectionValue != null)
			{
				return (connectionValue == tokens[0][1]);
			}

			return true;
		}

		/// <summary>
		/// Parses a plain Dn and separate it into key-value pair tokens. 
		/// The key and the value of each token are already decoded.
		/// 
		/// PRE:  Assumes "dn" has already been validated as valid DN in 
		///       canonical form.
		/// POST: Returns array of key-value pair tokens with each token decoded.
		/// </summary>
		/// <param name="dn">A plain Dn.</param>
		/// <returns>An array containing each element a 2-element array. Thus, 
		/// the result is an array of an array of strings.</returns>
		private static String[][] TokenizeDn(String dn)
		{
			if (dn == null)
			{
				throw new ArgumentNullException("dn");
			}

			if (dn.Length == 0)
			{
				// An empty string is rejected and not treated as the root "/".
				throw new FormatException();
			}

			// Test that Dn starts and ends with delimiter.
			if (dn[0] != Delimiter || dn[dn.Length - 1] != Delimiter)
			{
				throw new FormatException();
			}

			// Split the DN string into RDNs by ignoring the first and last 
			// delimiters.
			String[] rdns = dn.Split(Delimiter);

			// Note: The length of "rdns" is equal to the length of "tokens" plus 
			//       two.

			String[][] tokens = new String[rdns.Length - 2][];

			// Extract the key and value from each RDN
			for (int i = 0; i < rdns.Length; i++)
			{
				String rdn = rdns[i];
				// Skip the first and last empty strings derived from adding 
				// Dn delimiters at the start and end of the entity Dn string.
				if (i != 0 && i != rdns.Length - 1)
				{
					// "/a=1/b=2/" splits into ["", "a=1", "b=2", ""], so rdns[i] maps to tokens[i
					// - 1]. "/" splits into two empty strings and gives no tokens.
					String[] token = rdns[i].Split(KeyValueDelimiter);
					// The split on '=' happens before decoding, so an encoded "&eq;" never splits.
					// A bare '=' in a value, a missing '=', or an empty Rdn from "//" throws
					// FormatException.
					if (token.Length != 2)
					{
						throw (new FormatException(string.Format(Strings.Sdk_Types_10_DistinguishedName_BadRdn, rdn)));
					}
					token[0] = DecodeToken(token[0]);
					token[1] = DecodeToken(token[1]);
					tokens[i - 1] = token;
				}
			}

			return tokens;
		}

		static DistinguishedName()
		{
			_rdnRegex = _keyRegex + KeyValueDelimiter + _valueRegex + Delimiter;
			// Order matters: _rdnRegex is used by _dnRegex, and RootDn must be set before
			// AppendRdn builds LocalRootDn ("/Local=/").
			_dnRegex = new Regex("^" + Delimiter + "(" + _rdnRegex + ")*$", RegexOptions.CultureInvariant);
			RootDn = Delimiter.ToString();
			LocalRootDn = AppendRdn(RootDn, "Local", "");
		}
	}
}
