/*
 * Signs DynamoDB JSON requests with AWS Signature Version 4 and sends them from a Unity scene,
 * then hands the finished WWW object to a caller's delegate. SendWWWRequest builds a canonical
 * request from fixed headers and the payload hash, and hashes it into the string to sign. It
 * derives a key through ComposeSigningKey's HMAC chain and puts the hex signature in an
 * Authorization header. The request then starts, and WaitForRequest, run as a coroutine, waits for
 * it, logs the response and calls the delegate. Awake records the instance that Instance returns,
 * and signing reads the access key fields set on it.
 */
namespace DDBHelper
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Security.Cryptography;
    using System.Text;
    using UnityEngine;

    /// <summary>
    /// A MonoBehaviour so it can start coroutines; Awake marks its GameObject to survive scene
    /// loads.
    /// </summary>
    public class DynamoDBHTTP : MonoBehaviour
    {
        // Constants
        public static readonly byte[] TerminatorBytes = Encoding.UTF8.GetBytes(Terminator);
        /// <summary>
        /// Basic ISO 8601 timestamp with no separators: four-digit year, month, day, a literal T,
        /// hour, minute, second and a literal Z.
        /// </summary>
        public const string ISO8601BasicDateTimeFormat = "yyyyMMddTHHmmssZ";
        public const string ISO8601BasicDateFormat = "yyyyMMdd";
        /// <summary>
        /// Scheme and Algorithm joined by a hyphen give "AWS4-HMAC-SHA256", the first line of the
        /// string to sign; Scheme also prefixes the secret for the first signing HMAC.
        /// </summary>
        public const string Scheme = "AWS4";
        public const string Algorithm = "HMAC-SHA256";
        public const string Terminator = "aws4_request";
        /// <summary>
        /// Set in Awake, so Instance returns null until an instance has woken, and the last one to
        /// wake replaces any earlier one.
        /// </summary>
        private static DynamoDBHTTP _instance;
        // The build carries no keys: the device's settings set them with the endpoint.
        public string AWS_ACCESS_KEY_ID;
        public string AWS_SECRET_ACCESS_KEY;
        [SerializeField]
        private string host = "dynamodb.us-east-2.amazonaws.com";
        [SerializeField]
        private string endpointUri = "https://dynamodb.us-east-2.amazonaws.com/";

        public DynamoDBHTTP()
        {
        }

        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
            _instance = this;
        }

        public static DynamoDBHTTP Instance()
        {
            return _instance;
        }

        /// <summary>
        /// GET maps to GetItem and PUT to PutItem; any other operation falls back to DescribeTable.
        /// The payload is both hashed and sent, so the signed body and the sent body are the same
        /// bytes. The method returns once the request starts, and the result arrives through
        /// onComplete.
        /// </summary>
        public void SendWWWRequest(DBOperation operation, string payload, OperationResultDelegate onComplete)
        {
            // AWS settings
            string service = "dynamodb";
            // Region and service feed the credential scope, the signing key and the Authorization
            // header.
            string region = "us-east-2";

            Dictionary<string, string> headers = new Dictionary<string, string>();
            // Create the Canonical Request
            // Get todays date
            DateTime GMTZero = DateTime.UtcNow;

            // Create the X-Amz-date header
            string amzdateHeader = "x-amz-date";
            // A single UtcNow reading feeds every date string, so the x-amz-date header, the scope
            // date and the key date cannot disagree even if the call spans midnight.
            string dateString = FormatDateTime(GMTZero, DynamoDBHTTP.ISO8601BasicDateTimeFormat);

            // Create the X-Amz-target header
            string amztargetHeader = "x-amz-target";
            string opCode = @"DescribeTable";
            switch (operation)
            {
                case DBOperation.GET:
                    opCode = @"GetItem";
                    break;
                case DBOperation.PUT:
                    opCode = @"PutItem";
                    break;
            }

            // Becomes the x-amz-target value; a GET, for example, gives DynamoDB_20120810.GetItem.
            string targetString = string.Format("DynamoDB_20120810.{0}", opCode);
            string method = "POST";

            // Create the Canonical Headers
            string canonicalHeaders = "content-type;host;" + amzdateHeader + ";" + amztargetHeader;

            // Concatenate the request payload
            HashAlgorithm sha256 = HashAlgorithm.Create("SHA-256");
            sha256.Initialize();
            byte[] payloadBytes = Encoding.UTF8.GetBytes(payload);
            sha256.Initialize();
            // Lowercase hex of the payload's SHA-256, always 64 characters; an empty payload still
            // yields a hash.
            var amzPayload = ToHex(sha256.ComputeHash(payloadBytes), true);
            // Layout: method, path "/", an empty query line, one "name:value" line per header, a
            // blank line, the signed header list, then the payload hash. Header names must be
            // lowercase and sorted the same way as in canonicalHeaders. Each value must match what
            // is sent in headers, or the server computes a different signature.
            string canonicalRequest = method +
                                        "\n" + "/" +
                                        "\n" + // query
                                        "\n" + @"content-type:" + @"application/x-amz-json-1.0" +
                                        "\n" + @"host:" + host +
                                        "\n" + @"x-amz-date:" + dateString +
                                        "\n" + @"x-amz-target:" + targetString +
                                        "\n\n" + canonicalHeaders +
                                        "\n" + amzPayload;
            Debug.Log(canonicalRequest);

            // Hash the Canonical Request
            sha256.Initialize();
            // The canonical request is hashed in turn, and its hex form becomes the last line of
            // the string to sign.
            var amzCanonicalRequest = ToHex(sha256.ComputeHash(Encoding.UTF8.GetBytes(canonicalRequest)), true);

            // Create the "String To Sign"
            string scopeString = string.Format(CultureInfo.InvariantCulture, "{0}/{1}/{2}/{3}",
                FormatDateTime(GMTZero, ISO8601BasicDateFormat), region, service, DynamoDBHTTP.Terminator);
            StringBuilder stringToSign = new StringBuilder();
            // Lines are the algorithm, the timestamp and the scope
            // (date/us-east-2/dynamodb/aws4_request); the hash is appended after with no trailing
            // newline.
            stringToSign.AppendFormat(
                CultureInfo.InvariantCulture,
                "{0}-{1}\n{2}\n{3}\n",
                DynamoDBHTTP.Scheme,
                DynamoDBHTTP.Algorithm,
                FormatDateTime(GMTZero, ISO8601BasicDateTimeFormat),
                scopeString);

            stringToSign.Append(amzCanonicalRequest);

            Debug.Log(stringToSign);

            // Compute the Signing Key
            byte[] signingKey = DynamoDBHTTP.ComposeSigningKey(
                    AWS_SECRET_ACCESS_KEY,
                    region, // region
                    FormatDateTime(GMTZero, ISO8601BasicDateFormat), // date
                    service); // service

            // Compute the Signature
            var signingBytes = HMACSignBinary(
                    Encoding.UTF8.GetBytes(stringToSign.ToString()),
                    signingKey);

            var hexEncodedSignature = ToHex(signingBytes, true);
            Debug.Log("encodedSignature = " + hexEncodedSignature);

            // Add the Signature header
            string authorizationHeader = "AWS4-HMAC-SHA256 Credential=" + AWS_ACCESS_KEY_ID + @"/" + 
                FormatDateTime(GMTZero, ISO8601BasicDateFormat) + @"/" + region + @"/" + service + "/aws4_request, SignedHeaders=" + canonicalHeaders + ", Signature=" + hexEncodedSignature;

            // Credential repeats the scope with the access key id, and SignedHeaders must equal
            // the list signed in the canonical request.
            headers.Add("Authorization", authorizationHeader);
            headers.Add("host", host);
            headers.Add(amzdateHeader, dateString);
            headers.Add(amztargetHeader, targetString);
            headers.Add("content-type", "application/x-amz-json-1.0");
            // These cache headers are outside SignedHeaders, so they are sent without affecting
            // the signature.
            headers.Add("Cache-Control", "no-cache, no-store, must-revalidate");
            headers.Add("Pragma", "no-cache");
            headers.Add("Expires", "0");
            // Passing body bytes makes WWW issue a POST, matching the method that was signed.
            WWW www = new WWW(endpointUri, Encoding.UTF8.GetBytes(payload), headers);

            // The coroutine runs on this component, so destroying its GameObject stops the wait
            // before onComplete runs.
            StartCoroutine(WaitForRequest(www, operation, onComplete));
        }
      
        public static string FormatDateTime(DateTime dt, string formatString)
        // Makes a string from the date time
        {
          // The invariant culture keeps ASCII digits and the Gregorian calendar whatever the
          // device locale.
          return dt.ToString(formatString, CultureInfo.InvariantCulture);
        } // makeISO8601Time

        /// <summary>
        /// Writes decimal values, each followed by ", "; bytes {1, 255} give "1, 255, ".
        /// </summary>
        public static string FormatBytes(byte[] bytes)
        {
          StringBuilder hexBuilder = new StringBuilder();
          foreach (var item in bytes)
          {
            hexBuilder.Append(item.ToString() + ", ");
          }

          return hexBuilder.ToString();
        }

        private static string ToHex(byte[] data, bool lowercase)
        {
          var sb = new StringBuilder();
          for (var i = 0; i < data.Length; i++)
          {
            // Two zero-padded digits per byte; {10, 255} gives "0aff" in lowercase or "0AFF"
            // otherwise.
            sb.Append(data[i].ToString(lowercase ? "x2" : "X2", CultureInfo.InvariantCulture));
          }
          return sb.ToString();
        }

        /// <summary>
        /// Chains four HMAC-SHA256 steps, each 32-byte result keying the next: "AWS4" plus the
        /// secret signs the date, then region, service and the terminator bytes in turn. The key
        /// therefore changes with each UTC day.
        /// </summary>
        public static byte[] ComposeSigningKey(
           string awsSecretAccessKey,
           string region,
           string date,
           string service)
        {
            char[] ksecret = null;

            try
            {
                ksecret = (DynamoDBHTTP.Scheme + awsSecretAccessKey).ToCharArray();

                byte[] hashDate = DynamoDBHTTP.HMACSignBinary(
                    Encoding.UTF8.GetBytes(date),
                    Encoding.UTF8.GetBytes(ksecret));

                byte[] hashRegion = DynamoDBHTTP.HMACSignBinary(
                    Encoding.UTF8.GetBytes(region),
                    hashDate);

                byte[] hashService = DynamoDBHTTP.HMACSignBinary(
                    Encoding.UTF8.GetBytes(service),
                    hashRegion);

                return DynamoDBHTTP.HMACSignBinary(
                    TerminatorBytes, hashService);
            }
            finally
            {
                if (ksecret != null)
                {
                    // Zeroes the char array holding the prefixed secret whether the chain returns
                    // or throws.
                    Array.Clear(ksecret, 0, ksecret.Length);
                }
            }
        
      }

    /// <summary>Sign data with SHA-256 using the given key.</summary>
    /// <param name="data">The data.</param>
    /// <param name="key">The key.</param>
    /// <returns>The signed data.</returns>
    public static byte[] HMACSignBinary(byte[] data, byte[] key)
        {
            // Null and empty inputs both throw ArgumentNullException, for the key and for the
            // data.
            if (key == null || key.Length == 0)
            {
                throw new ArgumentNullException("key", "Please specify a Secret Signing Key.");
            }

            if (data == null || data.Length == 0)
            {
                throw new ArgumentNullException("data", "Please specify data to sign.");
            }

            // Asks the framework for the algorithm by the name "HMACSHA256"; a null result means
            // the runtime has none under that name.
            var kha = KeyedHashAlgorithm.Create("HmacSHA256".ToUpper(CultureInfo.InvariantCulture));

            if (kha == null)
            {
                throw new InvalidOperationException("Please specify a KeyedHashAlgorithm to use.");
            }

            try
            {
                kha.Key = key;

                byte[] hmac = kha.ComputeHash(data);
                return hmac;
            }
            finally
            {
                // Clear runs after the hash is computed or on an exception, releasing the
                // algorithm's resources.
                kha.Clear();
            }
        }

        /// <summary>
        /// yield return www suspends until the download ends; the body and each response header are
        /// then logged, and the same WWW goes to onComplete, whose fields carry the status, body or
        /// error.
        /// </summary>
        IEnumerator WaitForRequest(WWW www, DBOperation operation, OperationResultDelegate onComplete)
        {
            yield return www;
            if (www != null)
            {
                Debug.Log("WWW Successful Response: " + www.text);
                foreach (KeyValuePair<string, string> header in www.responseHeaders)
                {
                    Debug.Log(header.ToString());
                }
            }

            if (onComplete != null)
            {
                onComplete(www);
            }
        } // WaitForRequest

    } // Class DynamoDBHTTP
} // namespace DDBHelper
