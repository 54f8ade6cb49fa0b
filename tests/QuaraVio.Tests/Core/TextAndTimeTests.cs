/*
 * Round-trips text through Encrypter, once with AES and once with no encryption. Separately, it
 * formats a DateTime as a minutes, seconds and milliseconds race time and parses that text back.
 */
using System;
using QuaraVio.Core.Util;
using QuaraVio.Core.Util.Cryptography;
using QuaraVio.NitroChimpWT.Utils.Cryptography;
using Xunit;

namespace QuaraVio.Tests.Core
{
    /// <summary>C11 and C12: encrypted text and race times.</summary>
    public class TextAndTimeTests
    {
        [Fact]
        public void C11_AesTextDecryptsBackAndOtherTypesPassThrough()
        {
            EncrypterBase encrypter = new Encrypter();

            string cipher = encrypter.Encrypt(EncryptionType.AES, "best lap 01:02.345");

            Assert.NotEqual("best lap 01:02.345", cipher);
            Assert.Equal("best lap 01:02.345", encrypter.Decrypt(EncryptionType.AES, cipher));
            Assert.Equal("plain", encrypter.Encrypt(EncryptionType.None, "plain"));
            // Ciphertext that is not valid Base64, here containing a space and "!", is expected to
            // throw FormatException.
            Assert.Throws<FormatException>(() => encrypter.Decrypt(EncryptionType.AES, "not base64!"));
        }

        [Fact]
        public void C12_ARaceTimeFormatsAndParsesBack()
        {
            DateTime lap = DateTime.MinValue.AddMinutes(3).AddSeconds(7).AddMilliseconds(45);

            Assert.Equal("03:07.045", lap.ConvertToShortStopWatchString());
            Assert.Equal(lap, "03:07.045".ConvertFromShortStopWatchString());
            // Text without the full zero-padded mm:ss.fff shape parses to DateTime.MinValue
            // instead of throwing.
            Assert.Equal(DateTime.MinValue, "3:07".ConvertFromShortStopWatchString());
        }
    }
}
