/*
 * Checks that EncryptDES and DecryptDES round-trip a connection string under both an ASCII key and
 * a multibyte key. Also checks that DecryptDES returns text that was never encrypted unchanged, so
 * the stored string may be plain or encrypted.
 */
using AiVideoSystem.Common.Encryp;
using Xunit;

namespace AiVideoSystem.Tests
{
    public class EncryptUtilTests
    {
        [Fact]
        public void ConnectionStringSurvivesTheDesPair()
        {
            string plain = "Server=localhost;Database=aivideo;Uid=aivideo;Pwd=secret;";
            string coded = EncryptUtil.EncryptDES(plain, "YOUR_KEY");

            Assert.NotEqual(plain, coded);
            Assert.Equal(plain, EncryptUtil.DecryptDES(coded, "YOUR_KEY"));

            // 多字节字符的密钥
            string codedWide = EncryptUtil.EncryptDES(plain, "数据库密钥");
            Assert.NotEqual(plain, codedWide);
            Assert.Equal(plain, EncryptUtil.DecryptDES(codedWide, "数据库密钥"));
        }

        [Fact]
        public void PlainConnectionStringIsHandedBackUnchanged()
        {
            string plain = "Server=localhost;Database=aivideo;Uid=aivideo;Pwd=secret;";

            Assert.Equal(plain, EncryptUtil.DecryptDES(plain, "YOUR_KEY"));
        }
    }
}
