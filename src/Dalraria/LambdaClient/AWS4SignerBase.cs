/*
 * Shared parts of AWS Signature Version 4: the SHA-256 hash, hex strings, the canonical request,
 * the scope and the derived signing key. The subclass puts them together into a signature.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Dalraria.LambdaClient
{
	public abstract class AWS4SignerBase
	{
		public const string Scheme = "AWS4";
		public const string Algorithm = "HMAC-SHA256";
		public const string Terminator = "aws4_request";
		public const string ISO8601BasicFormat = "yyyyMMddTHHmmssZ";
		public const string DateStringFormat = "yyyyMMdd";

		public Uri EndpointUri { get; set; }
		public string HttpMethod { get; set; }
		public string Service { get; set; }
		public string Region { get; set; }

		// A new instance each time, as a hash object must not be shared between threads.
		public static HashAlgorithm CanonicalRequestHashAlgorithm
		{
			get { return SHA256.Create(); }
		}

		public static string ToHexString(byte[] data, bool lowercase)
		{
			string hex = BitConverter.ToString(data).Replace("-", string.Empty);
			return lowercase ? hex.ToLowerInvariant() : hex;
		}

		protected static string SortedHeaderNames(IDictionary<string, string> headers)
		{
			return string.Join(";", headers.Keys.Select(k => k.ToLowerInvariant()).OrderBy(k => k, StringComparer.Ordinal));
		}

		protected static string CanonicalHeaders(IDictionary<string, string> headers)
		{
			// Lowercase names in order, values trimmed with inner runs of spaces made one.
			return string.Concat(headers.OrderBy(h => h.Key.ToLowerInvariant(), StringComparer.Ordinal)
				.Select(h => h.Key.ToLowerInvariant() + ":" + string.Join(" ", h.Value.Split(' ', StringSplitOptions.RemoveEmptyEntries)) + "\n"));
		}

		protected static string CanonicalPath(Uri uri)
		{
			// Each segment of the already escaped path is escaped once more, as for every service but S3.
			string path = uri.AbsolutePath;
			return path.Length == 0 ? "/" : string.Join("/", path.Split('/').Select(Uri.EscapeDataString));
		}

		// The query goes in as given: the only caller passes none.
		protected string CanonicalRequest(string queryParameters, IDictionary<string, string> headers, string bodyHash)
		{
			return this.HttpMethod + "\n" + CanonicalPath(this.EndpointUri) + "\n" + queryParameters + "\n"
				+ CanonicalHeaders(headers) + "\n" + SortedHeaderNames(headers) + "\n" + bodyHash;
		}

		protected static byte[] Hash(string text)
		{
			return CanonicalRequestHashAlgorithm.ComputeHash(Encoding.UTF8.GetBytes(text));
		}

		protected static byte[] KeyedHash(byte[] key, string text)
		{
			return new HMACSHA256(key).ComputeHash(Encoding.UTF8.GetBytes(text));
		}

		protected byte[] DeriveSigningKey(string secretKey, string dateStamp)
		{
			byte[] key = KeyedHash(Encoding.UTF8.GetBytes(Scheme + secretKey), dateStamp);
			key = KeyedHash(key, this.Region);
			key = KeyedHash(key, this.Service);
			return KeyedHash(key, Terminator);
		}
	}
}
