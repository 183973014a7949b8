using System;
using System.Text;

namespace EvlaFen.Common
{
  /// <summary>
  /// The encoding of project files, registry values and the access code. The text's UTF-8 bytes
  /// are mixed with a key stream made from the two ids and written as Base64, so the output is
  /// plain text and the round trip is exact. Decrypt throws on a text that is not its output.
  /// </summary>
  public class Encryption
  {
    private readonly int _EncryptionId1;
    private readonly int _EncryptionId2;

    public Encryption() : this(17, 59) { }

    public Encryption(int encryptionId1, int encryptionId2)
    {
      _EncryptionId1 = encryptionId1;
      _EncryptionId2 = encryptionId2;
    }

    public string Encrypt(string text)
    {
      return Convert.ToBase64String(Mix(Encoding.UTF8.GetBytes(text)));
    }

    public string Decrypt(string text)
    {
      return new UTF8Encoding(false, true).GetString(Mix(Convert.FromBase64String(text)));
    }

    private byte[] Mix(byte[] data)
    {
      byte[] result = new byte[data.Length];
      uint state = (uint)(_EncryptionId1 * 7919 + _EncryptionId2 * 104729 + 1);
      for (int i = 0; i < data.Length; i++)
      {
        state = state * 1103515245 + 12345;
        result[i] = (byte)(data[i] ^ (byte)(state >> 16));
      }
      return result;
    }
  }
}
