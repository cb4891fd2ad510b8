/*
 * Checks how DogUSB behaves when AppNox finds no key, meaning no records and an empty hardware id,
 * and checks that Crypt throws when it is given the wrong key.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using Cylatra.Authority;
using Cylatra.Tools;
using Xunit;

namespace Tests
{
    public class DogUSBTests
    {
        [Fact]
        public void WithNoKeyTheFirstReadIsSilentAndLaterOnesReportFalse()
        {
            List<bool> raised = new List<bool>();
            DogUSB.OnDogStatusChange = raised.Add;
            // The test expects no status event from the first read and exactly one false event
            // from the second.
            DogUSB.Instance.ReadDog(7);
            Assert.Empty(raised);
            DogUSB.Instance.ReadDog(7);
            Assert.Equal(new[] { false }, raised);
            Assert.Equal("", DogUSB.Instance.DogUser);
            Assert.Equal("", DogUSB.Instance.DoghardId);
            Assert.True(DogUSB.Instance.NetVerify);
        }

        [Fact]
        public void DecryptingWithTheWrongKeyThrows()
        {
            // 32 bytes are two whole 16-byte AES blocks, so the data passes the Base64 and
            // block-length checks and the exception has to come from the decryption itself.
            Assert.ThrowsAny<CryptographicException>(() => Crypt.DecryptString(Convert.ToBase64String(new byte[32]), "not the key"));
        }
    }
}
