/*
 * Turns one hex key string into keys for the anti-cheat obscured types and for DES string
 * encryption. Initialize parses the hex into bytes and walks them with a running offset, giving
 * each obscured type a slice of the size it needs. It then takes two 16-byte slices for prefs and
 * strings, and two 8-byte DES keys. Encrypt and Decrypt wrap the DES byte methods in Base64; the
 * encrypted output starts with the IV, which decryption reads back. HashSHA256 is a separate
 * static helper.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Linq;
using System.IO;
using System.Security.Cryptography;

public class CryptoController : Singleton<CryptoController> {
    /// <summary>
    /// Parsed from stringKey. Every slice is read in a fixed order, so reordering or resizing one
    /// shifts every key after it.
    /// </summary>
    private byte[] bytesKey;
    //Make sure to change key branch per project
	public string stringKey  = "00112233445566778899aabbccddeeff00112233445566778899aabbccddeeff00112233445566778899aabbccddeeff00112233445566778899aabbccddeeff00112233445566778899aabbccddeeff00112233445566778899aabbccddeeff00112233445566778899aabbccddeeff00112233445566778899aabbccddeeff";
    /// <summary>
    /// bytes1 is the DES key used for both encryption and decryption.
    /// </summary>
    private byte[] bytes1, bytes2;

    private void Awake()
    {
        Initialize();
    }

    // Initialization
    private void Initialize()
    {
        // build bytesKey from key string converting each 2 chars (as HEX) into single byte
        bytesKey = GetBytesFromHexString(stringKey);

        // Slices use 65 bytes for the obscured types, 32 for prefs and strings and 16 for the two
        // DES keys, so the hex string must give at least 113 bytes (226 digits). Otherwise
        // BitConverter or Array.Copy throws.
        int offset = 0;

        ObscuredBool.SetNewCryptoKey(bytesKey[offset]);
        ++offset;

        ObscuredByte.SetNewCryptoKey(bytesKey[offset]);
        ++offset;

        ObscuredChar.SetNewCryptoKey(BitConverter.ToChar(bytesKey, offset));
        offset += sizeof(char);

        // The decimal and double keys take eight bytes each, while the float key takes four.
        ObscuredDecimal.SetNewCryptoKey(BitConverter.ToInt64(bytesKey, offset));
        offset += sizeof(long);

        ObscuredDouble.SetNewCryptoKey(BitConverter.ToInt64(bytesKey, offset));
        offset += sizeof(long);

        ObscuredFloat.SetNewCryptoKey(BitConverter.ToInt32(bytesKey, offset));
        offset += sizeof(int);

        ObscuredInt.SetNewCryptoKey(BitConverter.ToInt32(bytesKey, offset));
        offset += sizeof(int);

        ObscuredLong.SetNewCryptoKey(BitConverter.ToInt64(bytesKey, offset));
        offset += sizeof(long);

        ObscuredQuaternion.SetNewCryptoKey(BitConverter.ToInt32(bytesKey, offset));
        offset += sizeof(int);

        ObscuredSByte.SetNewCryptoKey((sbyte)bytesKey[offset]);
        ++offset;

        ObscuredShort.SetNewCryptoKey(BitConverter.ToInt16(bytesKey, offset));
        offset += sizeof(short);

        ObscuredUInt.SetNewCryptoKey(BitConverter.ToUInt32(bytesKey, offset));
        offset += sizeof(uint);

        ObscuredULong.SetNewCryptoKey(BitConverter.ToUInt64(bytesKey, offset));
        offset += sizeof(ulong);

        ObscuredUShort.SetNewCryptoKey(BitConverter.ToUInt16(bytesKey, offset));
        offset += sizeof(ushort);

        ObscuredVector2.SetNewCryptoKey(BitConverter.ToInt32(bytesKey, offset));
        offset += sizeof(int);

        ObscuredVector3.SetNewCryptoKey(BitConverter.ToInt32(bytesKey, offset));
        offset += sizeof(int);

        // Prefs and strings each get a 16-byte slice, copied into the same buffer one after the
        // other.
        int length = 16;

        // extracting 16 bytes and converting them to string for prefs encryption
        var hashedDeviceId = new byte[length];

        Array.Copy(bytesKey, offset, hashedDeviceId, 0, length);
        offset += length;

        ObscuredPrefs.SetNewCryptoKey(hashedDeviceId.ToString());

        // extracting another 16 bytes and converting them to string for string encryption
        Array.Copy(bytesKey, offset, hashedDeviceId, 0, length);
        offset += length;

        ObscuredString.SetNewCryptoKey(hashedDeviceId.ToString());

        // obtaining key bytes to use with DES algo
        length = new DESCryptoServiceProvider().BlockSize / 8; // 64 bit / 8 = 8 bytes

        bytes1 = new byte[length];
        bytes2 = new byte[length];
        Array.Copy(bytesKey, offset, bytes1, 0, length);
        offset += length;

        Array.Copy(bytesKey, offset, bytes2, 0, length);
        offset += length;
    }

    private static byte[] GetBytes(string str)
    {
        // Copies the raw UTF-16 code units, two bytes per char, so "ab" gives 4 bytes.
        var bytes = new byte[str.Length * sizeof(char)];
        Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
        return bytes;
    }

    private static byte[] GetBytesFromHexString(string hex)
    {
        // Parses the two characters at each even index as one hex byte, so "0aff" gives 0x0A,
        // 0xFF. An odd-length string throws on the last Substring.
        return Enumerable.Range(0, hex.Length)
                     .Where(x => x % 2 == 0)
                     .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
                     .ToArray();
    }

    public string Encrypt(string stringToEncrypt)
    {
        return Convert.ToBase64String(EncryptToBytes(stringToEncrypt));
    }

    public byte[] EncryptToBytes(string stringToEncrypt)
    {
        // Null or empty input gives an empty array, so Encrypt returns an empty Base64 string.
        if (string.IsNullOrEmpty(stringToEncrypt)) return new byte[0];
        var bytesToEncrypt = System.Text.Encoding.UTF8.GetBytes(stringToEncrypt);

        using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
        {
            des.Key = bytes1;
            des.Mode = CipherMode.CBC;
            des.Padding = PaddingMode.PKCS7;

            using (MemoryStream msEncrypt = new MemoryStream())
            {
                // Reading des.IV makes the provider generate a random IV. Writing it first lets
                // DecryptFromBytes recover it. A 5-byte input yields 8 IV bytes plus one 8-byte
                // padded block, 16 bytes in all.
                msEncrypt.Write(des.IV, 0, des.IV.Length);

                using (var cryptoTransform = des.CreateEncryptor())
                {
                    var buffer = cryptoTransform.TransformFinalBlock(bytesToEncrypt, 0, bytesToEncrypt.Length);
                    msEncrypt.Write(buffer, 0, buffer.Length);
                }

                return msEncrypt.ToArray();
            }
        }
    }

    public string Decrypt(string encryptedString)
    {
        if (string.IsNullOrEmpty(encryptedString)) return string.Empty;
        // Text that is not valid Base64 makes Convert throw a FormatException.
        return DecryptFromBytes(Convert.FromBase64String(encryptedString));
    }

    public string DecryptFromBytes(byte[] encryptedBytes)
    {
        if (encryptedBytes == null || encryptedBytes.Length == 0) return string.Empty;

        // Create a DESCryptoServiceProvider object
        // with the specified key.
        using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
        {
            des.Key = bytes1;
            des.Mode = CipherMode.CBC;
            des.Padding = PaddingMode.PKCS7;

            // obtaining IV from bytes
            var IV = new byte[des.IV.Length];
            // The first 8 bytes are the IV and the rest is ciphertext. Input shorter than the IV
            // throws in Array.Copy; a wrong key or corrupted data normally fails the PKCS7 padding
            // check with a CryptographicException.
            Array.Copy(encryptedBytes, 0, IV, 0, IV.Length);
            des.IV = IV;

            using (var cryptoTransform = des.CreateDecryptor())
            {
                var bytes = cryptoTransform.TransformFinalBlock(encryptedBytes, des.IV.Length, encryptedBytes.Length - des.IV.Length);
                return System.Text.Encoding.UTF8.GetString(bytes);
            }
        }
    }

    public static string HashSHA256(string strToEncrypt)
    {
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(strToEncrypt);
        byte[] buffer;
        SHA256Managed sha256managed = new SHA256Managed();
        buffer = sha256managed.ComputeHash(bytes);
        // BitConverter gives pairs joined by dashes, such as "AB-CD"; removing the dashes and
        // lowercasing yields 64 hex characters.
        return BitConverter.ToString(buffer).Replace("-", string.Empty).ToLower();
    }
}
