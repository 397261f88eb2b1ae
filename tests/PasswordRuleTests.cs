/*
 * Tests the PIN check against a service file and the two password rule sets of PasswordValidator.
 */
using System.IO;
using System.Xml.Serialization;
using Ralsatra.GalteLin.Services;
using Xunit;

namespace Ralsatra.GalteLin.Tests
{
    public class PasswordRuleTests
    {
        [Fact]
        public void PinsAreCheckedAgainstTheServiceFile()
        {
            IPinValidationService pins = new TestHost().Resolve<IPinValidationService>();
            // The file is built from GetHashedPin output, so the test holds whatever hashing the
            // service uses. The second Password element has index 2, so indexes count from one.
            string xml = "<ServiceLoginData Type=\"Service\" Class=\"A\"><Password>" + pins.GetHashedPin("1111") + "</Password><Password>" + pins.GetHashedPin("2222") + "</Password></ServiceLoginData>";
            ServiceLoginData serviceFile = (ServiceLoginData)new XmlSerializer(typeof(ServiceLoginData)).Deserialize(new StringReader(xml));

            Assert.Equal("Service", serviceFile.Type);
            Assert.True(pins.IsPinValid("2222", serviceFile));
            Assert.Equal(2, pins.GetPinIndex("2222", serviceFile));
            Assert.False(pins.IsPinValid("3333", serviceFile));
            Assert.Equal(-1, pins.GetPinIndex("3333", serviceFile));
            // With no file the PIN is simply not found, giving false and -1, not an exception.
            Assert.False(pins.IsPinValid("1111", null));
            Assert.Equal(-1, pins.GetPinIndex("1111", null));
        }

        /// <summary>
        /// Each stricter row changes one thing in AB12!#cd, which passes with 8 characters. Failing
        /// cases are 7 characters, a trailing space, 41 characters, or only one uppercase,
        /// lowercase, digit or special character, so two of each are needed. The plain rules accept
        /// 8 characters, spaces included, and reject 7 or 41.
        /// </summary>
        [Theory]
        [InlineData("AB12!#cd", true, true)]
        [InlineData("AB12!#c", true, false)]
        [InlineData("AB12!#cd ", true, false)]
        [InlineData("AB12!#cdefghijklmnopqrstuvwxyzabcdefghijk", true, false)]
        [InlineData("AB1x!#cd", true, false)]
        [InlineData("Ab12!#cd", true, false)]
        [InlineData("AB12!#Cd", true, false)]
        [InlineData("AB12!xcd", true, false)]
        [InlineData("abcdefgh", false, true)]
        [InlineData("abc defg", false, true)]
        [InlineData("abcdefg", false, false)]
        [InlineData("abcdefghijklmnopqrstuvwxyzabcdefghijklmno", false, false)]
        public void PasswordsFollowTheCliaOrThePlainRule(string password, bool clia, bool valid)
        {
            Assert.Equal(valid, PasswordValidator.Validate(password, clia));
            if (clia)
            {
                // Validate without the flag behaves as the stricter rules.
                Assert.Equal(valid, PasswordValidator.Validate(password));
            }
        }
    }
}
